/*
 * Drives the Level scene through named commands and arrow keys, then checks the board rows, saved
 * progress, stars, coins, auto-solve prices, camera, audio and popups. Each Start reloads the
 * scene over the same save folder, so values read after a second Start come from the file.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SceneTests : SceneTest
{
    /// <summary>
    /// Level 1's rows in Sokoban text: # is a wall, @ the player, $ a box and . a goal.
    /// </summary>
    static readonly string[] level1 = { "#######", "#  #  #", "#  . .#", "#    $#", "# ##$@#", "#     #", "#######" };
    const string solution1 = "UluurDDllllddrrrUUruLdddrUU";

    [Fact]
    public void StartBuildsTheLevelFromItsRows()
    {
        Start(1);
        Assert.Equal(level1, scene.Board());
        // A first start shows the title L1 and the starting 10 coins, and writes the save file.
        Assert.Equal(("L1", 10, "10"), (scene.ui.Title.text, control.coins, control.CoinText.text));
        Assert.True(File.Exists(Application.persistentDataPath + "/BoxPuzzle3D_1.data"));
        Assert.False(control.LevelCompletedCheck.activeSelf);

        // As in a Level scene without the settings object, level 1 starts and plays through.
        Start(2);
        Settings.control = null;
        Do("StartSelectLevel");
        Assert.Equal(level1, scene.Board());
        Play(solution1);
        Assert.Equal(27, control.levelBestSteps2[0]);
    }

    [Fact]
    public void CompletingByKeysSavesBestStarsBonusAndUnlocksTheNext()
    {
        Start(1);
        Play(solution1);
        // Solving in 27 moves stores a best of 27 and three stars for level 1 only, and adds one
        // bonus coin, taking coins from 10 to 11.
        Assert.Equal((27, 0, 3, 11), (control.levelBestSteps2[0], control.levelBestSteps2[1], control.levelStars2[0], control.coins));
        Assert.Contains("coins 11  camera 3D\n[Msg_LevelCompleted] Level completed! | 27 | 27 | ThreeStars | +1", scene.Screen());

        Do("N");
        Assert.Equal("L2", scene.ui.Title.text);
        Assert.Equal(control.currentLeveldatabyline, scene.Board());

        Start(1);
        Assert.Equal((27, 0, 3, 11), (control.levelBestSteps2[0], control.levelBestSteps2[1], control.levelStars2[0], control.coins));
        Assert.True(control.LevelCompletedCheck.activeSelf);

        // Two wasted moves give 29 steps against 27, so two stars, while the best, the stars and
        // the coins keep their better saved values.
        Play("DU" + solution1);
        Assert.Contains("[Msg_LevelCompleted] Level completed! | 29 | 27 | TwoStars\n", scene.Screen() + "\n");
        Assert.Equal((27, 3, 11), (control.levelBestSteps2[0], control.levelStars2[0], control.coins));
    }

    [Fact]
    public void NextLevelWrapsFrom225To1()
    {
        Start(225);
        Play(control.CurrentLevelSolution);
        Do("N");
        Assert.Equal("L1", scene.ui.Title.text);
        Assert.Equal(level1, scene.Board());
    }

    [Fact]
    public void MovesWalkPushAndBlock()
    {
        UseTestLevels();
        Start(2);
        // Right meets two boxes in a row and Left meets a wall, so neither counts a step.
        Do("RightArrow", "LeftArrow");
        Assert.Equal((0, ""), (control.Steps, control.StepsHistory));
        // Down walks, then Right pushes a box onto a goal, filling one of the three goals.
        Do("DownArrow", "RightArrow");
        Assert.Equal((2, "DS"), (control.Steps, control.StepsHistory));
        Assert.Equal("# @*  #", scene.Board()[3]);
        Assert.Equal("1/3", scene.ui.CompletedCountText.text);
        // Holding the right button moves once and pushes the box off its goal, and the release
        // adds no further step.
        Do("RightButtonPress");
        Assert.Equal(3, control.Steps);
        Do("RightButtonRelease");
        Assert.Equal((3, "#  +$ #"), (control.Steps, scene.Board()[3]));
    }

    [Fact]
    public void UndoAndRestartPutTheBoardBack()
    {
        UseTestLevels();
        Start(2);
        string[] start = scene.Board();
        // U undoes only the push: the player stays one row down and the box goes back off the
        // goal.
        Do("DownArrow", "RightArrow", "U");
        Assert.Equal((1, "D"), (control.Steps, control.StepsHistory));
        Assert.Equal(("#@$.  #", "0/3"), (scene.Board()[3], scene.ui.CompletedCountText.text));
        // RestartLevelCheck resets the whole board, the step count and the history, even after
        // further moves.
        Do("RightArrow", "UpArrow", "RestartLevelCheck");
        Assert.Equal(start, scene.Board());
        Assert.Equal((0, "", "0"), (control.Steps, control.StepsHistory, scene.ui.StepsText.text));
    }

    [Fact]
    public void StarsFollowTheRatioToTheReferenceBest()
    {
        UseTestLevels();
        foreach ((int steps, int stars) in new[] { (21, 3), (24, 2), (28, 1), (29, 0) })
        {
            Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
            Start(70);
            // One push finishes the level, so starting one below the target makes the final count
            // exactly the target number of steps.
            control.Steps = steps - 1;
            Do("RightArrow");
            // Thresholds as tested: 21 steps give three stars, 24 give two, 28 give one and 29
            // give none.
            Assert.Equal(stars, control.levelStars2[69]);
        }
    }

    [Fact]
    public void BonusCoinOnlyOnAFirstSolveWithinTheReference()
    {
        UseTestLevels();
        Start(1);
        // The first solve takes 28 steps and earns no coin, and the later one-step solve improves
        // the best but is no longer a first solve.
        control.Steps = 27;
        Do("RightArrow");
        Start(1);
        Do("RightArrow");
        Assert.Equal((1, 10), (control.levelBestSteps2[0], control.coins));
        Assert.DoesNotContain("+1", scene.Screen());
    }

    [Fact]
    public void AutoSolvePriceAndPayment()
    {
        Start(1);
        control.coins = 0;
        // With no coins, the one-coin auto solve for level 1 is refused.
        Do("CheckCoin");
        Assert.Contains("[Msg_NoDiamond] Not enough coins. Auto solve needs | x1", scene.Screen());

        Start(1);
        Do("LeftArrow", "CheckCoin");
        Assert.Contains("[Msg_Confirm] Spend coins on auto solve: | x1?", scene.Screen());
        Do("AutoSolving");
        // Auto solve records the 27-step solution and charges one coin, taking coins from 10 to 9,
        // and its message shows no bonus.
        Assert.Equal((27, 9), (control.levelBestSteps2[0], control.coins));
        Assert.Contains("[Msg_LevelCompleted] Level completed! | 27 | 27 | ThreeStars\n", scene.Screen() + "\n");

        // The price rises by one coin every 45 levels: level 45 costs 1, level 46 costs 2, up to
        // level 225 at 5.
        foreach ((int level, int price) in new[] { (45, 1), (46, 2), (90, 2), (91, 3), (135, 3), (136, 4), (180, 4), (181, 5), (225, 5) })
        {
            Start(level);
            Do("CheckCoin");
            Assert.Equal("x" + price + "?", scene.ui.ConfirmAutoSolvingMessage.text);
        }
    }

    [Fact]
    public void ThreeDToggleSwitchesTheCamera()
    {
        Start(1);
        Do("enable3DTog");
        Assert.True(scene.camera.orthographic);
        Assert.Equal(7, scene.camera.orthographicSize);
        // In 2D the orthographic camera sits at height 0 over the midpoint of the level's X and Z
        // bounds.
        Assert.Equal(new Vector3((control.minPositionX + control.maxPositionX) / 2, 0, (control.minPositionZ + control.maxPositionZ) / 2), scene.camera.transform.position);
        Assert.Contains("camera 2D", scene.Screen());
        Do("enable3DTog");
        Assert.False(scene.camera.orthographic);
        Assert.Equal(control.camPosition, scene.camera.transform.position);
    }

    [Fact]
    public void MusicAndSoundToggles()
    {
        Start(1);
        Assert.True(scene.move.LevelMusic.isPlaying);
        // With sound off, UpArrow pushes the box above the player without playing the box sound.
        Do("enableMusicTog", "enableSoundTog", "UpArrow");
        Assert.False(scene.move.LevelMusic.isPlaying);
        Assert.False(scene.move.SoundMoveBox.isPlaying);
        Do("enableSoundTog", "LeftArrow", "DownArrow", "RightArrow", "UpArrow");
        Assert.True(scene.move.SoundMoveBox.isPlaying);
    }

    [Fact]
    public void SettingsPopupOpensAndClosesInTurn()
    {
        Start(1);
        Do("OpenSettings");
        Assert.True(scene.ui.GameSettings.gameObject.activeSelf);
        Do("OpenSettings");
        Assert.False(scene.ui.GameSettings.gameObject.activeSelf);
    }

    [Fact]
    public void RateGivesFiftyCoinsOnce()
    {
        Start(1);
        Do("CheckRate");
        Assert.True(scene.ui.Msg_RateConfirm.gameObject.activeSelf);
        // Rating twice still pays 50 coins only once, taking coins from 10 to 60, and the flag
        // survives a reload.
        Do("Rate", "Rate");
        Start(1);
        Assert.Equal((60, 1), (control.coins, control.israte));
        Do("CheckRate");
        Assert.False(scene.ui.Msg_RateConfirm.gameObject.activeSelf);
        Assert.Equal(3, output.ToString().Split("Open URL: market://details?id=com.sybenix.BoxPuzzle3D").Length - 1);
    }

    [Fact]
    public void RewardedVideoGivesACoinAndShowsTwoSeconds()
    {
        Start(1);
        // Sending the command without Settle lets the test run frames itself; Settle then runs out
        // the message's display time.
        scene.Command("ShowUnityRewardedAd");
        for (int i = 0; i < 99; i++)
            PlayerLoop.RunFrame();
        Assert.True(scene.ui.Msg_VideoCompleted.gameObject.activeSelf);
        scene.Settle();
        Assert.False(scene.ui.Msg_VideoCompleted.gameObject.activeSelf);
        Start(1);
        Assert.Equal(11, control.coins);
    }

    [Fact]
    public void MenuLoadsTheStartScene()
    {
        Start(1);
        Do("menu");
        Assert.Contains("Load scene: Start", output.ToString());
    }

    [Fact]
    public void EveryLevelIsCompletedByItsOwnSolution()
    {
        for (int level = 1; level <= 225; level++)
        {
            Start(level);
            Assert.InRange(control.DimensionZ, 3, 14);
            Play(control.CurrentLevelSolution);
            // Each level's stored solution must set a best step count and earn three stars.
            Assert.True(control.levelBestSteps2[level - 1] > 0 && control.levelStars2[level - 1] == 3, "level " + level);
        }
    }
}
