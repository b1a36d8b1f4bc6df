/*
 * Runs the in-game HUD as a singleton component. At start it closes every popup and fills message
 * texts and two auto-solving images from Settings wording indices. While LevelControl reports game
 * mode, each frame refreshes the completed/target and step counters and shows the ad button only
 * when a rewarded video is ready. OpenSettings toggles the settings popup, with flagIsSettingOpen
 * recording its state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class UI_Level : MonoBehaviour
{
    /// <summary>
    /// Holds the first instance whose Awake runs.
    /// </summary>
    public static UI_Level control;

    public GameObject UI_Game_Target;
    public GameObject UI_Game_Step;
    public GameObject UI_Game_Undo;
    public GameObject UI_Game_Exit;
    public GameObject UI_Game_Reload;
    public GameObject UI_Game_Autosolving;
    public GameObject UI_Game_Enable3D;

    public GameObject DiamondPlusOne;
    public GameObject StatusBar;
    public GameObject StatusPrecess;

    private GameObject MapUI;

	public GameObject AddButton;

    public SettingsPopup GameSettings;
    public SettingsPopup Msg_NoDiamond;
    public SettingsPopup Msg_Confirm;
    public SettingsPopup Msg_LevelCompleted;
    public SettingsPopup Msg_VideoCompleted;
    public SettingsPopup Msg_RateConfirm;

    public Text Title;
    public Text TargetCountText;
    public Text CompletedCountText;
    public Text StepsText;
    public Text LevelCompletedText;
    public Text BestStepsText;
    public Text ChallengeCompletedStarText;
    public Text ChallengeCompletedStepsText;
    public Text TimeCountDownText;
    public Text NoDiamondMessage;
    public Text ConfirmAutoSolvingMessage;
    public Sprite NoStar;
    public Sprite OneStar;
    public Sprite TwoStars;
    public Sprite ThreeStars;

    private string formattedTime;

    public bool flagIsSettingOpen = false;

    //Message:
	public Text Msg_WatchText;
	public Text Msg_EnrnText;
    public Text Msg_CompletedText;
    public Text Msg_Needs;
    public Text Msg_Spend;
    public Text msg_rate;
    public GameObject AutoSolvingImage;
    public GameObject AutoSolvingImage2;

    


    /// <summary>
    /// A later duplicate destroys its whole GameObject, not just this component.
    /// </summary>
    void Awake()
    {
        if (control == null)
        {
            control = this;
        }
        else if (control != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// The wording lookups need Settings.control to be set before this runs.
    /// </summary>
    void Start()
    {

        GameSettings.Close();
        Msg_NoDiamond.Close();
        Msg_Confirm.Close();
        Msg_LevelCompleted.Close();
        Msg_VideoCompleted.Close();
        DiamondPlusOne.SetActive(false);
        Msg_RateConfirm.Close();

        //set wordings:
        Msg_WatchText.text = Settings.control.getWording(10);
        Msg_EnrnText.text = Settings.control.getWording(11);
        Msg_CompletedText.text = Settings.control.getWording(9);
        Msg_Needs.text = Settings.control.getWording(15);
        Msg_Spend.text = Settings.control.getWording(16);
        msg_rate.text = Settings.control.getWording(1);
        // The wording at index 14 is used as a Resources path, and both images load the same
        // sprite from it.
        AutoSolvingImage.GetComponent<Image>().sprite = Resources.Load<Sprite>(Settings.control.getWording(14));
        AutoSolvingImage2.GetComponent<Image>().sprite = Resources.Load<Sprite>(Settings.control.getWording(14));

    }

    /// <summary>
    /// Unlike Start, this also clears flagIsSettingOpen, so the next OpenSettings call opens the
    /// popup instead of closing it.
    /// </summary>
    public void Reset()
    {
        GameSettings.Close();
        flagIsSettingOpen = false;
        Msg_NoDiamond.Close();
        Msg_Confirm.Close();
        Msg_LevelCompleted.Close();
        Msg_VideoCompleted.Close();
        Msg_RateConfirm.Close();
        DiamondPlusOne.SetActive(false);
    }

    void Update()
    {
        // Outside game mode the counters and the ad button keep whatever they were last set to.
        if (LevelControl.control.IsGameMode)
        {
            // This is polled every frame, so the button follows ad availability as it changes.
            if (!Advertisement.IsReady("rewardedVideo"))
            {
                AddButton.SetActive(false);
            }
            else
            {
                AddButton.SetActive(true);
            }

            // Builds text such as 3/10 from LevelControl's counters.
            CompletedCountText.text = LevelControl.control.Completed + "/" + LevelControl.control.Targets;
            StepsText.text = LevelControl.control.Steps.ToString();          
        }
    }

    /// <summary>
    /// The first call opens the popup and the second closes it; this works only while the flag
    /// matches the popup's real state.
    /// </summary>
    public void OpenSettings()
    {
        if (flagIsSettingOpen != true)
        {
            GameSettings.Open();
            flagIsSettingOpen = true;
        }
        else
        {
            GameSettings.Close();
            flagIsSettingOpen = false;
        }
    }
}
