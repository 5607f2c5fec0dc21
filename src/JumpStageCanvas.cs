/*
 * Holds the jump-start group and its button, fading the group in or out over 0.3 seconds.
 */
using UnityEngine;

public class JumpStageCanvas : MonoBehaviour 
{
	public static JumpStageCanvas instance;
	public GameObject jumpStartGroup;
	public JumpStartButton jumpStartButton;

	public void ActivateJumpStartGroup(bool activate)
	{
		UIAlpha.Lerp(jumpStartGroup, activate, 0.3f, true);	
	}
}
