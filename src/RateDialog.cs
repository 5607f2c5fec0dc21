/*
 * Rating popup: it fades in with a scale animation, accepts one star choice per instance, lights
 * the chosen stars one after another, and switches to a thanks panel after half a second; the
 * fifth star or higher also opens the store link.
 */
using UnityEngine;
using UnityEngine.UI;

public class RateDialog : MonoBehaviour
{
	public Transform appearAnimationRoot;
	public GameObject root;
	public Image[] stars;
	public Color disabledColor;
	public Color enabledColor;
	public GameObject starsGroup;
	public GameObject thanksGroup;

	public const string RATE_STATE_STR = "player-rate";

	/// <summary>
	/// Set on the first star click, so later clicks are ignored.
	/// </summary>
	private bool rated;

    public void Activate(bool activate)
	{
		if (activate)
		{
			UIAlpha.Lerp(root, true, 0.3f);
			SinglentonMonoBehaviour<UIUtils>.instance.StartDefaultAppearAnimation(appearAnimationRoot, new Vector3(0, 0, 0), new Vector3(0.25f, 0.25f, 0.25f), 0.3f);
		}
		else
		{
			UIAlpha.Lerp(root, false, 0.3f);
		}
	}

	/// <summary>
	/// starID is 0-based. For example, starID 2 lights stars 0, 1 and 2 at 0, 0.05 and 0.1 seconds
	/// and greys the rest at once. The delays use the non-delta-time runner, and i is copied into
	/// forLocal so each delayed action sees its own index.
	/// </summary>
	public void HandleStarClick(int starID)
	{
		if (rated)
		{
			return;
		}

		rated = true;
        for (int i = 0; i < stars.Length; i++)
        {
            if (i <= starID)
            {
				int forLocal = i;
                SinglentonMonoBehaviour<CoroutineManager>.instance.RunActionNonDeltaTime(() =>
				{
					SinglentonMonoBehaviour<UIUtils>.instance.StartAnimation(stars[forLocal].transform, 0.05f, UIUtils.ButtonClickTweenConfig(new Vector3(1, 1, 1)));
					stars[forLocal].color = enabledColor;
				}, 0.05f * i);
            }
            else
            {
				stars[i].color = disabledColor;
			}
        }
		ActivateThanksRect();
		if (starID >= 4)
		{
			OpenRateLink();
		}
	}

	public void ThanksOKButtonClick()
	{
		Activate(false);
	}

	/// <summary>
	/// The swap from stars to thanks waits 0.5 seconds, so the star animations can play first.
	/// </summary>
	public void ActivateThanksRect()
    {
		SinglentonMonoBehaviour<CoroutineManager>.instance.RunActionNonDeltaTime(
			() =>
			{
				UIAlpha.Lerp(starsGroup, false, 0.3f);
				UIAlpha.Lerp(thanksGroup, true, 0.3f);
			}, 0.5f);
    }

	public void OpenRateLink()
    {
		URIOpener.OpenURI("market://details?id=com.example.app");
    }


}
