/*
 * Boots the main menu. Awake registers this instance and pushes its levels menu and dialog window
 * references into their static instance fields. It then subscribes to swipes, makes sure one scene
 * transition object survives across scene loads, applies default preferences and spawns particles
 * over ten frames. The button handlers play a scale animation and click sound and, for external
 * links, open the page after a 0.5 s unscaled delay. Unscaled timestamps throttle the levels menu
 * to one toggle per second and the mini mode button to one per three seconds.
 */
using UnityEngine;
using System.Collections;
using ValdatixUtils.Monetization;

public class MainMenuCanvas : MonoBehaviour 
{
	public static MainMenuCanvas instance;
	public MenuLevelsCanvas levelsMenu;
	public DialogWindow dialogWindow;
	public SwipeInput swipeInput;

	public GameObject youtubeButton;
	public GameObject facebookButton;
	public GameObject vkButton;
	public GameObject campaignModeButton;
	public GameObject miniModeButton;
	public GameObject moreGamesButton;
	public GameObject miniModeComingSoon;
	public Transform sceneTransitionPrefab;
	public AdManager adManager;

	float lastLevelsMenuTime;
	float lastMiniModeTime; 

	void Awake()
	{
		instance = this;
		Initialize();
	}	

	void Initialize()
	{
		MenuLevelsCanvas.instance = levelsMenu;
		DialogWindow.instance = dialogWindow;

		swipeInput.onSwipe += OnSwipe;

		// The first load creates the transition from the prefab and keeps it across scene loads.
		// Later loads find that surviving instance and call Activate(false) on it with an empty
		// callback.
		if(SceneTransition.instance == null)
		{
			Transform sceneTransition = Instantiate(sceneTransitionPrefab);
			sceneTransition.GetComponent<SceneTransition>().Initialize();
			DontDestroyOnLoad(sceneTransition.gameObject);
		}
		else
		{
			SceneTransition.instance.Activate(false, ()=>{});
		}
			
		GameData.SetDefaultPlayerPrefsValues();
		StartCoroutine(cacheEffects());
	}

	IEnumerator cacheEffects()
	{
		// Summons ten blood and ten dust particles far below the origin, one pair per frame, so
		// the spawning cost is spread over ten frames.
		for(int i = 0; i < 10; i++)
		{
			EffectsManager.instance.SummonParticle<BloodParticle>(new Vector3(0, -1000, 0), Quaternion.identity, null, false);
			EffectsManager.instance.SummonParticle<DustParticle>(new Vector3(0, -1000, 0), Quaternion.identity, null, false);
			yield return null;
		}
	}

	public void OnSwipe(SwipeAction s)
	{
		// A right swipe scrolls the levels group by -1 and a left swipe by +1; other directions
		// are ignored.
		if(s.direction == SwipeDirection.Right)
		{
			levelsMenu.ScrollLevelsGroup(-1);
		}

		if(s.direction == SwipeDirection.Left)
		{
			levelsMenu.ScrollLevelsGroup(1);
		}
	}

	void Update()
	{
		// Pressing F10 deletes every saved preference and logs that it did.
		if(Input.GetKeyDown(KeyCode.F10))
		{
			Debug.Log("PlayerPrefs Cleared!");
			PlayerPrefs.DeleteAll();
		}
	}

	public void ActivateLevelsMenu(bool activate)
	{
		// Accepts at most one toggle per unscaled second, and only accepted calls move the
		// timestamp. For example, after a call at 3.2 s, one at 3.9 s is ignored and one at 4.3 s
		// goes through.
		if(Time.unscaledTime > lastLevelsMenuTime + 1)
		{
			if(activate == true)
			{
				levelsMenu.Activate(true);
			}
			else
			{
				levelsMenu.Activate(false);
			}

			lastLevelsMenuTime = Time.unscaledTime;
		}
	}

	public void YoutubeButton()
	{
		UIUtils.instance.StartAnimation(youtubeButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(youtubeButton.transform.localScale));
		EffectsManager.instance.PlayClickSound();

		// The page opens after 0.5 s of unscaled time, so the click animation and sound start
		// first even while the game is paused.
		CoroutineManager.instance.RunActionNonDeltaTime(()=>
		{
			URIOpener.OpenURI("https://video.example/channel/studio-channel?sub_confirmation=1");
		}, 0.5f);
	}

	public void FacebookButton()
	{
		UIUtils.instance.StartAnimation(facebookButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(facebookButton.transform.localScale));
		EffectsManager.instance.PlayClickSound();

		CoroutineManager.instance.RunActionNonDeltaTime(()=>
		{
			URIOpener.OpenURI("https://social.example/studio-page/");
		}, 0.5f);
	}

	public void VkButton()
	{
		UIUtils.instance.StartAnimation(vkButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(vkButton.transform.localScale));
		EffectsManager.instance.PlayClickSound();

		CoroutineManager.instance.RunActionNonDeltaTime(()=>
		{
			URIOpener.OpenURI("https://network.example/studiogames");
		}, 0.5f);
	}

	public void CampaignButtonClick()
	{
		UIUtils.instance.StartAnimation(campaignModeButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(campaignModeButton.transform.localScale));
		EffectsManager.instance.PlayClickSound();
		ActivateLevelsMenu(true);
	}

	public void MiniModeButtonClick()
	{
		// A three-second throttle. The coming-soon label fades in over 0.1 s and fades out over
		// 0.5 s after a 2 s wait, but only if StartAnimation reports success. The timestamp
		// advances either way.
		if(Time.unscaledTime > lastMiniModeTime + 3)
		{
			if(UIUtils.instance.StartAnimation(miniModeButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(miniModeButton.transform.localScale)))
			{
				EffectsManager.instance.PlayClickSound();
				UIAlpha.Lerp(miniModeComingSoon, true, 0.1f, true);
				CoroutineManager.instance.RunAction(()=>
				{
					UIAlpha.Lerp(miniModeComingSoon, false, 0.5f, true);
				}, 2);
			}
			lastMiniModeTime = Time.unscaledTime;
		}
	}

	public void MoreGamesButtonClick()
	{
		UIUtils.instance.StartAnimation(moreGamesButton.transform, UIUtils.ButtonClickTweenDuration, UIUtils.ButtonClickTweenConfig(moreGamesButton.transform.localScale));
		EffectsManager.instance.PlayClickSound();

		// Same delayed open as the other link buttons, so the click feedback plays first.
		CoroutineManager.instance.RunActionNonDeltaTime(()=>
		{
			URIOpener.OpenURI("http://store.example/apps/dev?id=0000000000000000000");
		}, 0.5f);
	}
}
