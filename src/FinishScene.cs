/*
 * On each enable, fills the result text from Main's answer counts and hides the buy-facts button
 * when the stored full-game flag reads "true".
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishScene : MonoBehaviour {
	public Text ResultText = null;
	public Main MainScript = null;
	public GameObject BuyFactsButton = null;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable() {
		Debug.Log("Enabled FinishScene");

		var localizedText = Localization.Get("result_text");
		// The localized string's {0} receives the correct-answer count and {1} the total.
		this.ResultText.text = string.Format(localizedText, MainScript.CorrectAnswersCount, MainScript.TotalAnswers);

		if(PlayerPrefs.GetString("is_full_game") == "true") {
			BuyFactsButton.SetActive(false);
		}
	}
}
