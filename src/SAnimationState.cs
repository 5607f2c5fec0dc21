/*
 * Serializable snapshot of a pose: a named state with an orientation and one z rotation per limb,
 * keyed by limb name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SAState {
    public string stateName;
    public SOrientation orientation;
    public List<SALimbState> limbs;

    public SAState() {
        
    }
}

[System.Serializable]
public class SALimbState {
    public string limbName;
    public float rotation;

    public SALimbState() {

    }

}
