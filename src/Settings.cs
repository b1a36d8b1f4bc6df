using UnityEngine;

/// <summary>
/// Settings shared by the game's scenes: the selected level, the music and sound switches, and the
/// wordings the screens show, by index.
/// </summary>
public class Settings : MonoBehaviour {
	public static Settings control;

	public bool IsFromLevel;
	public int SelectedLevel = 1;
	public bool IsMusicEnable = true;
	public bool IsSoundEnable = true;

	// 14 is the Resources name of the auto-solve picture, not display text.
	string[] wordings = {
		"",
		"Rate the game and get 50 coins!",
		"", "", "", "", "", "", "",
		"Level completed!",
		"Watch a video",
		"Earn 1 coin",
		"", "",
		"AutoSolving",
		"Not enough coins. Auto solve needs",
		"Spend coins on auto solve:"
	};

	void Awake () {
		if (control == null) {
			control = this;
		} else if (control != this) {
			Destroy (gameObject);
		}
	}

	public string getWording (int index) {
		return wordings [index];
	}
}
