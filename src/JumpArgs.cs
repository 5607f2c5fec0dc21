/*
 * Serializable jump parameters, with a force modifier that defaults to 1.
 */
using UnityEngine;

[System.Serializable]
public class JumpArgs
{
    public float jumpAngle;
    public float jumpForceModifier = 1f;
    public float progressPercent;
    public float stageRotation;
    public bool angleIsGlobal = false;
}
