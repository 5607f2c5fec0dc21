using UnityEngine;

public class FadeSettings
{
    public GameObject fadeGroupRoot;
    public float startAlpha;
    public float endAlpha;
    public float fadeTime;
    public GameObject[] fadeExceptions;
    public bool activateRoot;
}

/// <summary>
/// Fades a UI group between two alphas (cross-promo notifications); the root is activated for a
/// fade-in and deactivated after a fade-out.
/// </summary>
public class UIFader : SinglentonMonoBehaviour<UIFader>
{
    public void Fade(FadeSettings s)
    {
        if (s.activateRoot)
        {
            s.fadeGroupRoot.SetActive(true);
        }
        UIAlphaFade.Get(s.fadeGroupRoot).Fade(s.startAlpha, s.endAlpha, s.fadeTime, true, !s.activateRoot, s.fadeExceptions);
    }
}
