/*
 * Serializable store for saved progress: one int array for each pair of grid size (4x4, 5x5, 6x6)
 * and difficulty tier, plus time-trial bests per size, race data and a diamond count.
 */
using System;
using UnityEngine;

/// <summary>
/// The attribute lets .NET and Unity serializers handle the type; no array is allocated here, so
/// each stays null until assigned.
/// </summary>
[Serializable]
class RunData
{
    //Records for each level to search the best tapping
    public int[] levelUserMovesPractice_4x4;
    public int[] levelUserMovesEntrance_4x4;
    public int[] levelUserMovesEasy_4x4;
    public int[] levelUserMovesMedium_4x4;
    public int[] levelUserMovesHard_4x4;
    public int[] levelUserMovesExtreme_4x4;

    public int[] levelUserMovesPractice_5x5;
    public int[] levelUserMovesEntrance_5x5;
    public int[] levelUserMovesEasy_5x5;
    public int[] levelUserMovesMedium_5x5;
    public int[] levelUserMovesHard_5x5;
    public int[] levelUserMovesExtreme_5x5;

    public int[] levelUserMovesPractice_6x6;
    public int[] levelUserMovesEntrance_6x6;
    public int[] levelUserMovesEasy_6x6;
    public int[] levelUserMovesMedium_6x6;
    public int[] levelUserMovesHard_6x6;
    public int[] levelUserMovesExtreme_6x6;

    public int[] timeTrailBest4x4;
    public int[] timeTrailBest5x5;
    public int[] timeTrailBest6x6;
    public int[] raceLevelData;
    /// <summary>
    /// A single diamond total, not split by grid size.
    /// </summary>
    public int diamonds;
}
