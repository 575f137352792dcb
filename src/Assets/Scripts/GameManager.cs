/*
 * Runs the core loop of a cube-breaking game: touch callbacks become raycasts that hit cubes
 * through the main camera or a chest through a second camera. Each finished cube advances a
 * per-level counter saved in PlayerPrefs. When that counter reaches GetCubeForLevel, the level-up
 * button is enabled. LevelUp then raises the level and shows a reward popup, whose callbacks pay
 * coins and rebuild the cube at the size from GetSizeForLevel. The chestMode flag switches input
 * between the two scenes, leveledOnChest defers a rebuild until HideChest, and Update times two
 * boosters, the larger one doubling Time.timeScale while active.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// PlayerPrefs key holding the last rater time as a DateTime string, read back by GetLastTime.
    /// </summary>
    public static string PLAYER_PREFS_LAST_RATER = "PLAYER_PREFS_LAST_RATER";

    /// <summary>
    /// Set in Awake to the most recently awakened instance; other scripts reach this manager
    /// through it.
    /// </summary>
    public static GameManager instance;

    public Camera GameCamera;
    public Camera ChestCamera;

    /// <summary>
    /// Multiplier applied to the finger's scaled delta, per second of frame time, in RotateCube.
    /// </summary>
    public float DragSensitivity = 10.0f;
    public int Level { get { return level; } }
    /// <summary>
    /// Current level, loaded from and saved to the "level" PlayerPrefs key; it drives both
    /// GetSizeForLevel and GetCubeForLevel.
    /// </summary>
    private int level = 0;
    public int CubeForLevel { get { return cubeForLevel; } }
    /// <summary>
    /// Cubes completed in the current level, saved under "cubeForLevel" on every change and reset
    /// to zero on level up.
    /// </summary>
    private int cubeForLevel = 0;
    
    public Chest Chest;

    /// <summary>
    /// True between ShowChest and HideChest; while set, taps and drags raycast from ChestCamera
    /// against the chest instead of destroying cubes.
    /// </summary>
    private bool chestMode;

    /// <summary>
    /// Bonus index unlocked by the last ShowChest call, or 0 when none was.
    /// </summary>
    private int currentUnlockIndex = 0;

    /// <summary>
    /// While true, FingerTap and FingerDrag ignore all input.
    /// </summary>
    public bool ShowingReward;

    /// <summary>
    /// Each level doubles how many cubes one touch can hit: a level of n gives 2^n hits in total,
    /// the first on the touched cube and the rest on nearby cubes.
    /// </summary>
    public int TouchBonusLevel = 0;
    
    public TrailRenderer Trail;

    private bool vibrate = true;
    /// <summary>
    /// Timestamps and cooldowns in seconds: vibration, and chest hits from a drag, are each limited
    /// to one per 0.1 s of Time.time. A zero timestamp means the action has never fired.
    /// </summary>
    private float lasthapticTime;
    private float hapticCD = 0.1f;
    private float lastTimeChest;
    private float chestCD = 0.1f;
    /// <summary>
    /// Set once cubeForLevel reaches the level's target, in CubeProgress or the cube-counting
    /// methods, and cleared by LevelUp and SetCheatLevel; LevelUp does nothing without it.
    /// </summary>
    private bool canLevelUp;
    /// <summary>
    /// Set when a level-up reward is paid in chest mode, so HideChest rebuilds the cube for the new
    /// level instead of counting another cube.
    /// </summary>
    private bool leveledOnChest = false;
    private bool trailActivated = true;
    public RectTransform[] canvasContent;
    public Camera[] cameras;
    /// <summary>
    /// True while the level-up popup waits for a choice; if the app pauses or loses focus
    /// meanwhile, the plain reward is paid at once.
    /// </summary>
    private bool givingLevelUpReward = false;
    private bool smallBonus = false;
    public bool SmallBonus { get { return smallBonus; } }
    /// <summary>
    /// Time.time at which each booster started.
    /// </summary>
    private float smallBonusTime;
    public float SmallBonusTime { get { return smallBonusTime; } }
    private bool bigBonus = false;
    public bool BigBonus { get { return bigBonus; } }
    private float bigBonusTime;
    public float BigBonusTime { get { return bigBonusTime; } }
    /// <summary>
    /// Real seconds each booster has run; Update ends the big one at 180 s and the small one at 60
    /// s.
    /// </summary>
    private float currentBigTime;
    public float CurrentBigTime { get { return currentBigTime; } }
    private float currentSmallTime;
    public float CurrentSmallTime { get { return currentSmallTime; } }
    /// <summary>
    /// Reset together with todayRater once a full day has passed since the stored rater time,
    /// checked at start and on returning to the foreground.
    /// </summary>
    private int todayCube = 0;
    private bool todayRater = false;

    private bool firstRater = false;
    private bool TrickedOnce;

    void Awake()
    {
        instance = this;
        // Frame rate is capped at 60 before any Start runs.
        Application.targetFrameRate = 60;
    }
    // Start is called before the first frame update
    void Start()
    {
        TrickedOnce = PlayerPrefsX.GetBool("TrickedOnce", false);
        // Both boosters start inactive, which also puts Time.timeScale back to 1.
        DeactivateBigBonus();
        DeactivatSmallBonus();

        vibrate = PlayerPrefsX.GetBool("vibrate", true);
        UIManager.instance.SetVibrationButton(vibrate);

        VoodooSauce.ShowBanner();

        // Aspect is width over height, so below 0.5 the screen is more than twice as tall as wide.
        // In that case every camera's orthographic size is enlarged by a fixed factor, and the UI
        // content is pushed down from the top.
        if (cameras[0].aspect < 0.5f)
        {
            foreach (Camera camera in cameras)
            {
                camera.orthographicSize *= 1.214f;
            }
            for (int i = 0; i < canvasContent.Length; i++)
            {
                // Bottom edge sits flush with the parent and the top is inset by 5% of the screen
                // height; on a 2400 px tall screen that is 120 px.
                canvasContent[i].offsetMin = new Vector2(canvasContent[i].offsetMin.x, 0);
                canvasContent[i].offsetMax = new Vector2(canvasContent[i].offsetMax.x, -Screen.height * 0.05f);
            }
        }

        firstRater = PlayerPrefsX.GetBool("FirstRater", false);

        // Level and cube count must be loaded before CubeProgress and BuildCube, which read them
        // through GetCubeForLevel and GetSizeForLevel.
        level = PlayerPrefs.GetInt("level", 0);
        cubeForLevel = PlayerPrefs.GetInt("cubeForLevel", 0);

        UIManager.instance.UpdateLevel(level);
        // CubeProgress(0) also sets canLevelUp when the saved count already meets the target, so
        // the button state applied below reflects progress from an earlier session.
        CubeProgress(0.0f);

        CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
        PassiveGeneration.instance.LaunchDisplay();

        UIManager.instance.SetLevelUpButton(canLevelUp);
        // GetLastTime falls back to the current time when nothing is stored, so with no saved
        // rater time the span is zero days and nothing is reset.
        if (TimeSinceLastRater().Days >= 1 && todayCube > 0 && todayRater)
        {
            todayCube = 0;
            todayRater = false;
        }
    }

    private System.TimeSpan TimeSinceLastRater()
    {
        return System.DateTime.UtcNow - GetLastTime();
    }

    private System.DateTime GetLastTime()
    {
        return System.DateTime.Parse(PlayerPrefs.GetString(PLAYER_PREFS_LAST_RATER, System.DateTime.UtcNow.ToString()));
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonUp(0))
        {
            // Releasing the primary button clears the trail, so the next swipe does not join the
            // previous one.
            Trail.Clear();
        }
        if (bigBonus)
        {
            // Time.deltaTime is scaled, so dividing by timeScale counts real seconds. With the big
            // booster at timeScale 2, a 1/60 s frame reports 2/60 and adds 1/60. Both boosters
            // therefore last in real time despite the speed-up.
            currentBigTime += Time.deltaTime / Time.timeScale;
        }
        if (smallBonus)
        {
            currentSmallTime += Time.deltaTime / Time.timeScale;
        }
        if (bigBonus && currentBigTime >= 180)
        {
            DeactivateBigBonus();
        }
        if (smallBonus && currentSmallTime >= 60)
        {
            DeactivatSmallBonus();
        }
    }

    /// <summary>
    /// A single tap hits one cube without moving the trail. In chest mode it hits the chest if the
    /// ray from ChestCamera meets a collider tagged Chest within 1000 units; unlike a drag, chest
    /// taps have no cooldown.
    /// </summary>
    public void FingerTap()
    {
        if (ShowingReward)
        {
            return;
        }
        if (!chestMode)
        {
            DestroyUnderMouse(null);
        }
        else
        {
            RaycastHit hitInfo;
            Ray ray = ChestCamera.ScreenPointToRay(Input.mousePosition);
            if (Physics.Raycast(ray, out hitInfo, 1000))
            {
                if (hitInfo.transform.gameObject.CompareTag("Chest"))
                {
                    Chest chest = hitInfo.transform.GetComponent<Chest>();
                    chest.Hit();
                }
            }
        }
    }

    public void FingerDrag(Lean.Touch.LeanFinger finger)
    {
        if (ShowingReward)
        {
            return;
        }
        // One finger destroys cubes or hits the chest; two or more fingers rotate the cube
        // instead.
        if (Lean.Touch.LeanTouch.Fingers.Count < 2)
        {
            if (!chestMode)
            {
                DestroyUnderMouse(finger);
            }
            else
            {
                // Chest hits from a drag fire at most once per chestCD seconds, so holding a
                // finger on the chest does not hit it every frame.
                if (lastTimeChest == 0 || Time.time - lastTimeChest > chestCD)
                {
                    lastTimeChest = Time.time;
                    RaycastHit hitInfo;
                    Ray ray = ChestCamera.ScreenPointToRay(Input.mousePosition);
                    if (Physics.Raycast(ray, out hitInfo, 1000))
                    {
                        if (hitInfo.transform.gameObject.CompareTag("Chest"))
                        {
                            Chest chest = hitInfo.transform.GetComponent<Chest>();
                            chest.Hit();
                        }
                    }
                }
            }
        }
        else
        {
            RotateCube(finger);
        }

    }

    /// <summary>
    /// Turns the cube by the finger's frame delta: vertical motion spins it around X, and
    /// horizontal motion spins it around Y with the sign flipped. Both are scaled by frame time and
    /// DragSensitivity. Drags that began over a UI element are ignored.
    /// </summary>
    private void RotateCube(Lean.Touch.LeanFinger finger)
    {
        if (UIUtils.IsPointerOverUIObject(finger.StartScreenPosition))
        {
            return;
        }
        Vector3 delta = finger.ScaledDelta;
        CubeBuilder.instance.RotateCube(new Vector3(delta.y * Time.deltaTime * DragSensitivity, -delta.x * Time.deltaTime * DragSensitivity, 0));
    }

    /// <summary>
    /// Raycasts up to 100 units from GameCamera at the mouse position, hits the Cube or CoreCube
    /// under it, then spends the touch bonus on nearby cubes. A null finger, as from a tap, leaves
    /// the trail where it is.
    /// </summary>
    private void DestroyUnderMouse(Lean.Touch.LeanFinger finger)
    {
        if (!chestMode)
        {
            RaycastHit hitInfo;
            Ray ray = GameCamera.ScreenPointToRay(Input.mousePosition);
            if (finger != null)
            {
                // The trail follows the finger at a depth of 1 unit in front of GameCamera.
                Trail.transform.position = finger.GetWorldPosition(1, GameCamera);
            }
            // touchBonus = 2^TouchBonusLevel. Level 3 gives 8, so 7 extra cubes may be hit beyond
            // the touched one; level 0 gives none.
            int touchBonus = 1;
            for (int i = 0; i < TouchBonusLevel; i++)
            {
                touchBonus *= 2;
            }
            int bonusDestroyed = touchBonus - 1;
            
            if (Physics.Raycast(ray, out hitInfo, 100))
            {
                if (hitInfo.transform.gameObject.CompareTag("Cube") || hitInfo.transform.gameObject.CompareTag("CoreCube"))
                {
                    // Vibration is rate-limited, and the timestamp advances even when vibration is
                    // off.
                    if (lasthapticTime == 0 || Time.time - lasthapticTime > hapticCD)
                    {
                        if (vibrate)
                        {
                            VibrationUtils.Vibrate(VibrationUtils.VibrationType.Medium);
                        }
                        lasthapticTime = Time.time;
                    }
                    Cube cube = hitInfo.transform.GetComponent<Cube>();
                    cube.Hit();

                    // Extra hits go first to the six direct neighbours, each found by a 1-unit ray
                    // from the hit cube's centre along its own local axes. The order is up, down,
                    // forward, back, right, left. Every extra hit increments bonusDestroyedSofar,
                    // and the flag passed to Hit is true only for the first five extra hits.
                    if (bonusDestroyed > 0)
                    {
                        int bonusDestroyedSofar = 0;

                        // upward
                        RaycastHit newHitInfo;
                        if (bonusDestroyedSofar < bonusDestroyed && Physics.Raycast(hitInfo.transform.position, hitInfo.transform.up, out newHitInfo, 1))
                        {
                            if (newHitInfo.transform.gameObject.CompareTag("Cube") || newHitInfo.transform.gameObject.CompareTag("CoreCube"))
                            {
                                Cube newHitCube = newHitInfo.transform.GetComponent<Cube>();
                                newHitCube.Hit(bonusDestroyedSofar < 5);
                                bonusDestroyedSofar++;
                            }
                        }
                        // downward
                        if (bonusDestroyedSofar < bonusDestroyed && Physics.Raycast(hitInfo.transform.position, -hitInfo.transform.up, out newHitInfo, 1))
                        {
                            if (newHitInfo.transform.gameObject.CompareTag("Cube") || newHitInfo.transform.gameObject.CompareTag("CoreCube"))
                            {
                                Cube newHitCube = newHitInfo.transform.GetComponent<Cube>();
                                newHitCube.Hit(bonusDestroyedSofar < 5);
                                bonusDestroyedSofar++;
                            }
                        }
                        // forward
                        if (bonusDestroyedSofar < bonusDestroyed && Physics.Raycast(hitInfo.transform.position, hitInfo.transform.forward, out newHitInfo, 1))
                        {
                            if (newHitInfo.transform.gameObject.CompareTag("Cube") || newHitInfo.transform.gameObject.CompareTag("CoreCube"))
                            {
                                Cube newHitCube = newHitInfo.transform.GetComponent<Cube>();
                                newHitCube.Hit(bonusDestroyedSofar < 5);
                                bonusDestroyedSofar++;
                            }
                        }
                        // backward
                        if (bonusDestroyedSofar < bonusDestroyed && Physics.Raycast(hitInfo.transform.position, -hitInfo.transform.forward, out newHitInfo, 1))
                        {
                            if (newHitInfo.transform.gameObject.CompareTag("Cube") || newHitInfo.transform.gameObject.CompareTag("CoreCube"))
                            {
                                Cube newHitCube = newHitInfo.transform.GetComponent<Cube>();
                                newHitCube.Hit(bonusDestroyedSofar < 5);
                                bonusDestroyedSofar++;
                            }
                        }
                        // right
                        if (bonusDestroyedSofar < bonusDestroyed && Physics.Raycast(hitInfo.transform.position, hitInfo.transform.right, out newHitInfo, 1))
                        {
                            if (newHitInfo.transform.gameObject.CompareTag("Cube") || newHitInfo.transform.gameObject.CompareTag("CoreCube"))
                            {
                                Cube newHitCube = newHitInfo.transform.GetComponent<Cube>();
                                newHitCube.Hit(bonusDestroyedSofar < 5);
                                bonusDestroyedSofar++;
                            }
                        }
                        // left
                        if (bonusDestroyedSofar < bonusDestroyed && Physics.Raycast(hitInfo.transform.position, -hitInfo.transform.right, out newHitInfo, 1))
                        {
                            if (newHitInfo.transform.gameObject.CompareTag("Cube") || newHitInfo.transform.gameObject.CompareTag("CoreCube"))
                            {
                                Cube newHitCube = newHitInfo.transform.GetComponent<Cube>();
                                newHitCube.Hit(bonusDestroyedSofar < 5);
                                bonusDestroyedSofar++;
                            }
                        }

                        // Any budget left goes to colliders tagged Cube or CoreCube within 5
                        // units, in the order OverlapSphere returns them. With TouchBonusLevel 4
                        // there are 15 extra hits: at most 6 neighbours, then 9 or more from the
                        // sphere.
                        if (bonusDestroyedSofar < bonusDestroyed)
                        {
                            Collider[] cubeHit = Physics.OverlapSphere(hitInfo.transform.position, 5);
                            foreach (Collider col in cubeHit)
                            {
                                if (col.transform.CompareTag("Cube") || col.transform.CompareTag("CoreCube"))
                                {
                                    if (bonusDestroyedSofar < bonusDestroyed)
                                    {
                                        Cube newHitCube = col.transform.GetComponent<Cube>();
                                        newHitCube.Hit(bonusDestroyedSofar < 5);
                                        bonusDestroyedSofar++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Picks a possible reward, then shows the chest camera and enters chest mode. The first chest
    /// (level 0, no cubes done) always unlocks index 100. Otherwise BonusManager's next bonus
    /// unlocks for certain once its levelMaxToUnlock is below the level. At exactly that level the
    /// chance grows with progress, and above levelMinToUnlock it is 10%; in other cases
    /// currentUnlockIndex stays 0.
    /// </summary>
    public void ShowChest()
    {
        currentUnlockIndex = 0;
        if (level == 0 && cubeForLevel == 0)
        {
            currentUnlockIndex = 100;
            Chest.Bonus = BonusManager.instance.GetUnlockObjectForIndex(currentUnlockIndex);
            BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
        }
        else
        {
            BonusParameter.BonusParam param = BonusManager.instance.GetNextBonus();
            if (param != null)
            {
                if (param.levelMaxToUnlock == level)
                {
                    // The percent threshold is cubeForLevel / (target - 1) * 100 against an
                    // integer roll of 0-99. At level 1 the target is 10: with 3 cubes done the
                    // threshold is 33.3 and 34 of the 100 rolls succeed; with 9 done it is 100 and
                    // the unlock is certain.
                    if (Random.Range(0, 100) < (float)cubeForLevel / (GetCubeForLevel() - 1) * 100)
                    {
                        currentUnlockIndex = param.index;
                        BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
                        Chest.Bonus = param.unlockObject;
                    }
                }
                else if (param.levelMaxToUnlock < level)
                {
                    currentUnlockIndex = param.index;
                    BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
                    Chest.Bonus = param.unlockObject;
                }
                else if (param.levelMinToUnlock < level && Random.Range(0, 100) < 10)
                {
                    currentUnlockIndex = param.index;
                    BonusManager.instance.UnlockBonusFromIndex(currentUnlockIndex);
                    Chest.Bonus = param.unlockObject;
                }
            }
        }
        ChestCamera.gameObject.SetActive(true);
        Chest.Grow();
        chestMode = true;
    }

    /// <summary>
    /// Leaves chest mode. If a level-up reward was paid while the chest was open, the cube is
    /// rebuilt at the new level's size without counting anything; otherwise one cube is counted
    /// through CubeDestroyed, which also rebuilds.
    /// </summary>
    public void HideChest()
    {
        ChestCamera.gameObject.SetActive(false);
        chestMode = false;
        if (leveledOnChest)
        {
            leveledOnChest = false;
            CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
        }
        else
        {
            CubeDestroyed();
        }
    }

    /// <summary>
    /// Counts one finished cube, saves the count and builds a new cube of the current level's size.
    /// Reaching GetCubeForLevel only enables the level-up button; it does not level up. Passive
    /// pop-ups stay blocked until the interstitial's callback, ReactivatePassive, runs.
    /// </summary>
    public void CubeDestroyed()
    {
        VoodooSauce.TrackCustomEvent("CubeDestroyed");

        cubeForLevel++;
        PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);
        if (cubeForLevel >= GetCubeForLevel())
        {
            canLevelUp = true;
            UIManager.instance.SetLevelUpButton(canLevelUp);
            CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
        }
        else
        {
            CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
        }

        PassiveGeneration.instance.CanShowPopUp = false;
        
        VoodooSauce.OnGameStarted();
        // Progress is reported as a number formed as level.count: level 3 with 12 cubes gives
        // "3.12", then 3.12. InvariantCulture keeps '.' as the decimal separator on devices whose
        // locale uses a comma.
        VoodooSauce.OnGameFinished(float.Parse(level + "." + cubeForLevel, System.Globalization.CultureInfo.InvariantCulture));

        VoodooSauce.ShowInterstitial(ReactivatePassive);
    }

    /// <summary>
    /// Same counting, saving, event and interstitial as CubeDestroyed, but no new cube is built.
    /// </summary>
    public void CubeDestroyedHidden()
    {
        VoodooSauce.TrackCustomEvent("CubeDestroyed");

        cubeForLevel++;
        PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);
        if (cubeForLevel >= GetCubeForLevel())
        {
            canLevelUp = true;
            UIManager.instance.SetLevelUpButton(canLevelUp);
        }
        PassiveGeneration.instance.CanShowPopUp = false;

        VoodooSauce.OnGameStarted();
        VoodooSauce.OnGameFinished(float.Parse(level + "." + cubeForLevel, System.Globalization.CultureInfo.InvariantCulture));
        VoodooSauce.ShowInterstitial(ReactivatePassive);
    }

    private void ReactivatePassive()
    {
        PassiveGeneration.instance.CanShowPopUp = true;
    }

    /// <summary>
    /// Counts a cube from passive generation: saves the count and may enable the level-up button,
    /// with no analytics event, no ad and no rebuild.
    /// </summary>
    public void PassiveCubeDestroyed()
    {
        cubeForLevel++;
        PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);
        if (cubeForLevel >= GetCubeForLevel())
        {
            canLevelUp = true;
            UIManager.instance.SetLevelUpButton(canLevelUp);
        }
    }

    /// <summary>
    /// Shows overall level progress from 0 to 1, with the current cube's progress filling one
    /// slice. At level 0 the target is 5, so each slice is 0.2; 2 cubes plus a half-done cube give
    /// 0.4 + 0.1 = 0.5. Reaching 1 or more sets canLevelUp, but this method never clears it.
    /// </summary>
    public void CubeProgress(float progress)
    {
        float part = 1 / (float)GetCubeForLevel();
        float currentProgress = (cubeForLevel * part) + (part * progress);
        if (currentProgress >= 1)
        {
            canLevelUp = true;
        }
        UIManager.instance.UpdateProgress(currentProgress);
    }
    /// <summary>
    /// Does nothing unless canLevelUp is set. The level is raised before ShowLevelUp, so the
    /// popup's coin amount uses the new level, and the saved cube count restarts at zero.
    /// </summary>
    public void LevelUp()
    {
        if (!canLevelUp)
            return;

        level++;
        canLevelUp = false;

        UIManager.instance.SetLevelUpButton(canLevelUp);
        Dictionary<string, object> properties = new Dictionary<string, object>();
        properties["Level"] = level;
        VoodooSauce.TrackCustomEvent("LevelUp", properties);
        BonusList.instance.UpdateBonusList();

        PlayerPrefs.SetInt("level", level);
        cubeForLevel = 0;
        PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);
        ShowLevelUp();
        UIManager.instance.UpdateLevel(level);
    }

    /// <summary>
    /// Jumps straight to newLevel without a reward: saves it, zeroes the cube count, refreshes
    /// progress and replaces the current cube with one sized for that level.
    /// </summary>
    public void SetCheatLevel(int newLevel)
    {
        level = newLevel;
        canLevelUp = false;

        UIManager.instance.SetLevelUpButton(canLevelUp);
        BonusList.instance.UpdateBonusList();

        PlayerPrefs.SetInt("level", level);
        cubeForLevel = 0;
        PlayerPrefs.SetInt("cubeForLevel", cubeForLevel);
        UIManager.instance.UpdateLevel(level);
        CubeProgress(0.0f);
        CubeBuilder.instance.DeleteCurrentCube();

        CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
    }

    /// <summary>
    /// The coin reward is size² × (level + 1) × 4; at level 2 the size is 7, so 49 × 3 × 4 = 588.
    /// The flag set here lets a pause or a focus loss pay the plain reward.
    /// </summary>
    public void ShowLevelUp()
    {
        UIManager.instance.ShowLevelUp(GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1) * 4, VoodooSauce.IsRewardedVideoAvailable());
        givingLevelUpReward = true;
    }

    /// <summary>
    /// Both popup buttons are disabled at once so the reward is claimed only once. The super choice
    /// plays a rewarded video whose callback chooses triple or single coins; the plain choice shows
    /// an interstitial and pays the single amount in its callback.
    /// </summary>
    public void HideLevelUp(bool super)
    {
        UIManager.instance.LevelUpPopUpButton.interactable = false;
        UIManager.instance.SuperLevelUpPopUpButton.interactable = false;

        PassiveGeneration.instance.CanShowPopUp = false;
        givingLevelUpReward = false;
        if (super)
        {
            VoodooSauce.ShowRewardedVideo(tripleReward);
        }
        else
        {
            VoodooSauceInternal.VoodooAds.OnGamePlayed();
            VoodooSauce.ShowInterstitial(SimpleReward);
        }
    }

    /// <summary>
    /// Pays the single level-up coins and closes the popup. In chest mode the rebuild is deferred
    /// to HideChest through leveledOnChest; otherwise the old cube is replaced with one sized for
    /// the new level.
    /// </summary>
    private void SimpleReward()
    {
        VoodooSauce.TrackCustomEvent("Give normal levelup");

        PassiveGeneration.instance.CanShowPopUp = true;
        UIManager.instance.HideLevelUp();
        this.CubeProgress(0.0f);
        givingLevelUpReward = false;
        BonusManager.instance.coins += GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1) * 4;
        if (chestMode)
        {
            leveledOnChest = true;
        }
        else
        {
            CubeBuilder.instance.DeleteCurrentCube();
            CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
        }
    }

    /// <summary>
    /// Rewarded-video callback: a completed video pays three times the level-up coins (588 becomes
    /// 1764 at level 2), an incomplete one the single amount. The rest matches SimpleReward.
    /// </summary>
    private void tripleReward(bool complete)
    {
        VoodooSauce.TrackCustomEvent("Give triple levelup");

        PassiveGeneration.instance.CanShowPopUp = true;
        UIManager.instance.HideLevelUp();
        this.CubeProgress(0.0f);
        givingLevelUpReward = false;
        if (complete)
        {
            BonusManager.instance.coins += GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1) * 4 * 3;
        }
        else
        {
            BonusManager.instance.coins += GetSizeForLevel(Level) * GetSizeForLevel(Level) * (Level + 1) * 4;
        }
        if (chestMode)
        {
            leveledOnChest = true;
        }
        else
        {
            CubeBuilder.instance.DeleteCurrentCube();
            CubeBuilder.instance.BuildCube(GetSizeForLevel(level));
        }
    }

    /// <summary>
    /// On regaining focus, runs the same daily reset as Start. Losing focus while the popup waits
    /// pays the plain reward at once, and SimpleReward clears givingLevelUpReward so a following
    /// pause does not pay it again.
    /// </summary>
    private void OnApplicationFocus(bool isFocus)
    {
        if (isFocus)
        {
            if (TimeSinceLastRater().Days >= 1 && todayCube > 0 && todayRater)
            {
                todayCube = 0;
                todayRater = false;
            }
        }

        if (!givingLevelUpReward)
        {
            return;
        }
        if (!isFocus)
        {
            SimpleReward();
        }
    }

    /// <summary>
    /// Pause counterpart of OnApplicationFocus, with the same two rules: reset when resuming, and
    /// the plain reward when pausing with the popup waiting.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            if (TimeSinceLastRater().Days >= 1 && todayCube > 0 && todayRater)
            {
                todayCube = 0;
                todayRater = false;
            }
        }

        if (!givingLevelUpReward)
        {
            return;
        }
        if (paused)
        {
            SimpleReward();
        }
    }

    /// <summary>
    /// Unlocks whatever BonusManager reports as the next bonus, with no level check.
    /// </summary>
    public void UnlockNext()
    {
        BonusManager.instance.UnlockBonusFromIndex(BonusManager.instance.GetNextBonus().index);
    }

    /// <summary>
    /// Cube edge size by level: 5 for levels 0-1, then 7, 9, 11, 13 and 15 for each following group
    /// of three levels (2-4 up to 14-16). Level 17 and above, and any negative level, give 17.
    /// </summary>
    public int GetSizeForLevel(int currentLevel)
    {
        int currentSize;
        if (currentLevel == 0)
        {
            currentSize = 5;
        }
        else if (currentLevel == 1)
        {
            currentSize = 5;
        }
        else if (currentLevel == 2)
        {
            currentSize = 7;
        }
        else if (currentLevel == 3)
        {
            currentSize = 7;
        }
        else if (currentLevel == 4)
        {
            currentSize = 7;
        }
        else if (currentLevel == 5)
        {
            currentSize = 9;
        }
        else if (currentLevel == 6)
        {
            currentSize = 9;
        }
        else if (currentLevel == 7)
        {
            currentSize = 9;
        }
        else if (currentLevel == 8)
        {
            currentSize = 11;
        }
        else if (currentLevel == 9)
        {
            currentSize = 11;
        }
        else if (currentLevel == 10)
        {
            currentSize = 11;
        }
        else if (currentLevel == 11)
        {
            currentSize = 13;
        }
        else if (currentLevel == 12)
        {
            currentSize = 13;
        }
        else if (currentLevel == 13)
        {
            currentSize = 13;
        }
        else if (currentLevel == 14)
        {
            currentSize = 15;
        }
        else if (currentLevel == 15)
        {
            currentSize = 15;
        }
        else if (currentLevel == 16)
        {
            currentSize = 15;
        }
        else
        {
            currentSize = 17;
        }
    
        return currentSize;
    }

    /// <summary>
    /// Cubes needed to finish the current level: 5 + level × 5 × (1 + level / 10), with integer
    /// division, so the step doubles from level 10. Level 0 needs 5, level 9 needs 50, level 10
    /// needs 105 and level 20 needs 305.
    /// </summary>
    public int GetCubeForLevel()
    {
        return 5 + level * 5 * (1 + level / 10);
    }

    /// <summary>
    /// Blocks passive pop-ups and plays a rewarded video; BigBonusSuccess re-enables them and
    /// starts the booster only if the video completed.
    /// </summary>
    public void WatchBigBonus()
    {
        PassiveGeneration.instance.CanShowPopUp = false;
        VoodooSauce.ShowRewardedVideo(BigBonusSuccess);
    }

    /// <summary>
    /// The small booster needs only a forced interstitial, and its callback always grants it.
    /// </summary>
    public void WatchSmallBonus()
    {
        PassiveGeneration.instance.CanShowPopUp = false;
        VoodooSauceInternal.VoodooAds.ForceShowInterstitial(SmallBonusSuccess);
    }

    public void BigBonusSuccess(bool complete)
    {
        PassiveGeneration.instance.CanShowPopUp = true;
        if (complete)
        {
            ActivateBigBonus();
        }
    }

    public void SmallBonusSuccess()
    {
        PassiveGeneration.instance.CanShowPopUp = true;
        ActivateSmallBonus();
    }

    /// <summary>
    /// Doubles game speed through Time.timeScale and restarts the real-time counter read by Update.
    /// </summary>
    public void ActivateBigBonus()
    {
        VoodooSauce.TrackCustomEvent("Activated big booster");
        bigBonus = true;
        bigBonusTime = Time.time;
        currentBigTime = 0.0f;
        Time.timeScale = 2.0f;
    }

    /// <summary>
    /// Restores normal speed; called from Start and when Update sees 180 s elapsed.
    /// </summary>
    public void DeactivateBigBonus()
    {
        bigBonus = false;
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// The small booster only sets flags and timers; it leaves Time.timeScale unchanged.
    /// </summary>
    public void ActivateSmallBonus()
    {
        VoodooSauce.TrackCustomEvent("Activated small booster");
        smallBonus = true;
        smallBonusTime = Time.time;
        currentSmallTime = 0.0f;
    }

    public void DeactivatSmallBonus()
    {
        smallBonus = false;
    }

    /// <summary>
    /// Toggles vibration and saves the choice, which Start reads back.
    /// </summary>
    public void SetVibrate()
    {
        vibrate = !vibrate;
        PlayerPrefsX.SetBool("vibrate", vibrate);
        UIManager.instance.SetVibrationButton(vibrate);
    }
}
