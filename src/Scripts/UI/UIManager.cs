/*
 * Drives the game's HUD and modal pop-ups from calls made by other managers. Text, progress bar
 * and button states are pushed in through the public Update and Set methods. The reward, level-up
 * and time-warp pop-ups slide in and out with DOTween. Each pop-up keeps its buttons disabled
 * until its slide-in tween completes, sets GameManager.instance.ShowingReward on show, and clears
 * it only when the slide-out finishes. Update polls the mouse to dismiss the tutorial and counts
 * taps from HitCheatButton to open a cheat panel, whose buttons call the cheat methods near the
 * end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using Lean.Localization;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if a scene holds several UIManagers, the last one to wake is the one
    /// other scripts reach.
    /// </summary>
    public static UIManager instance;
	public Text CoinsText;
    public Text FullCoinsText;
    public Text BonusCoinsText;
    public Text LevelText;
    public Image ProgressBar;
    public Image ProgressBarShadow;
    public GameObject ProgressBarContainer;
    public GameObject RewardPanel;
    public GameObject RewardPopUp;
    public Button RewardButton;
    public Button SuperRewardButton;
    public Text RewardText;
    public GameObject LevelUpPanel;
    public GameObject LevelUpPopUp;
    public Button LevelUpPopUpButton;
    public Button SuperLevelUpPopUpButton;
    public Text LevelUpText;
    public GameObject TutorialPanel;
    /// <summary>
    /// True while the tutorial panel is up; Update hides it on the next mouse press.
    /// </summary>
    bool tutorialActive;
    public Button LevelUpButton;
    public Image LevelUpButtonShadow;
    public Color ActiveButtonColor;
    public Color ActiveButtonShadowColor;
    public Color InactiveButtonColor;
    public Color InactiveButtonShadowColor;
    public Camera GameCamera;
    /// <summary>
    /// Saved once in Start; ChangeCameraColor restores it when given an empty string.
    /// </summary>
    Color baseCameraColor;
    public GameObject ScrollView;
    public GameObject TutorialButton;
    /// <summary>
    /// Taps counted by HitCheatButton; Update opens the cheat panel at 10 taps within cheatCD
    /// seconds of the first tap.
    /// </summary>
    int cheatButtonPressed;
    float cheatCD = 5f;
    /// <summary>
    /// Time.time of the first tap in the current count.
    /// </summary>
    float cheatTime;
    bool onCheatMode;
    /// <summary>
    /// Set only by HideUI and ShowUI; ShowCheatHidden opens the cheats only while this is true.
    /// </summary>
    bool hiddenUI;
    public GameObject CheatPanel;
    public Text DiamondText;
    public GameObject PermanentMultiplierContainer;
    public Text PermanentMultiplierText;

    public GameObject TimeWarpPanel;
    public GameObject TimeWarpPopUp;
    public Button TimeWarpButton;
    public Text TimeWarpButtonText;
    public Text TimeWarpRewardText;
    /// <summary>
    /// Copies of the ShowTimeWarp arguments, read later by the slide-in callback that starts
    /// TimeWarpCounter.
    /// </summary>
    long currentTimeWarpReward;
    long currentTimeWarpMinutes;

    public Button VibrationButton;
    public Image VibrationButtonImage;
    public Sprite VibrationOn;
    public Sprite VibrationOff;

    void Awake(){
        instance = this;
    }

	// Use this for initialization
	void Start () {
        //Check if tutorial must be shown
        if (PlayerPrefs.HasKey("tutorialSeen"))
        {
            // Only the presence of the key is checked, so any stored value counts as seen.
            HideTutorial();
        }
        else
        {
            // First run: HideTutorial is not called, so the panel keeps its scene state and the
            // first mouse press in Update dismisses it.
            tutorialActive = true;
        }
        baseCameraColor = GameCamera.backgroundColor;
    }

    // Update is called once per frame
    void Update () {
        // Any left click or touch counts, wherever it lands, so the tutorial closes on the first
        // press of any kind.
        if (Input.GetMouseButtonDown(0))
        {
            if (tutorialActive)
            {
                HideTutorial();
            }
        }

        // Runs only while a count is in progress and cheat mode is off. The timeout is checked
        // before the tap count, so a tenth tap more than cheatCD (5) seconds after the first
        // resets the count instead of opening cheats. Example: a first tap at t=12.0 and a tenth
        // at t=15.5 give 3.5, which is not over 5, so the panel opens.
        if (cheatButtonPressed > 0)
        {
            if (!onCheatMode)
            {
                //If the player isn't on cheat mode and taps too slow, reset counter
                if (Time.time - cheatTime > cheatCD)
                {
                    cheatButtonPressed = 0;
                }
                else
                {
                    if (cheatButtonPressed == 10)
                    {
                        cheatButtonPressed = 0;
                        ShowCheats();
                    }
                }
            }
        }
    }

    public void HideTutorial()
    {
        // The flag is persisted, so the tutorial does not come back on the next launch even after
        // ShowTutorial is used.
        PlayerPrefs.SetInt("tutorialSeen", 1);
        TutorialPanel.SetActive(false);
        tutorialActive = false;
    }

    public void ShowTutorial()
    {
        // The saved flag is left untouched, so the panel is only shown for now and the next press
        // closes it again.
        TutorialPanel.SetActive(true);
        tutorialActive = true;
    }

    public void UpdateCoins(long coins){        
		// The main label gets the ToShortString form and the second label gets every digit.
		CoinsText.text = coins.ToShortString();
        FullCoinsText.text = coins.ToString();
	}

    public void UpdateTestDiamonds(int diam)
    {
        DiamondText.text = diam.ToString();
        // Forces the parent's layout to recompute right now, so a container sized by its content
        // fits the new number in the same frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(DiamondText.transform.parent.GetComponent<RectTransform>());
    }

    public void UpdateDiamonds(long diamonds)
    {
        DiamondText.text = diamonds.ToString();
        Debug.Log("UpdateDiamonds");
        LayoutRebuilder.ForceRebuildLayoutImmediate(DiamondText.transform.parent.GetComponent<RectTransform>());
    }

    public void UpdatePermanentMultiplier(int multiplier)
    {
        // Zero or negative values hide the badge; a multiplier of 2 shows X2.
        if (multiplier > 0)
        {
            PermanentMultiplierContainer.SetActive(true);
            PermanentMultiplierText.text = "X" + multiplier;
        }
        else
        {
            PermanentMultiplierContainer.SetActive(false);
        }
    }

    public void UpdateLevel(int level)
    {
        // The level is zero-based, so 0 shows LEVEL 1; SetLevel does the reverse.
        LevelText.text = "LEVEL " + (level + 1);        
	}

    public void UpdateProgress(float progress)
    {
        // Positive values tween both fills over 0.3 s. Zero or below snaps them to empty at once,
        // so a reset does not animate backwards.
        if (progress > 0)
        {
            ProgressBar.DOFillAmount(progress, 0.3f);
            ProgressBarShadow.DOFillAmount(progress, 0.3f);
        }
        else
        {
            ProgressBar.fillAmount = 0;
            ProgressBarShadow.fillAmount = 0;
        }
    }

    public void SetLevelUpButton(bool canLevelUp)
    {
        if (canLevelUp)
        {
            LevelUpButton.interactable = true;
            LevelUpButton.image.color = ActiveButtonColor;
            LevelUpButtonShadow.color = ActiveButtonShadowColor;
        }
        else
        {
            LevelUpButton.image.color = InactiveButtonColor;
            LevelUpButtonShadow.color = InactiveButtonShadowColor;
            LevelUpButton.interactable = false;
        }
    }

    public void ShowReward(string reward, bool withSuper){
        VoodooSauce.ShowCrossPromo();
        RewardPanel.SetActive(true);
        // The buttons stay disabled until the slide-in tween completes, so a tap cannot claim the
        // reward mid-animation.
        RewardButton.interactable = false;
        if (withSuper)
        {
            SuperRewardButton.gameObject.SetActive(true);
        }
        else
        {
            SuperRewardButton.gameObject.SetActive(false);
        }
        SuperRewardButton.interactable = false;
		RewardText.text = reward;
        // Starts the pop-up at anchored Y 1526 and tweens it to a Y that scales with screen
        // height: on a 1080-pixel screen, 1080 / 2 * 50 / 540 = 50.
        RewardPopUp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1526);
        RewardPopUp.GetComponent<RectTransform>().DOAnchorPosY(Screen.height / 2f * 50f / 540f, 0.3f).SetEase(Ease.OutBack).OnComplete(() => {
            RewardButton.interactable = true;
            SuperRewardButton.interactable = true;
        });
        // Set at once, before the tween ends; HideReward clears it only after its slide-out
        // completes.
        GameManager.instance.ShowingReward = true;
	}

    public void HideReward(){
        VoodooSauce.HideCrossPromo();
        // Locking the buttons before sliding out keeps a second tap from calling the handler again
        // while the pop-up leaves.
        RewardButton.interactable = false;
        SuperRewardButton.interactable = false;
        // Deactivating the panel and clearing the flag wait for the tween, so the pop-up stays
        // visible all the way out.
        RewardPopUp.GetComponent<RectTransform>().DOAnchorPosY(1526, 0.3f).SetEase(Ease.OutBack).OnComplete(() => {
            RewardPanel.SetActive(false);
            GameManager.instance.ShowingReward = false;
        });
    }

    /// <summary>
    /// Same flow as ShowReward, except the amount is formatted with ToShortString and the rest
    /// position uses 75, giving 75 on a 1080-pixel screen.
    /// </summary>
    public void ShowLevelUp(long reward, bool withSuper)
    {
        VoodooSauce.ShowCrossPromo();
        LevelUpPanel.SetActive(true);
        LevelUpPopUpButton.interactable = false;
        if (withSuper)
        {
            SuperLevelUpPopUpButton.gameObject.SetActive(true);
        }
        else
        {
            SuperLevelUpPopUpButton.gameObject.SetActive(false);
        }
        SuperLevelUpPopUpButton.interactable = false;
        LevelUpText.text = reward.ToShortString();
        LevelUpPopUp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1526);
        LevelUpPopUp.GetComponent<RectTransform>().DOAnchorPosY(Screen.height / 2f * 75f / 540f, 0.3f).SetEase(Ease.OutBack).OnComplete(() => {
            LevelUpPopUpButton.interactable = true;
            SuperLevelUpPopUpButton.interactable = true;
        });
        GameManager.instance.ShowingReward = true;
    }

    public void HideLevelUp()
    {
        // Mirrors HideReward and clears the same ShowingReward flag.
        VoodooSauce.HideCrossPromo();
        LevelUpPopUpButton.interactable = false;
        SuperLevelUpPopUpButton.interactable = false;
        LevelUpPopUp.GetComponent<RectTransform>().DOAnchorPosY(1526, 0.3f).SetEase(Ease.OutBack).OnComplete(() => {
            LevelUpPanel.SetActive(false);
            GameManager.instance.ShowingReward = false;
        });
    }

    public void ShowTimeWarp(long reward, int hours)
    {
        TimeWarpPanel.SetActive(true);
        TimeWarpButton.interactable = false;
        // Splits whole hours into days, hours and minutes. For 30 hours: 1800 minutes, 1 day, 360
        // minutes left, 6 hours and 0 minutes, shown as 01:06:00. Because the input is whole
        // hours, the minute field here is always 00.
        int totalMinutes = hours * 60;
        int realDays = totalMinutes / (24 * 60);
        long minutesLeft = totalMinutes - (realDays * 1440);
        long realHours = minutesLeft / 60;
        minutesLeft -= (realHours * 60);
        string daysString = "00";
        string hoursString = "00";
        string minutesString = "00";
        // Values under 10 get a leading zero; larger values print as they are, so 120 days reads
        // 120.
        if(realDays < 10){
            daysString = "0" + realDays;
        }else{
            daysString = realDays.ToString();
        }
        if (realHours < 10)
        {
            hoursString = "0" + realHours;
        }
        else
        {
            hoursString = realHours.ToString();
        }
        if (minutesLeft < 10)
        {
            minutesString = "0" + minutesLeft;
        }
        else
        {
            minutesString = minutesLeft.ToString();
        }
        TimeWarpButtonText.text = daysString + ":" + hoursString + ":" + minutesString;
        // The reward starts at 0 and counts up in TimeWarpCounter, which starts only after the
        // slide-in finishes; the collect button stays disabled until that counter ends.
        TimeWarpRewardText.text = "0";
        currentTimeWarpReward = reward;
        currentTimeWarpMinutes = totalMinutes;
        TimeWarpPopUp.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 1526);
        TimeWarpPopUp.GetComponent<RectTransform>().DOAnchorPosY(Screen.height / 2f * 75f / 540f, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            StartCoroutine(TimeWarpCounter(currentTimeWarpReward, currentTimeWarpMinutes));
        });
        GameManager.instance.ShowingReward = true;
    }

    public void HideTimeWarp()
    {
        TimeWarpButton.interactable = false;
        TimeWarpPopUp.GetComponent<RectTransform>().DOAnchorPosY(1526, 0.3f).SetEase(Ease.OutBack).OnComplete(() => {            
            TimeWarpPanel.SetActive(false);
            GameManager.instance.ShowingReward = false;
        });
    }

    /// <summary>
    /// Runs 51 steps (i from 0 to 50 inclusive), each waiting 0.01 s. Each step interpolates the
    /// reward up from 0 and the remaining minutes down to 0; at i = 25 with 1800 minutes, it shows
    /// 00:15:00 and half the reward. At the end, the label becomes the localized COLLECT text and
    /// the button is enabled, the only place it is re-enabled.
    /// </summary>
    IEnumerator TimeWarpCounter(long reward, long minutes){
        int i = 0;
        int totalSteps = 50;
        while (i <= totalSteps)
        {
            // Mathf.Lerp works in float, so the long reward goes through float and the shown value
            // is rounded with Mathf.Round.
            float currentReward = Mathf.Lerp(0, reward, (float)i / totalSteps);
            // The cast truncates toward zero, so 899.9 minutes shows as 899.
            int currentminutes = (int)Mathf.Lerp(minutes, 0, (float)i / totalSteps);
            int realDays = currentminutes / (24 * 60);
            int minutesLeft = currentminutes - (realDays * 1440);
            int realHours = minutesLeft / 60;
            minutesLeft -= (realHours * 60);
            Debug.Log("days " + realDays + ", hours : " + realHours + ", minutes : " + minutesLeft);
            string daysString = "00";
            string hoursString = "00";
            string minutesString = "00";
            if (realDays < 10)
            {
                daysString = "0" + realDays;
            }
            else
            {
                daysString = realDays.ToString();
            }
            if (realHours < 10)
            {
                hoursString = "0" + realHours;
            }
            else
            {
                hoursString = realHours.ToString();
            }
            if (minutesLeft < 10)
            {
                minutesString = "0" + minutesLeft;
            }
            else
            {
                minutesString = minutesLeft.ToString();
            }
            Debug.Log(daysString + ":" + hoursString + ":" + minutesString);
            TimeWarpButtonText.text = daysString + ":" + hoursString + ":" + minutesString;
            TimeWarpRewardText.text = "" + Mathf.Round(currentReward);
            i++;
            yield return new WaitForSeconds(0.01f);
        }
        TimeWarpButtonText.text = LeanLocalization.GetTranslationText("COLLECT");
        TimeWarpButton.interactable = true;
    }

    public void ShowBonusCoins(long bonusCoins){
        BonusCoinsText.gameObject.SetActive(true);
		// Shown as + followed by the short form; HideBonusCoins deactivates the label rather than
		// clearing it.
		BonusCoinsText.text = "+" + bonusCoins.ToShortString();
	}

    public void HideBonusCoins(){
        BonusCoinsText.gameObject.SetActive(false);
    }

    public void ChangeCameraColor(string hexa)
    {
        // An empty string restores the color saved in Start. Other values are HTML hex without the
        // leading #, which is added before parsing.
        if (hexa.Equals(string.Empty))
        {
            GameCamera.backgroundColor = baseCameraColor;
        }
        else
        {
            Color col;
            ColorUtility.TryParseHtmlString("#" + hexa, out col);
            GameCamera.backgroundColor = col;
        }
    }

    /// <summary>
    /// Hides the HUD whatever its state and sets hiddenUI, which also lets ShowCheatHidden open the
    /// cheat panel.
    /// </summary>
    public void HideUI()
    {
        VibrationButton.gameObject.SetActive(false);
        CoinsText.gameObject.SetActive(false);
        FullCoinsText.gameObject.SetActive(false);
        ProgressBarContainer.SetActive(false);
        LevelText.gameObject.SetActive(false);
        ScrollView.SetActive(false);
        TutorialButton.SetActive(false);
        PermanentMultiplierContainer.SetActive(false);
        hiddenUI = true;
    }

    public void ShowUI()
    {
        VibrationButton.gameObject.SetActive(true);
        CoinsText.gameObject.SetActive(true);
        FullCoinsText.gameObject.SetActive(true);
        ProgressBarContainer.SetActive(true);
        LevelText.gameObject.SetActive(true);
        ScrollView.SetActive(true);
        TutorialButton.SetActive(true);
        hiddenUI = false;
        // HideUI hides the multiplier badge unconditionally, so it comes back only when IAPManager
        // reports a multiplier above zero.
        if (IAPManager.instance.PermanentMultiplier > 0)
        {
            PermanentMultiplierContainer.SetActive(true);
        }
    }

    /// <summary>
    /// Opened from Update after ten quick taps or from ShowCheatHidden; HideCheats clears
    /// onCheatMode so the tap counter works again.
    /// </summary>
    void ShowCheats(){
        Debug.Log("ShowCheats");
        onCheatMode = true;
        CheatPanel.SetActive(true);
    }

    public void ShowCheatHidden(){
        if (hiddenUI)
        {
            if (!onCheatMode)
            {
                ShowCheats();
            }
        }
    }

    public void HideCheats(){
        onCheatMode = false;
        CheatPanel.SetActive(false);
    }

    public void HitCheatButton(){
        cheatButtonPressed++;
        // Only the first tap of a run stamps the time; Update measures the cheatCD window from it
        // and zeroes the count on timeout or success.
        if (cheatButtonPressed == 1)
        {
            cheatTime = Time.time;
        }
    }

    public void UnlockAllTools(){
        BonusManager.instance.UnlockAllTools();
    }
    public void ActivateTools()
    {
        BonusManager.instance.ShowAllTools();
    }

    public void DeactivateTools()
    {
        BonusManager.instance.HideAllTools();
    }

    public void SetPremium()
    {
        VoodooSauce.EnablePremium();
    }

    public void SetLevel(string level){
        if(level != null)
        {
            // The entered level is one-based and stored zero-based: 5 becomes 4, and 0 or
            // negatives clamp to 0. Non-numeric text makes int.Parse throw.
            int setLevel = int.Parse(level);
            setLevel = Mathf.Max(0, setLevel - 1);
            GameManager.instance.SetCheatLevel(setLevel);
        }
    }
    public void SetGold(string gold)
    {
        if (gold != null)
        {
            // Writes the coin total directly; long.Parse throws on non-numeric text.
            BonusManager.instance.coins = long.Parse(gold);
        }
    }

    public void ResetAll(){
        // Wipes every PlayerPrefs key, including tutorialSeen, then zeroes the level, coins and
        // diamonds and has BonusManager and BonusList reset and redraw.
        PlayerPrefs.DeleteAll();
        GameManager.instance.SetCheatLevel(0);
        BonusManager.instance.coins = 0;
        IAPManager.instance.Diamonds = 0;
        BonusManager.instance.ResetApp();
        BonusList.instance.UpdateBonusList();
    }

    public void SetVibrationButton(bool vibrate)
    {
        // Only swaps the icon sprite.
        if (vibrate)
        {
            VibrationButtonImage.sprite = VibrationOn;
        }
        else
        {
            VibrationButtonImage.sprite = VibrationOff;
        }
    }
}
