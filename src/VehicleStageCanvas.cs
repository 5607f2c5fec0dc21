/*
 * Switches the vehicle stage UI between the gas and dismount groups, fading one in and the other
 * out through UIAlpha.Lerp.
 */
using UnityEngine;

public class VehicleStageCanvas : MonoBehaviour
{

    public static VehicleStageCanvas instance;

    public GameObject gasGroup;
    public GameObject dismountGroup;

    public void ActivateGasGroup()
    {
        UIAlpha.Lerp(gasGroup, true, 0.3f, true);
        UIAlpha.Lerp(dismountGroup, false, 0.3f, true);
    }

    public void ActivateDismountGroup()
    {
        UIAlpha.Lerp(gasGroup, false, 0.3f, true);
        UIAlpha.Lerp(dismountGroup, true, 0.3f, true);
    }

}
