/*
 * Draws one level entry in the levels menu. Assigning buttonLevelState pulls the LevelInfo for
 * this button from MenuLevelsCanvas and redraws the name, difficulty pips, lock or completed
 * overlay and icon tint. SetTags lays out the tag icons that match the level's tags in consecutive
 * slots and ticks the ones that fit. Clicks are forwarded to MenuLevelsCanvas. The animation
 * helpers pulse the price, tag icons or the whole button using tweens that ignore the time scale.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Links a tag name to its icon rect and an optional tick object, which SetTags leaves alone when
/// it is null.
/// </summary>
[System.Serializable]
public class LevelTagIcon
{
	public string tagName;
	public RectTransform iconRect;
	public GameObject tick;
}

public class LevelButton : MonoBehaviour
{
	LevelState _buttonLevelState;
	public GameObject lockGroup;
	public GameObject completedGroup;

	public Text levelPrice;
	public Text levelName;

	[Header("Icon")]
	public Image levelIcon;
	public Color unlockedColor;
	public Color lockedColor;

	[Header("Difficulty")]
	public Image[] difficultyImages;
	public Color[] difficultyColors;
	public int maxDifficultyLevel = 2;
	public int minDifficultyLevel;

	[Header("LevelTags")]
	public LevelTagIcon[] levelTagIcons;
	public Vector2[] tagsAnchoredPositions;
	public string[] tags;

	/// <summary>
	/// Setting the state redraws the button straight away, which needs MenuLevelsCanvas.instance to
	/// be able to return info for this button.
	/// </summary>
	public LevelState buttonLevelState
	{
		get { return _buttonLevelState;}
		set { _buttonLevelState = value; UpdateButtonState();}
	}

	void UpdateButtonState()
	{
		LevelInfo info = MenuLevelsCanvas.instance.GetInfo(this);

		levelName.text = info.levelDisplayName;
		SetDifficulty(info.difficutly);

		if(_buttonLevelState == LevelState.locked)
		{
			lockGroup.gameObject.SetActive(true);
			completedGroup.SetActive(false);
			// Tutorial levels hide the price label; its text is still filled in below.
			if(info.levelType == LevelType.tutorial)
			{
				levelPrice.gameObject.SetActive(false);
			}

			levelPrice.text = GameData.instance.GetFormatedMoneyText(info.price);

			levelIcon.color = lockedColor;
		}
		else if(_buttonLevelState == LevelState.unlocked)
		{
			completedGroup.SetActive(false);				
			lockGroup.gameObject.SetActive(false);
			levelIcon.color = unlockedColor;
		}
		else if(_buttonLevelState == LevelState.unlocked_completed || _buttonLevelState == LevelState.unlocked_completed_3)
		{
			completedGroup.SetActive(true);				
			lockGroup.gameObject.SetActive(false);
			levelIcon.color = unlockedColor;
		}
	}

	public void AppearAnimation()
	{
		UIUtils.instance.StartDefaultAppearAnimation(this.transform, new Vector3(0,0,0), this.transform.localScale, 0.2f);
	}

	public void PlayNoMoneyAnimation()
	{
		// Grows the price label by 7.5% over 0.06 s and ping-pongs twice so it ends at its
		// original scale. Because the tween ignores the time scale, it also plays while the game
		// is paused.
		UIUtils.instance.StartAnimation(levelPrice.transform, 0.06f, new GoTweenConfig().vector3Prop("localScale", levelPrice.transform.localScale * 1.075f, false).setEaseType(GoEaseType.QuadOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).setIterations(2, GoLoopType.PingPong));
	}

	public void PlayNotFitedTagsAnimation(string[] notFitedTags)
	{
		List<string> notFitedTagsList = new List<string>(notFitedTags);

		// Pulses only the tags that are both in this button's tags array and in the not-fitted
		// list, scaling each icon to 130% and back.
		for(int i = 0; i < tags.Length; i++)
		{
			if(notFitedTagsList.Contains(tags[i]))
			{
				LevelTagIcon icon = GetTagIcon(tags[i]);
				UIUtils.instance.StartAnimation(icon.iconRect.transform, 0.1f, new GoTweenConfig().vector3Prop("localScale", icon.iconRect.transform.localScale * 1.3f, false).setEaseType(GoEaseType.QuadOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).setIterations(2, GoLoopType.PingPong));
			}
		}	
	}

	public void SetTags(string[] notFitedTags, string[] _tags)
	{
		List<string> levelTags = new List<string>(_tags);
		List<string> notFitedTagsList = null;

		if(notFitedTags != null && notFitedTags.Length > 0)
		{
			notFitedTagsList = new List<string>(notFitedTags);
		}

		// showTagIndex packs the visible icons into consecutive slots. For icons A, B and C on a
		// level tagged A and C, A goes to tagsAnchoredPositions[0] and C to [1]. So that array
		// needs one entry per matching icon.
		int showTagIndex = 0;
		for(int i = 0; i < levelTagIcons.Length; i++)
		{
			if(levelTags.Contains(levelTagIcons[i].tagName))
			{
				LevelTagIcon icon = GetTagIcon(levelTagIcons[i].tagName);

				// Ticks are only touched when a non-empty not-fitted list is given; a fitting tag
				// gets its tick shown and a non-fitting one hidden.
				if(icon.tick != null && notFitedTagsList != null)
				{
					if(notFitedTagsList.Contains(levelTagIcons[i].tagName))
					{
						icon.tick.SetActive(false);
					}
					else
					{
						icon.tick.SetActive(true);
					}
				}

				icon.iconRect.gameObject.SetActive(true);
				icon.iconRect.anchoredPosition = tagsAnchoredPositions[showTagIndex];
				showTagIndex += 1;
			}
			else
			{
				levelTagIcons[i].iconRect.gameObject.SetActive(false);
			}
		}
	}

	public void HandleClick()
	{
		MenuLevelsCanvas.instance.HandleLevelButtonClick(this);
	}

	public void PlayClickAnimation()
	{
		UIUtils.instance.StartAnimation(this.transform, 0.06f, new GoTweenConfig().vector3Prop("localScale", this.transform.localScale * 1.075f, false).setEaseType(GoEaseType.QuadOut).setUpdateType(GoUpdateType.TimeScaleIndependentUpdate).setIterations(2, GoLoopType.PingPong));
	}

	public LevelTagIcon GetTagIcon(string _tagName)
	{
		for(int i = 0; i < levelTagIcons.Length; i++)
		{
			if(levelTagIcons[i].tagName == _tagName)
			{
				return levelTagIcons[i];
			}
		}

		// Returns the first icon whose name matches, or null when no icon has that tag.
		return null;
	}

	public void SetPrice(string price)
	{
		levelPrice.text = price;
	}

	public void SetDifficulty(int d)
	{
		for(int i = 0; i < difficultyImages.Length; i++)
		{
			// Pips up to index d take colour d+1, and the rest take colour 0. For example, d=1
			// with three pips colours pips 0 and 1 with difficultyColors[2] and pip 2 with
			// difficultyColors[0], so difficultyColors needs d+2 entries.
			if(i <= d)
			{
				difficultyImages[i].color = difficultyColors[1+d];
			}
			else
			{
				difficultyImages[i].color = difficultyColors[0];
			}
		}
	}
}
