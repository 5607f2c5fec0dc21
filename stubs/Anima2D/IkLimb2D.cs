// Stand-in for Anima2D (2D skeletal animation package): the two-bone IK component, settings only, no solving.
using UnityEngine;

namespace Anima2D
{
    public class IkLimb2D : MonoBehaviour
    {
        public bool flip;

        public void UpdateIK()
        {
        }
    }
}
