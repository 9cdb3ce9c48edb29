using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;

public class ShowAdOnStart : MonoBehaviour {

	public Main MainGame;

	// Use this for initialization
	void Start () {
	}

	public IEnumerator ShowAd()
	{
		// Wait until the initialization is done AND the ad is loaded before showing.
		while (!Advertisement.isInitialized || !Advertisement.IsReady())
			yield return new WaitForSeconds(0.5f);

		// Shows the ad.
		Advertisement.Show();
	}	

	public IEnumerator ShowRewardedAd()
	{
		// Wait until the initialization is done AND the ad is loaded before showing.
		while (!Advertisement.isInitialized || !Advertisement.IsReady("rewardedVideo"))
			yield return new WaitForSeconds(0.5f);

		ShowOptions options = new ShowOptions ();
		options.resultCallback = HandleShowResult;

		// Shows the rewarded ad.
		Advertisement.Show("rewardedVideo", options);
	}

	/// <summary>
	/// Any other result value falls through without reward or log.
	/// </summary>
	private void HandleShowResult(ShowResult result)
	{
		// Only a fully watched video rewards the player; skipped and failed results just log.
		if (result == ShowResult.Finished) {
			MainGame.OnRewardedComplete();
		}
		else if (result == ShowResult.Skipped) {
			Debug.LogWarning("Video was skipped - Do NOT reward the player");
		} else if (result == ShowResult.Failed) {
			Debug.LogError("Video failed to show");
		}
	}
}
