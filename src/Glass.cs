/*
 * Turns a set of jointed pieces into breakable glass. Awake wraps each piece transform into a
 * GlassPiece holding its FixedJoint and collider. FixedUpdate then watches for joints that have
 * become null, which happens when Unity destroys a joint that exceeds its break force, and plays a
 * random break sound for each such piece.
 */
using ValdatixUtils.Common;
using UnityEngine;

public class Glass : MonoBehaviour
{
    public GlassPiece[] glassPieces;
    public float breakForce = 10f;
    public string[] randomSounds = new string[] { "glass_break_0", "glass_break_1" };

    public string soundPlayTag = "null";
    public bool tagAcrossAllInstances;
    public float soundPlayDelay = 0.25f;
    public Vector2 volume = new Vector2(0.05f, 0.15f);
    public Vector2 pitch = new Vector2(0.7f, 1.1f);
    public Vector2 minMaxDistance = new Vector2(new SoundPlaySettings().minDistance, new SoundPlaySettings().maxDistance);
    public Transform[] piecesT;
    public bool setJointsBreakForce = true;

    // Use this for initialization
    void Awake()
    {
        // glassPieces is rebuilt from piecesT, replacing any inspector contents.
        glassPieces = new GlassPiece[piecesT.Length];
        for (int i = 0; i < piecesT.Length; i++)
        {
            GlassPiece gp = new GlassPiece();
            gp.piece = piecesT[i];
            gp.isBroken = false;

            gp.joint = gp.piece.GetComponent<FixedJoint>();
            if (setJointsBreakForce)
            {
                // With setJointsBreakForce on, each piece must carry a FixedJoint for this
                // assignment.
                gp.joint.breakForce = breakForce;
            }
            gp.collider = gp.piece.GetComponent<Collider>();
            glassPieces[i] = gp;
        }
    }

    void FixedUpdate()
    {
        for (int i = 0; i < glassPieces.Length; i++)
        {
            if (!glassPieces[i].isBroken)
            {
                if (glassPieces[i].joint == null)
                {
                    // Marked broken first, so each piece sounds only once.
                    glassPieces[i].isBroken = true;
                    // The literal "null" means no per-object tag; otherwise the tag is shared by
                    // all instances or suffixed with this instance's ID.
                    var tag = soundPlayTag == "null" ? "null" : tagAcrossAllInstances ? soundPlayTag : (soundPlayTag + GetInstanceID());

                    EffectsManager.instance.PlaySoundOnce(FUtils.GetRandomFromList(randomSounds),
                    new SoundPlaySettings
                    {
                        volume = Random.Range(volume.x, volume.y),
                        pitch = Random.Range(pitch.x, pitch.y),
                        position = glassPieces[i].piece.position,
                        spatialBlend = 1f,
                        minDistance = minMaxDistance.x,
                        maxDistance = minMaxDistance.y,
                    }, soundPlayDelay, tag);
                }
            }
        }
    }
}
