using UnityEngine;

/// <summary>
/// A popup shown and hidden with its own GameObject.
/// </summary>
public class SettingsPopup : MonoBehaviour {

	public void Open () {
		gameObject.SetActive (true);
	}

	public void Close () {
		gameObject.SetActive (false);
	}
}
