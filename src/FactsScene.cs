using UnityEngine;

public class FactsScene : MonoBehaviour {
	private Main _mainScript;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnEnable() {
		Debug.Log("Enabled FactsScene");

		// The lookup runs only while the reference is unset, so later enables reuse the cached
		// Main instead of searching the scene again.
		if(!_mainScript) {
			_mainScript = FindObjectOfType<Main>();
		}

		if(_mainScript) {
			_mainScript.FreeFactsWindow.SetActive(false);
		} else {
			Debug.LogError("Main script not found");
		}
	}
}
