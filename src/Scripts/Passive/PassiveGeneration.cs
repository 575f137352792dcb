/*
 * Grants offline income by storing a UTC timestamp in PlayerPrefs when the app loses focus, pauses
 * or quits. On return, a coroutine waits up to five seconds for a rewarded video and then calls
 * DisplayReward. DisplayReward turns the elapsed time, capped at 48 hours, into a reward, replays
 * it as cube hits and shows the popup. GiveNormalReward shows an interstitial and GiveSuperReward
 * shows a rewarded video that doubles the reward; both end in GiveReward, which credits coins and
 * deletes the timestamp.
 */
using Lean.Localization;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PassiveGeneration : MonoBehaviour
{
    public static PassiveGeneration instance;

    public static string PLAYER_PREFS_LAST_ACTION = "PLAYER_PREFS_LAST_ACTION";

    public bool CanShowPopUp = true;
    private double _lastScore;
    private long _currentReward;

    /// <summary>
    /// Stays false until DisplayReward first runs, and until then the focus and pause handlers
    /// ignore every event.
    /// </summary>
    private bool isReady = false;
    /// <summary>
    /// While set, SetLastTimeAsNow keeps the existing timestamp, so leaving the app with an
    /// unclaimed reward does not restart the offline clock.
    /// </summary>
    private bool rewardedInProgress = false;

    private Coroutine DisplayCheck;
    private float startCheckTime;
    private float displayMaxDelay = 5.0f;
    private bool displayDone = false;
    private bool displayLaunched = false;

    // Used in Awake state
    private void Awake()
    {
        // Initialize the class instance
        instance = this;
    }

    public IEnumerator CheckDisplay()
    {
        if (CanShowPopUp)
        {
            startCheckTime = Time.time;
            displayDone = false;
            // Polls every 0.1 s for at most displayMaxDelay seconds, and DisplayReward sets
            // displayDone, which ends the loop after its first call.
            while (Time.time - startCheckTime < displayMaxDelay && !displayDone)
            {
                if (VoodooSauce.IsRewardedVideoAvailable())
                {
                    DisplayReward();
                }
                yield return new WaitForSeconds(0.1f);
            }
            // On timeout the popup is shown anyway, and video availability is read again at that
            // moment.
            if (!displayDone)
            {
                DisplayReward();
            }
        }
    }

    public void LaunchDisplay()
    {
        // Prevents a second concurrent CheckDisplay, and the pause and unfocus handlers clear this
        // flag.
        if (displayLaunched)
        {
            return;
        }
        displayLaunched = true;
        DisplayCheck = StartCoroutine(CheckDisplay());
    }

    public void DisplayReward()
    {
        isReady = true;
        displayDone = true;

        // Capped at 172800 seconds (48 hours), and with no stored timestamp GetLastTime falls back
        // to now, giving about zero.
        int elapsedTime = Mathf.Min((int)GetElapsedTime().TotalSeconds, 172800);

        // isReady is already set above, so later focus and pause events are handled even when
        // there is nothing to award.
        if (!PlayerPrefs.HasKey(PLAYER_PREFS_LAST_ACTION))
        {
            return;
        }
        rewardedInProgress = true;
        // For example, 1.5 coins per second over 7200 s gives 10800.
        _currentReward = (long)Mathf.Ceil(GetIncomePerSecond() * elapsedTime);

        long cubesHit = _currentReward;
        long maxCubes = GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level);
        // Whole levels are settled with PassiveCubeDestroyed, so a reward of 2500 with 1000 cubes
        // (size 10 cubed) makes two calls and leaves 500 single hits.
        if (_currentReward > maxCubes)
        {
            for (long i = _currentReward / maxCubes; i > 0; i--)
            {
                GameManager.instance.PassiveCubeDestroyed();
                cubesHit -= maxCubes;
            }
        }


        for (long i = 0; i < cubesHit; i++)
        {
            Cube cube = CubeBuilder.instance.GetRandomExternalCube();
            // A missing cube drops that hit.
            if (cube)
            {
                cube.HitFromPassive();
            }
        }
        CubeBuilder.instance.ResethitByBonus();
        BonusManager.instance.ResetBonuses();

        // Scaled after the hits, so the hit count above used the unscaled amount.
        _currentReward *= BonusManager.instance.NoBoosterCubeValue;

        if (_currentReward >= 1)
        {
            UIManager.instance.ShowReward(_currentReward.ToShortString(), VoodooSauce.IsRewardedVideoAvailable());
        }
        else
        {
            // Clearing the flag lets the next pause store a fresh timestamp.
            rewardedInProgress = false;
        }
    }

    public void TimeWarpReward(int hours)
    {
        // Uses the same rate without the 48-hour cap and adds coins with no cube hits.
        long reward = (long)Mathf.Ceil(GetIncomePerSecond() * hours * 3600);
        BonusManager.instance.coins += reward;
        UIManager.instance.ShowTimeWarp(reward, hours);
    }

    public void GiveReward()
    {
        CanShowPopUp = true;
        BonusManager.instance.coins += _currentReward;
        rewardedInProgress = false;
        // Without the key, the next DisplayReward returns early until a new timestamp is stored.
        PlayerPrefs.DeleteKey(PLAYER_PREFS_LAST_ACTION);
        UIManager.instance.HideReward();

        VoodooSauce.OnGameStarted();
    }

    public void GiveNormalReward()
    {
        // While false, CheckDisplay shows nothing, and GiveReward restores it once the ad callback
        // runs.
        CanShowPopUp = false;
        UIManager.instance.RewardButton.interactable = false;
        UIManager.instance.SuperRewardButton.interactable = false;
        VoodooSauce.TrackCustomEvent("Give normal passive");
        VoodooSauceInternal.VoodooAds.OnGamePlayed();
        VoodooSauce.ShowInterstitial(GiveReward);
    }

    public void GiveSuperReward()
    {
        CanShowPopUp = false;
        UIManager.instance.RewardButton.interactable = false;
        UIManager.instance.SuperRewardButton.interactable = false;
        VoodooSauce.ShowRewardedVideo(GiveDoubleReward);
    }

    private void GiveDoubleReward(bool complete)
    {
        if (complete)
        {
            VoodooSauce.TrackCustomEvent("Give double passive");
            // GiveReward adds _currentReward again, doubling the payout, while an incomplete video
            // still pays the normal amount.
            BonusManager.instance.coins += _currentReward;
        }
        GiveReward();
    }

    private void OnApplicationFocus(bool isFocus)
    {
        if (!isReady)
        {
            return;
        }

        if (isFocus)
        {
            LaunchDisplay();
        }
        else
        {
            SetLastTimeAsNow();
            StopCoroutine(DisplayCheck);
            displayLaunched = false;
        }
    }

    private void OnApplicationPause(bool paused)
    {
        if (!isReady)
        {
            return;
        }

        if (paused)
        {
            SetLastTimeAsNow();
            StopCoroutine(DisplayCheck);
            displayLaunched = false;
        }
        else
        {
            LaunchDisplay();
        }
    }

    private void OnApplicationQuit()
    {
        SetLastTimeAsNow();
    }

    public float GetIncomePerSecond()
    {
        float incomePerSecond = 0;
        foreach (BonusParameter.BonusParam b in BonusManager.instance.GetPlayerBonusList())
        {
            // Only bought bonuses (level above 0) with index 100 or more count.
            if (b.level > 0 && b.index >= 100)
            {
                float timeToBreak = b.timeToBreak;
                // With timeToBreak 5 and reduction 0.2, the break time is 4.6 at level 3 and 5 -
                // 1.8 - 0.2 = 3.0 at level 12.
                if (b.level <= 10)
                {
                    timeToBreak -= b.reductionPerLevel * (b.level - 1);
                }
                else
                {
                    timeToBreak -= b.reductionPerLevel * (10 - 1);
                    timeToBreak -= 0.1f * (b.level - 10);
                }
                incomePerSecond += 1.0f / timeToBreak * b.cubeDestroy;
            }
        }
        return incomePerSecond;
    }

    public TimeSpan GetElapsedTime()
    {
        return DateTime.UtcNow - GetLastTime();
    }

    private void SetLastTimeAsNow()
    {
        if (rewardedInProgress)
        {
            return;
        }
        rewardedInProgress = true;
        PlayerPrefs.SetString(PLAYER_PREFS_LAST_ACTION, DateTime.UtcNow.ToString());
    }

    private DateTime GetLastTime()
    {
        return DateTime.Parse(PlayerPrefs.GetString(PLAYER_PREFS_LAST_ACTION, DateTime.UtcNow.ToString()));
    }
}
