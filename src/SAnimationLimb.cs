/*
 * Describes one limb of the animated skeleton for ISLimb users: the getters return the
 * inspector-set name, transform t, properties and sprite renderer as stored, and physicsLimb
 * references its physics counterpart.
 */
using UnityEngine;

public class SAnimationLimb : MonoBehaviour, ISLimb{

    [Header("Limb")]
    public string limbName;
    public Transform t;

    [Header("Animation")]
    public SPLProperties properties;
    public SpriteRenderer limbSpriteRenderer;

    [Header("System")]
    public SPhysicsLimb physicsLimb;

    public SPLProperties GetProperties() {
        return properties;
    }

    public string GetName() {
        return limbName;
    }

    public Transform GetTransform() {
        return t;
    }

    public SpriteRenderer GetGraphics() {
        return limbSpriteRenderer;
    }
}
