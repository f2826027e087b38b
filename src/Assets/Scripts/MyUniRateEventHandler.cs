using UnityEngine;

public class MyUniRateEventHandler : MonoBehaviour
{
		public PersistentData persistentData;
	
	// Subscribe to UniRateDelegates.
	void Awake()
	{
		UniRate.Instance.ShouldUniRatePromptForRating += ShouldUniRatePromptForRating;
		persistentData = FindObjectOfType(typeof(PersistentData)) as PersistentData;	
	}

	/// <summary>
	/// Returning false cancels this prompt, and shouldPromptLater records that it was skipped.
	/// </summary>
	bool ShouldUniRatePromptForRating()
	{
		// Defer rating prompt while the player is in game.
		if (persistentData.inGame)
		{
			persistentData.shouldPromptLater = true;
			return false;
		}
		
		persistentData.shouldPromptLater = false;
		return true;
	}
	
	// Always unsubscribe!
	void OnDestroy()
	{
		// Without this, the singleton keeps calling a handler on a destroyed object.
		UniRate.Instance.ShouldUniRatePromptForRating -= ShouldUniRatePromptForRating;
	}
}
