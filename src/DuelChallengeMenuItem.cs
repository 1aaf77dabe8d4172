/*
 * Holds the completion icon that DuelChallengeMenu shows or hides for each challenge.
 */
using UnityEngine;

public class DuelChallengeMenuItem : MonoBehaviour
{
	public tk2dBaseSprite CompleteIcon;
}
