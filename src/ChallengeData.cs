using UnityEngine;

/// <summary>
/// Per-level arrays are indexed by level number minus one. A best-steps value of
/// -1 marks a locked level and 0 an unlocked level that has not been solved.
/// </summary>
[System.Serializable]
class ChallengeData {

	/// <summary>
	/// Index is the level number minus one.
	/// </summary>
	public int[] levelBestSteps2;
	/// <summary>
	/// Star rating from 0 to 3 for each level, using the same indexing as levelBestSteps2.
	/// </summary>
	public int[] levelStars2;
	public int coins;
	
	public int israte;
	
}
