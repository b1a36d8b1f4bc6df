/*
 * Scans eighteen level resource files at startup and logs each character that is not 'b' in every
 * level's second line; a separate helper appends a labelled best-move record to a text file.
 */
using UnityEngine;
using System;
using System.IO;
using Random = System.Random;
using System.Linq;

public class GenBestMoveData : MonoBehaviour {
	public char[] LevelData;
	public char[] GameData;
	public int Dimension;
	public int PrePosition;
	public int EndPosition;
	public int UpperLetterCount;
	public int CompletedLineCount;
	public string[] leveldatabyline;
	public string[] currentLeveldatabyline;
	public string CurrentLevelData;
	public string CurrentLevelValues;

	void Start(){
		string[] fileList = {
			"Levels_4x4_Practice", "Levels_4x4_Entrance", "Levels_4x4_Easy", "Levels_4x4_Medium", "Levels_4x4_Hard", "Levels_4x4_Extreme",
			"Levels_5x5_Practice", "Levels_5x5_Entrance", "Levels_5x5_Easy", "Levels_5x5_Medium", "Levels_5x5_Hard", "Levels_5x5_Extreme",
			"Levels_6x6_Practice", "Levels_6x6_Entrance", "Levels_6x6_Easy", "Levels_6x6_Medium", "Levels_6x6_Hard", "Levels_6x6_Extreme"
		};
		foreach (string str in fileList) {
			TextAsset allLevel = Resources.Load (str) as TextAsset;
			leveldatabyline = allLevel.text.Split ('\n');
			// Each level takes five lines, so the file needs at least 400 lines; i = 395 gives
			// level 80, and line i + 1 is checked.
			for (int i = 0; i < 400; i += 5) {
				int Level = (i + 5) / 5;
				for (int j = 0; j < leveldatabyline [i + 1].Length; j++) {
					// Each mismatch is logged with its index without stopping, so one level can
					// report several positions.
					if (leveldatabyline [i + 1].Substring (j, 1) != "b") {
						Debug.Log ("File:" + str + ",Level:" + Level + ",location:" + j + "!=b");
					}
				}
			}
			Debug.Log ("Done!!");
		}
	}

	public void WriteFile(string bestMoveData, int tmpLength, string tmplevelDataName) {
		// Append mode creates the file if absent and keeps earlier records, each followed by a
		// blank line.
		using (FileStream outStream = new FileStream (Application.persistentDataPath + "/RunBestMoveData.txt", FileMode.Append, FileAccess.Write)) {
			using (StreamWriter writer = new StreamWriter (outStream)) {
				writer.WriteLine (tmplevelDataName + "(" + tmpLength + "): {" + bestMoveData + "}");
				writer.WriteLine (string.Empty);
			}
		}
	}
}
