/*
 * Runs one level of a grid box-pushing puzzle and handles the coins, ads, rating, audio toggles
 * and save file around it. StartSelectLevel is the entry point: it loads the save file, prices the
 * auto solve, and calls CreateLevel. CreateLevel clears old objects, then ReadLevelData parses the
 * layout text, and a coroutine spawns walls, boxes and targets, records wall bounds for the camera
 * and finally unlocks the control pad. RestartLevel respawns the same layout from the parsed rows
 * and moves the player back. Button handlers set flags that Update turns into smoothed axis
 * values, and coins and rating state are written to disk through Save.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using admob;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelControl : MonoBehaviour
{
    /// <summary>
    /// Single shared instance set in Awake; other code reaches this object through it.
    /// </summary>
    public static LevelControl control;
    public string cameraMode = "Game";
    public Text CollectText;
    public Text StarText;
    public Text CoinText;
    public GameObject LevelCompletedCheck;
    public int[] levelBestSteps2;
    public int[] levelStars2;
    public int coins;
    /// <summary>
    /// Read by CheckRate and Rate: 0 means the first-time rating bonus has not been granted yet,
    /// and 1 means it has.
    /// </summary>
    public int israte;
    /// <summary>
    /// Coin price of an auto solve for the current level, set by CheckAutoSolvingNeedCoins.
    /// </summary>
    int AutoSolvingNeedCoins;

    public int currentLevel;
    /// <summary>
    /// Offset added to every spawned cell and to the player position; StartSelectLevel sets it to y
    /// = -100.
    /// </summary>
    public Vector3 currentPosition;

    [SerializeField]
    public GameObject Box;

    [SerializeField]
    public GameObject Wall;

    [SerializeField]
    public GameObject Target;

    /// <summary>
    /// Counts targets created while spawning; it is also the suffix in target object names.
    /// </summary>
    public int Targets;
    public int Completed;
    public int Steps;
    public string StepsHistory = string.Empty;
    public int WallCount;
    public int BoxCount;
    /// <summary>
    /// Wall bounds in grid-local coordinates, filled by StartCreateLevel. ObjectReset starts them
    /// at 0, so the range always includes 0.
    /// </summary>
    public float maxPositionX;
    public float minPositionX;
    public float maxPositionZ;
    public float minPositionZ;



    public Toggle enable3DTog;
    public Toggle enableMusicTog;
    public Toggle enableSoundTog;
    public bool IsSoundEnable;
    public bool IsMusicEnable;

    /// <summary>
    /// Widest layout row (DimensionX) and number of layout rows (DimensionZ), in cells.
    /// </summary>
    public int DimensionX;
    public int DimensionZ;
    public string[] leveldatabyline;
    public string[] currentLeveldatabyline;
    public string CurrentLevelData;
    public string CurrentLevelSolution;
    public int CurrentLevelBestMove;
    public Vector3 CurrentLevelPlayerOriginalPosition;
    public int[] OriginalLevelBestMove2;
    public string CurrentLevelAuthor;
    /// <summary>
    /// World coordinates of the top-left cell before currentPosition is added; cells are 2 units
    /// apart.
    /// </summary>
    public int StartPositionX;
    public int StartPositionZ;

    Camera cam;
    Light lit;
    /// <summary>
    /// Perspective camera position chosen by setupCamera and applied when 3D mode is on.
    /// </summary>
    public Vector3 camPosition;

    public bool IsGetBonusDiamond;
    public bool IsAutoSolving;

    public int WorldCollects;
    public int WorldStartLevel;
    public int WorldEndLevel;

    public bool upButtonPress;
    public bool downButtonPress;
    public bool rightButtonPress;
    public bool leftButtonPress;
    /// <summary>
    /// Smoothed axes in the range -1 to 1, ramped by Update from the button flags.
    /// </summary>
    public float horInput;
    public float vertInput;

    /// <summary>
    /// While true, CheckCoin, Undo and RestartLevelCheck do nothing; it stays true until
    /// StartCreateLevel finishes spawning.
    /// </summary>
    public bool lockControlPad;

    public bool IsGameMode;

    Admob ad;

    private void Awake()
    {
        // Keeps the first instance; any later one destroys its own GameObject.
        if (control == null)
        {
            control = this;
        }
        else if (control != this)
        {
            Destroy(gameObject);
        }


        OriginalLevelBestMove2 = new int[]
        {27,13,29,17,11,25,18,35,35,33,41,30,49,37, 41,17,47,35,33,47,60,61,85,74,80,82,65,72,71,81, 23,22,29,31,36,22,16,17,28,33,60,55,51,73,50,86,49,83,50,49,
        53,75,56,66,65,91,62,50,76,56,43,30,38,36,25,30,39,14,37,20,39,39,29,46,49,23,25,30,26,37,45,35,34,30,41,49,34,32,32, 43,66,67,70,55,38,40,56,20,52,55,56,29,42,19,35,23,21,24,32,46,25,
        53,89,45,30,43,40,66,65,39,52,63,43,53,34,32,32,18,31,50,18,66,45,71,45,73,59,83,56,56,77,49,54,61,77,67,69,87,77,58,69,52,71,48,24,22,48,48,50,74,58,63,62,64,60,73,39,59,48,64,94,73,
        124,96,77,145,101,133,189,138, 41,24,55,70,91,40,44,51,96,44,97,193,213,180,275, 54,129,90,225,111,90,105,42,102,106,280,300,298,268,290,197,192,206,206,120,
        36,60,38,94,89,71,27,78,67,43};
    }


    // Use this for initialization
    void Start()
    {
        // The Admob instance must exist before loadGoogleAd reads it, so initialization comes
        // first.
        initAdmob();
        loadGoogleAd();


        StartSelectLevel();
    }

    public void StartSelectLevel()
    {
        if (Settings.control != null)
        {
            Settings.control.IsFromLevel = true;
        }

        // Resets the UI and mover state before anything about the new level is read.
        UI_Level.control.Reset();
        LevelMove.Instance.Reset();
        IsGetBonusDiamond = false;
        IsAutoSolving = false;
        lockControlPad = true;
        // Every cell position adds this offset, so the whole level is built 100 units below the
        // origin.
        currentPosition = new Vector3(0, -100, 0);
        if (Settings.control != null)
        {
            currentLevel = Settings.control.SelectedLevel;
        }
        else
        {
            currentLevel = 1;
        }
        // Reloads progress from disk on every level start; in-memory coins or records that were
        // not saved are replaced. Load must run before levelBestSteps2 is indexed below.
        Load();
        UI_Level.control.Title.text = "L" + currentLevel;


        // Arrays are indexed by level minus 1; only a positive best step count shows the completed
        // mark, so Load's default 0 and -1 both leave it hidden.
        if (levelBestSteps2[currentLevel - 1] > 0)
        {
            LevelCompletedCheck.SetActive(true);
        }
        else
        {
            LevelCompletedCheck.SetActive(false);
        }

        if (Settings.control != null && Settings.control.IsMusicEnable)
        {
            enableMusicTog.isOn = true;

        }
        else
        {
            enableMusicTog.isOn = false;
        }
        if (Settings.control != null && Settings.control.IsSoundEnable)
        {
            enableSoundTog.isOn = true;

        }
        else
        {
            enableSoundTog.isOn = false;
        }

        // The price depends on currentLevel, so it is computed after currentLevel is set.
        CheckAutoSolvingNeedCoins();
        CreateLevel();
        CheckMusicEnable();
        CheckSoundEnable();


        IsGameMode = true;
    }

    // Update is called once per frame
    void Update()
    {

        if (control.IsGameMode)
        {
            CoinText.text = coins.ToString();


            // With no button held, both axes snap to 0 at once; the gradual decay branches below
            // only run while some other button is still held.
            if (!leftButtonPress && !rightButtonPress && !upButtonPress && !downButtonPress)
            {
                horInput = 0;
                vertInput = 0;
            }



            // Each frame a held button moves its axis by 0.1 toward ±1 and clamps it. For example,
            // holding right takes about ten frames to reach 1. Holding left and right together
            // adds and subtracts 0.1 in the same frame, so horInput stays where it is.
            if (rightButtonPress && horInput < 1)
            {
                horInput += 0.1f;
                if (horInput > 1)
                    horInput = 1;
            }
            else if (!rightButtonPress && horInput > 0)
            {
                horInput -= 0.1f;
                if (horInput < 0)
                    horInput = 0;
            }

            if (leftButtonPress && horInput > -1)
            {
                horInput -= 0.1f;
                if (horInput < -1)
                    horInput = -1;
            }
            else if (!leftButtonPress && horInput < 0)
            {
                horInput += 0.1f;
                if (horInput > 0)
                    horInput = 0;
            }

            if (upButtonPress && vertInput < 1)
            {
                vertInput += 0.1f;
                if (vertInput > 1)
                    vertInput = 1;
            }
            else if (!upButtonPress && vertInput > 0)
            {
                vertInput -= 0.1f;
                if (vertInput < 0)
                    vertInput = 0;
            }


            if (downButtonPress && vertInput > -1)
            {
                vertInput -= 0.1f;
                if (vertInput < -1)
                    vertInput = -1;
            }
            else if (!downButtonPress && vertInput < 0)
            {
                vertInput += 0.1f;
                if (vertInput > 0)
                    vertInput = 0;
            }
        }
    }


    void initAdmob()
    {
        ad = Admob.Instance();
        // The handler is attached before initAdmob so it is in place for later interstitial
        // events.
        ad.interstitialEventHandler += onInterstitialEvent;
        ad.bannerEventHandler += onBannerEvent;

        //设置Publisher ID
        ad.initAdmob("YOUR_ADMOB_BANNER_ID", "YOUR_ADMOB_INTERSTITIAL_ID");
    }

    public void ShowBannerAD()
    {
        //显示Banner
        ad.showBannerRelative(AdSize.SmartBanner, AdPosition.BOTTOM_CENTER, 0, "defaultBanner");
    }

    public void RemoveBannerAD()
    {
        ad.removeBanner("defaultBanner");
    }

    public void showGoogleAd()
    {
        //显示插屏
        ad.showInterstitial();
    }

    public void showVideo()
    {
        //显示视频
        if (ad.isRewardedVideoReady())
        {
            ad.showRewardedVideo();
        }
    }

    public void loadGoogleAd()
    {
        // Requests a new interstitial only when none is ready; this runs from Start and from every
        // CreateLevel.
        if (!ad.isInterstitialReady())
        {
            ad.loadInterstitial();   //加载插屏
        }
    }

    void onInterstitialEvent(string eventName, string msg)
    {
        // After an interstitial closes, the next one is loaded so a later showGoogleAd has one
        // ready.
        if (eventName == AdmobEvent.onAdClosed)
        {
            Admob.Instance().loadInterstitial();   //加载插屏
        }
    }

    void onBannerEvent(string eventName, string msg)
    {
        Debug.Log("handler onAdmobBannerEvent---" + eventName + "   " + msg);
    }

    public void ShowUnityAd()
    {
        if (Advertisement.IsReady("video"))
        {
            Advertisement.Show("video");
        }
    }

    public void ShowUnityRewardedAd()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // HandleShowResult receives the outcome once the rewarded ad ends.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }


    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            // Only a fully watched ad pays out: one coin, then the message and a save. Skipped and
            // failed ads only log.
            case ShowResult.Finished:

                Debug.Log("The ad was successfully shown.");
                coins++;
                ShowEarnedCoinMessage();

                break;
            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;
            case ShowResult.Failed:
                Debug.LogError("The ad failed to be shown.");
                break;
        }
    }


    IEnumerator ShowEarnedCoinMessageBriefly()
    {
        // The message stays open for two seconds and then closes.
        UI_Level.control.Msg_VideoCompleted.Open ();
        yield return new WaitForSeconds(2f);
        UI_Level.control.Msg_VideoCompleted.Close();

    }

    void ShowEarnedCoinMessage()
    {
        StartCoroutine(ShowEarnedCoinMessageBriefly());
        // Persists the coin just granted.
        Save();
    }




    public void UpButtonPress()
    {
        upButtonPress = true;
    }

    public void UpButtonRelease()
    {
        upButtonPress = false;
    }

    public void DownButtonPress()
    {
        downButtonPress = true;
    }

    public void DownButtonRelease()
    {
        downButtonPress = false;
    }


    public void LeftButtonPress()
    {
        leftButtonPress = true;
    }

    public void LeftButtonRelease()
    {
        leftButtonPress = false;
    }

    public void RightButtonPress()
    {
        rightButtonPress = true;
    }

    public void RightButtonRelease()
    {
        rightButtonPress = false;
    }


    /*
	Level 1-45		:	1 coin
	Level 46-90		:	2 coins
	Level 91-135	:	3 coins
	Level 136-180	:	4 coins
	Level 181-225	:	5 coins
	*/
    void CheckAutoSolvingNeedCoins()
    {
        // Levels come in tiers of 45. For example, level 100 falls in 91–135 and costs 3 coins. A
        // level outside 1–225 matches no tier and keeps the previous price.
        if (currentLevel >= 1 && currentLevel <= 45)
        {
            AutoSolvingNeedCoins = 1;
        }

        if (currentLevel >= 46 && currentLevel <= 90)
        {
            AutoSolvingNeedCoins = 2;
        }

        if (currentLevel >= 91 && currentLevel <= 135)
        {
            AutoSolvingNeedCoins = 3;
        }

        if (currentLevel >= 136 && currentLevel <= 180)
        {
            AutoSolvingNeedCoins = 4;
        }
        if (currentLevel >= 181 && currentLevel <= 225)
        {
            AutoSolvingNeedCoins = 5;
        }
        Debug.Log(AutoSolvingNeedCoins);

    }


    void CalculateChallengeStars()

    {
        int totalstar = 0;
        int totalsteps = 0;

        // Scans levels WorldStartLevel to WorldEndLevel inclusive, using zero-based indexes, and
        // skips levels not yet solved (best 0 or -1). It sums their best step counts and stars into
        // the challenge summary texts.
        for (int i = WorldStartLevel - 1; i < WorldEndLevel; i++)
        {
            if (levelBestSteps2[i] > 0)
            {
                totalsteps = totalsteps + levelBestSteps2[i];
                totalstar = totalstar + levelStars2[i];
            }
        }
        UI_Level.control.ChallengeCompletedStarText.text = totalstar.ToString();
        UI_Level.control.ChallengeCompletedStepsText.text = totalsteps.ToString();
    }

    public void NextLevel()
    {


        // The interstitial is requested before the level index changes.
        showGoogleAd();

        // Advances the selected level and wraps from 225 back to 1. StartSelectLevel then reads it
        // from Settings.
        if (Settings.control.SelectedLevel != 225)
        {
            Settings.control.SelectedLevel++;
        }
        else
        {
            Settings.control.SelectedLevel = 1;
        }

        IsGameMode = true;
        StartSelectLevel();
    }

    public void CheckMusicEnable()
    {
        if (enableMusicTog.isOn)
        {
            if (Settings.control != null)
            {
                Settings.control.IsMusicEnable = true;
            }
            // Music starts through a coroutine, one second after the toggle is read.
            StartCoroutine(PlayLevelMusic());
        }
        else
        {
            if (Settings.control != null)
            {
                Settings.control.IsMusicEnable = false;
            }
            LevelMove.Instance.LevelMusic.Stop();
        }
    }

    IEnumerator PlayLevelMusic()
    {
        yield return new WaitForSeconds(1f);

        LevelMove.Instance.LevelMusic.Play();
    }

    public void CheckSoundEnable()
    {


        if (enableSoundTog.isOn)
        {
            if (Settings.control != null)
            {
                Settings.control.IsSoundEnable = true;
            }

        }
        else
        {
            if (Settings.control != null)
            {
                Settings.control.IsSoundEnable = false;
            }

        }
    }


    public void CheckCoin()
    {
        // Ignored until the level has finished spawning. Otherwise it opens the confirm dialog
        // when coins cover the price, or the not-enough dialog, and shows the price as "x3?" or
        // "x3".
        if (!lockControlPad)
        {
            Debug.Log("Need:" + AutoSolvingNeedCoins);
            if (coins >= AutoSolvingNeedCoins)
            {
                UI_Level.control.Msg_Confirm.Open();

                UI_Level.control.ConfirmAutoSolvingMessage.text = "x" + AutoSolvingNeedCoins + "?";
            }
            else if (coins < AutoSolvingNeedCoins)
            {
                UI_Level.control.Msg_NoDiamond.Open();
                UI_Level.control.NoDiamondMessage.text = "x" + AutoSolvingNeedCoins;
            }
        }
    }

    public void AutoSolving()
    {
        // Deducts the price when the balance covers it. The level is then rebuilt from its layout
        // before LevelMove's auto solve begins, so the solve starts from the original position.
        if (coins >= AutoSolvingNeedCoins)
        {
            coins = coins - AutoSolvingNeedCoins;

        }
        RestartLevel();
        IsAutoSolving = true;
        LevelMove.Instance.AutoSolving();
    }

	public void  Undo (){
		if (!lockControlPad) {
			LevelMove.Instance.Undo ();
		}
	}


    public void RestartLevelCheck()
    {
        if (!lockControlPad)
        {
            RestartLevel();
        }
    }

    /// <summary>
    /// Clears counters, bounds, dimensions and parsed text so ReadLevelData starts from zero.
    /// StartCreateLevel grows the bounds from these zeros.
    /// </summary>
    public void ObjectReset()
    {
        Targets = 0;
        Completed = 0;
        Steps = 0;
        StepsHistory = string.Empty;
        WallCount = 0;
        BoxCount = 0;
        CurrentLevelData = string.Empty;
        CurrentLevelSolution = string.Empty;
        maxPositionX = 0;
        minPositionX = 0;
        maxPositionZ = 0;
        minPositionZ = 0;
        DimensionX = 0;
        DimensionZ = 0;
    }

    public void CreateLevel()
    {
        // Refills the interstitial for the next NextLevel call.
        loadGoogleAd();

        if (Settings.control != null && Settings.control.IsSoundEnable)
        {
            LevelMove.Instance.SoundEnterLevel.Play();
        }

        // Order matters: old objects are destroyed, the layout is parsed into
        // currentLeveldatabyline, and only then does the coroutine spawn from it.
        CleanObjects();
        ReadLevelData();
        StartCoroutine(StartCreateLevel());
    }

    public void ReadLevelData()
    {

        string levelfilename = "ChallengeLevels";

        TextAsset leveldata = Resources.Load(levelfilename) as TextAsset;
        // The resource file is split into lines. A level block is a line containing "Level N",
        // then layout rows, then an optional "Author:" line, then solution lines ending at a blank
        // line.
        leveldatabyline = leveldata.text.Split(new char[] { '\n' });

        ObjectReset();
        for (int i = 0; i < leveldatabyline.Length; i++)
        {
            // Uses the first line that contains the text "Level " followed by the number.
            if (leveldatabyline[i].Contains("Level " + currentLevel))
            {

                // Layout rows start two lines below the match and continue while a line contains
                // '#'. Because i advances with each row, i + 2 ends on the first line after the
                // layout.
                for (; leveldatabyline[i + 2].Contains("#"); i++)
                {
                    CurrentLevelData = CurrentLevelData + leveldatabyline[i + 2] + '\n';
                }


                // With an Author line present, the author is the text after the first colon, and
                // the solution starts one line further down (i + 5) than when there is no Author
                // line (i + 4). Solution lines are joined with no separator until a blank line.
                if (leveldatabyline[i + 3].Contains("Author"))
                {

                    CurrentLevelAuthor = leveldatabyline[i + 3].Substring(leveldatabyline[i + 3].IndexOf(":") + 1).Trim();
                    while (leveldatabyline[i + 5].Trim() != string.Empty)
                    {

                        CurrentLevelSolution = CurrentLevelSolution + leveldatabyline[i + 5];
                        i++;
                    }
                }
                else
                {
                    CurrentLevelAuthor = string.Empty;
                    //Get level solution
                    while (leveldatabyline[i + 4].Trim() != string.Empty)
                    {
                        CurrentLevelSolution = CurrentLevelSolution + leveldatabyline[i + 4];
                        i++;
                    }
                }

                // The best move count is the number of characters in the joined solution.
                CurrentLevelBestMove = CurrentLevelSolution.Length;
                break;
            }
        }
        // TrimEnd removes trailing whitespace, including the last newline, so
        // the split yields no empty final row. DimensionZ is then the true row count.
        currentLeveldatabyline = CurrentLevelData.TrimEnd().Split(new char[] { '\n' });
        DimensionZ = currentLeveldatabyline.Length;

        for (int i = 0; i < currentLeveldatabyline.Length; i++)
        {
            if (currentLeveldatabyline[i].Length > DimensionX)
            {
                DimensionX = currentLeveldatabyline[i].Length;
            }
        }
        // Centers the grid on the origin with 2-unit cells. For example, 7 columns give 7/2 = 3
        // and StartPositionX = -1 - 2*2 = -5, so columns sit at x = -5 to 7. For 5 rows,
        // StartPositionZ = 1 + 2*2 = 5, so rows sit at z = 5 down to -3.
        StartPositionX = -1 - 2 * (DimensionX / 2 - 1);
        StartPositionZ = 1 + 2 * (DimensionZ / 2);



        for (int i = 0; i < currentLeveldatabyline.Length; i++)
        {

            for (int j = 0; j < currentLeveldatabyline[i].Length; j++)
            {
                Vector3 pos = new Vector3(StartPositionX + j * 2, 0, StartPositionZ - i * 2) + currentPosition;

                // '@' is the player and '+' is the player on a target. The tagged Player object is
                // moved to the cell, its rotation is reset, and the cell is stored as the restart
                // position. The break ends only the current row's scan.
                if (currentLeveldatabyline[i].Substring(j, 1) == "@" || currentLeveldatabyline[i].Substring(j, 1) == "+")
                {
                    GameObject player = GameObject.FindGameObjectWithTag("Player");
                    Debug.Log("Player Position:" + pos);
                    player.transform.eulerAngles = new Vector3(0, 0, 0);
                    player.transform.position = pos;
                    CurrentLevelPlayerOriginalPosition = pos;
                    LevelMove.Instance.pos = pos;
                    break;
                }
            }
        }
    }

    public void CleanObjects()
    {
        //Clean original level objects
        LevelMove.Instance.boxmove = false;
        GameObject[] boxObjects = GameObject.FindGameObjectsWithTag("box");
        foreach (GameObject p in boxObjects)
        {
            // Removes every box, target and wall whose name contains "Level", whatever level
            // number it was built for.
            if (p.name.Contains("Level"))
            {
                Destroy(p);
            }
        }

        GameObject[] targetObjects = GameObject.FindGameObjectsWithTag("target");
        foreach (GameObject p in targetObjects)
        {
            if (p.name.Contains("Level"))
            {
                Destroy(p);
            }
        }

        GameObject[] wallObjects = GameObject.FindGameObjectsWithTag("wall");
        foreach (GameObject p in wallObjects)
        {
            if (p.name.Contains("Level"))
            {
                Destroy(p);
            }
        }
    }

    public void RestartLevel()
    {

        // Unlocks the control pad and clears the step counters and history. The object counters
        // restart at 0 so respawned objects get the same names as before.
        control.lockControlPad = false;
        Targets = 0;
        Completed = 0;
        Steps = 0;
        StepsHistory = string.Empty;
        LevelMove.Instance.boxmove = false;
        LevelMove.Instance.RunCompleted = true;
        WallCount = 0;
        BoxCount = 0;
        LevelMove.Instance.boxmove = false;
        GameObject[] boxObjects = GameObject.FindGameObjectsWithTag("box");
        foreach (GameObject p in boxObjects)
        {
            // The trailing underscore limits this to the current level. For example, "Level1_"
            // does not match "Level12_BoxObject0".
            if (p.name.Contains("Level" + control.currentLevel + "_"))
            {
                Destroy(p);
            }
        }

        GameObject[] targetObjects = GameObject.FindGameObjectsWithTag("target");
        foreach (GameObject p in targetObjects)
        {
            if (p.name.Contains("Level" + control.currentLevel + "_"))
            {
                Destroy(p);
            }
        }

        GameObject[] wallObjects = GameObject.FindGameObjectsWithTag("wall");
        foreach (GameObject p in wallObjects)
        {
            if (p.name.Contains("Level" + control.currentLevel + "_"))
            {
                Destroy(p);
            }
        }




        // The player returns to the cell recorded by ReadLevelData.
        LevelMove.Instance.transform.position = CurrentLevelPlayerOriginalPosition;
        LevelMove.Instance.pos = CurrentLevelPlayerOriginalPosition;


        for (int i = 0; i < currentLeveldatabyline.Length; i++)
        {

            for (int j = 0; j < currentLeveldatabyline[i].Length; j++)
            {
                Vector3 pos = new Vector3(StartPositionX + j * 2, 0, StartPositionZ - i * 2) + currentPosition;



                // Same cell legend as StartCreateLevel: '#' wall, '$' box, '.' target, '*' box on
                // a target (both spawned), '+' target under the player. Bounds are not recomputed
                // here; the values from the first build are kept.
                switch (currentLeveldatabyline[i].Substring(j, 1))
                {
                    case "#":
                        GameObject wall = Instantiate(Wall, pos, transform.rotation) as GameObject;
                        wall.name = "Level" + currentLevel + "_WallObject" + WallCount;
                        WallCount++;
                        break;

                    case "$":
                        GameObject box = Instantiate(Box, pos, transform.rotation) as GameObject;
                        box.name = "Level" + currentLevel + "_BoxObject" + BoxCount;
                        BoxCount++;
                        break;

                    case ".":
                        GameObject target = Instantiate(Target, pos, transform.rotation) as GameObject;
                        target.name = "Level" + currentLevel + "_TargetObject" + Targets;
                        Targets++;
                        break;

                    case "*":
                        GameObject targetUnderBox = Instantiate(Target, pos, transform.rotation) as GameObject;
                        targetUnderBox.name = "Level" + currentLevel + "_TargetObject" + Targets;
                        Targets++;

                        GameObject boxOnTarget = Instantiate(Box, pos, transform.rotation) as GameObject;
                        boxOnTarget.name = "Level" + currentLevel + "_BoxObject" + BoxCount;
                        BoxCount++;
                        break;

                    case "+":
                        GameObject targetUnderPlayer = Instantiate(Target, pos, transform.rotation) as GameObject;
                        targetUnderPlayer.name = "Level" + currentLevel + "_TargetObject" + Targets;
                        Targets++;

                        break;
                }
            }
        }

        // The camera is refreshed after respawning so the current 2D or 3D setting is applied
        // again.
        setupCamera();
        CheckIs3DMode();

    }

    IEnumerator StartCreateLevel()
    {

        // Spawning waits 0.1 s, so it runs in a later frame than the Destroy calls made by
        // CleanObjects.
        yield return new WaitForSeconds(0.1f);

        for (int i = 0; i < currentLeveldatabyline.Length; i++)
        {

            for (int j = 0; j < currentLeveldatabyline[i].Length; j++)
            {
                Vector3 pos = new Vector3(StartPositionX + j * 2, 0, StartPositionZ - i * 2) + currentPosition;



                switch (currentLeveldatabyline[i].Substring(j, 1))
                {
                    case "#":
                        GameObject wall = Instantiate(Wall, pos, transform.rotation) as GameObject;
                        wall.name = "Level" + currentLevel + "_WallObject" + WallCount;
                        WallCount++;

                        // Only wall cells extend the bounds, in grid-local coordinates without
                        // currentPosition. setupCamera and CheckIs3DMode center on these bounds.
                        if (StartPositionX + j * 2 > maxPositionX)
                        {
                            maxPositionX = StartPositionX + j * 2;
                        }
                        if (StartPositionX + j * 2 < minPositionX)
                        {
                            minPositionX = StartPositionX + j * 2;
                        }
                        if (StartPositionZ - i * 2 > maxPositionZ)
                        {
                            maxPositionZ = StartPositionZ - i * 2;
                        }
                        if (StartPositionZ - i * 2 < minPositionZ)
                        {
                            minPositionZ = StartPositionZ - i * 2;
                        }
                        break;

                    case "$":
                        GameObject box = Instantiate(Box, pos, transform.rotation) as GameObject;
                        box.name = "Level" + currentLevel + "_BoxObject" + BoxCount;
                        BoxCount++;
                        break;

                    case ".":
                        GameObject target = Instantiate(Target, pos, transform.rotation) as GameObject;
                        target.name = "Level" + currentLevel + "_TargetObject" + Targets;
                        Targets++;
                        break;

                    case "*":
                        GameObject targetUnderBox = Instantiate(Target, pos, transform.rotation) as GameObject;
                        targetUnderBox.name = "Level" + currentLevel + "_TargetObject" + Targets;
                        Targets++;

                        GameObject boxOnTarget = Instantiate(Box, pos, transform.rotation) as GameObject;
                        boxOnTarget.name = "Level" + currentLevel + "_BoxObject" + BoxCount;
                        BoxCount++;
                        break;

                    case "+":
                        GameObject targetUnderPlayer = Instantiate(Target, pos, transform.rotation) as GameObject;
                        targetUnderPlayer.name = "Level" + currentLevel + "_TargetObject" + Targets;
                        Targets++;
                        break;
                }
            }
        }

        // The camera needs the bounds computed above, so it is set up only after every cell is
        // spawned.
        setupCamera();
        CheckIs3DMode();

        // Input is accepted only from this point, after the level exists.
        LevelMove.Instance.RunCompleted = true;
        lockControlPad = false;
    }

    public void setupCamera()
    {
        cam = GameObject.Find("Main Camera").GetComponent<Camera>();
        // camPosition is recomputed only while the camera is perspective. x is the midpoint of the
        // wall bounds, and height and pull-back grow with the row count. More than 14 rows match
        // no branch, so camPosition keeps its previous value.
        if (cam.orthographic == false)
        {

            if (DimensionZ <= 5)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 9.8f, -3.4f) + currentPosition;
            }
            else if (DimensionZ == 6)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 11f, -3f) + currentPosition;
            }
            else if (DimensionZ == 7)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 12.6f, -4.7f) + currentPosition;
            }
            else if (DimensionZ == 8)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 13.8f, -4.3f) + currentPosition;
            }
            else if (DimensionZ == 9)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 15.4f, -6f) + currentPosition;
            }
            else if (DimensionZ == 10)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 16.8f, -5.8f) + currentPosition;
            }
            else if (DimensionZ == 11)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 18.4f, -7.5f) + currentPosition;
            }
            else if (DimensionZ == 12)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 19.6f, -7.1f) + currentPosition;
            }
            else if (DimensionZ == 13)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 21.2f, -9) + currentPosition;
            }
            else if (DimensionZ == 14)
            {
                camPosition = new Vector3((minPositionX + maxPositionX) / 2, 22.8f, -8.6f) + currentPosition;
            }
        }
    }


    public void CheckIs3DMode()
    {
        lit = GameObject.Find("Directional light").GetComponent<Light>();
        // This also caches the light; SwitchTo3D uses cam and lit as cached here and in
        // setupCamera.
        if (control.enable3DTog.isOn == true)
        {
            cam.orthographic = false;

            cam.transform.position = control.camPosition;
            cam.transform.eulerAngles = new Vector3(70, 0, 0);
            lit.transform.eulerAngles = new Vector3(50, -30, 0);
            lit.intensity = 1;
        }
        else
        {
            cam.orthographic = true;
            // Rows are 2 units apart, so DimensionZ rows span 2 × DimensionZ units. An
            // orthographic size of DimensionZ shows exactly that height; for example, 8 rows span
            // 16 units, and size 8 shows 16.
            cam.orthographicSize = control.DimensionZ;
            // The top-down camera centers on the wall bounds, without adding currentPosition.
            cam.transform.position = new Vector3((control.minPositionX + control.maxPositionX) / 2, 0, (control.minPositionZ + control.maxPositionZ) / 2);
            cam.transform.eulerAngles = new Vector3(90, 0, 0);
            lit.transform.eulerAngles = new Vector3(90, 0, 0);
            lit.intensity = 0.6f;

        }
    }
    public void SwitchTo3D()
    {
        cam.orthographic = false;

        cam.transform.position = control.camPosition;
        cam.transform.eulerAngles = new Vector3(70, 0, 0);
        lit.transform.eulerAngles = new Vector3(50, -30, 0);
        lit.intensity = 1;


    }

    public void menu()
    {
        SceneManager.LoadScene("Start");

    }

    public void CheckRate()
    {
        // The first time, a confirm dialog opens; its choice leads to Rate. After the
        // bonus is granted, the store page opens directly.
        if (israte == 0)
        {
            UI_Level.control.Msg_RateConfirm.Open();
        }
        else
        {
            Application.OpenURL("market://details?id=com.sybenix.BoxPuzzle3D");
        }

    }

    public void Rate()
    {
        Application.OpenURL("market://details?id=com.sybenix.BoxPuzzle3D");

        // The 50-coin bonus is paid once: israte becomes 1 and is saved, so later calls only open
        // the page.
        if (israte == 0)  //First time rate
        {
            coins = coins + 50;
            israte = 1;
            Save();
        }

    }

    public void Save()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create replaces any earlier save. Only the step records, stars, coins and rate flag
        // are written.
        FileStream file = File.Create(Application.persistentDataPath +"/BoxPuzzle3D_1.data");
        ChallengeData data = new ChallengeData();
        data.levelBestSteps2 = this.levelBestSteps2;
        data.levelStars2 = this.levelStars2;
        data.coins = this.coins;
        data.israte = this.israte;

        bf.Serialize(file, data);
        file.Close();
    }

    public void Load()
    {
        // When a save exists it is read back through ChallengeDataBinder. Otherwise defaults are
        // built and saved at once.
        if (File.Exists (Application.persistentDataPath + "/BoxPuzzle3D_1.data")) {

			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new ChallengeDataBinder ();
			using FileStream file = File.Open (Application.persistentDataPath + "/BoxPuzzle3D_1.data", FileMode.Open);
			ChallengeData data = (ChallengeData)bf.Deserialize (file);
			levelBestSteps2 = data.levelBestSteps2;
			levelStars2 = data.levelStars2;
			coins = data.coins;
			israte = data.israte;
			file.Close ();
		} else {
			// The defaults hold five groups of 45 entries, one per level: 0 for the first level of
			// each group and -1 for the rest. New players also get 10 coins.
			levelBestSteps2 = new int[]{
				0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
				0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
				0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
				0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
				0,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1};
			levelStars2 = new int[]{
				-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
				-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
				-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
				-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,
				-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1,-1};
			coins = 10;
			israte = 0;
			Save ();
		}
    }

    /// <summary>
    /// Resolves only the type names of ChallengeData and int[] while deserializing, so the save
    /// file can contain only those types. Any other type name throws SerializationException, and
    /// Load fails instead of building that type.
    /// </summary>
    sealed class ChallengeDataBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == typeof(ChallengeData).FullName)
            {
                return typeof(ChallengeData);
            }
            if (typeName == typeof(int[]).FullName)
            {
                return typeof(int[]);
            }
            throw new SerializationException("Unexpected type in save data: " + typeName);
        }
    }

}
