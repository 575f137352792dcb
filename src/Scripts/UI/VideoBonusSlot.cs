/*
 * Keeps one timed-bonus button in step with GameManager by polling every 0.2 s from a coroutine
 * started in Start. The BigBonus flag picks which GameManager state the slot reads: BigBonus and
 * CurrentBigTime, or SmallBonus and CurrentSmallTime. It also picks which ad check gates the idle
 * button: rewarded video or interstitial. While a bonus runs, the button is locked, tinted as
 * ongoing and drained in step with the time left; when idle, it is full, shows a fixed duration
 * and is enabled only if an ad is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VideoBonusSlot : MonoBehaviour
{
    /// <summary>
    /// Full bonus length in seconds; the countdown and the fill ratio are both measured against it.
    /// </summary>
    public float BonusTimeSeconds;
    public bool BigBonus;
    public Button WatchButton;
    public Text WatchButtonText;
    public Image WatchButtonShadow;
    public Color AvailableColor;
    public Color AvailableShadowColor;
    public Color OnGoingColor;
    public Color OnGoingShadowColor;
    public Color UnavailableColor;
    public Color UnavailableShadowColor;
    public Color BasicTextColor;

    void Start()
    {
        // The loop never exits on its own; it stops only when the object is deactivated or
        // destroyed.
        StartCoroutine(CheckCoroutine());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator CheckCoroutine(){
        while(true){
            if (BigBonus)
            {
                if (GameManager.instance.BigBonus)
                {
                    WatchButton.interactable = false;
                    WatchButton.image.color = OnGoingColor;
                    WatchButtonShadow.color = OnGoingShadowColor;
                    // The time left is floored to whole seconds and split. With BonusTimeSeconds
                    // 180 and CurrentBigTime 50.4, 129.6 becomes 129, shown as 2min 9s, and the
                    // fill is 129 / 180, about 0.72.
                    int bonusTimeLeft = Mathf.FloorToInt(BonusTimeSeconds - GameManager.instance.CurrentBigTime);
                    int minutes = bonusTimeLeft / 60;
                    int seconds = bonusTimeLeft - (minutes * 60);
                    float progress = bonusTimeLeft / BonusTimeSeconds;
                    WatchButton.image.fillAmount = progress;
                    WatchButtonShadow.fillAmount = progress;
                    WatchButtonText.color = Color.white;
                    // Under one minute only seconds are shown, such as 45s.
                    if (minutes > 0)
                    {
                        WatchButtonText.text = minutes + "min " + seconds + "s";
                    }
                    else
                    {
                        WatchButtonText.text = seconds + "s";
                    }
                }
                else
                {
                    WatchButtonText.color = BasicTextColor;
                    WatchButton.image.fillAmount = 1;
                    WatchButtonShadow.fillAmount = 1;
                    // The label is fixed text and does not follow BonusTimeSeconds.
                    WatchButtonText.text = "3min";
                    if (VoodooSauce.IsRewardedVideoAvailable())
                    {
                        WatchButton.interactable = true;
                        WatchButton.image.color = AvailableColor;
                        WatchButtonShadow.color = AvailableShadowColor;
                    }
                    else
                    {
                        WatchButton.interactable = false;
                        WatchButton.image.color = UnavailableColor;
                        WatchButtonShadow.color = UnavailableShadowColor;
                    }
                }
            }
            // BigBonus does not change within a pass, so only one of the two branches runs.
            if(!BigBonus)
            {
                if (GameManager.instance.SmallBonus)
                {
                    WatchButton.interactable = false;
                    WatchButton.image.color = OnGoingColor;
                    WatchButtonShadow.color = OnGoingShadowColor;
                    // Same countdown as the big branch, read from CurrentSmallTime.
                    int bonusTimeLeft = Mathf.FloorToInt(BonusTimeSeconds - GameManager.instance.CurrentSmallTime);
                    int minutes = bonusTimeLeft / 60;
                    int seconds = bonusTimeLeft - (minutes * 60);
                    float progress = bonusTimeLeft / BonusTimeSeconds;
                    WatchButton.image.fillAmount = progress;
                    WatchButtonShadow.fillAmount = progress;
                    WatchButtonText.color = Color.white;
                    if (minutes > 0)
                    {
                        WatchButtonText.text = minutes + "min " + seconds + "s";
                    }
                    else
                    {
                        WatchButtonText.text = seconds + "s";
                    }
                }
                else
                {
                    WatchButton.image.fillAmount = 1;
                    WatchButtonShadow.fillAmount = 1;
                    WatchButtonText.text = "1min";
                    WatchButtonText.color = BasicTextColor;
                    // The small slot gates on interstitial availability; the big slot gates on
                    // rewarded video.
                    if (VoodooSauce.IsInterstitialAvailable())
                    {
                        WatchButton.interactable = true;
                        WatchButton.image.color = AvailableColor;
                        WatchButtonShadow.color = AvailableShadowColor;
                    }
                    else
                    {
                        WatchButton.interactable = false;
                        WatchButton.image.color = UnavailableColor;
                        WatchButtonShadow.color = UnavailableShadowColor;
                    }
                }
            }
            // The polling interval, so the button can lag the real timer by up to 0.2 s.
            yield return new WaitForSeconds(0.2f);
        }
    }
}
