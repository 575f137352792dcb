/*
 * Shows a 24-hour starter pack countdown. Awake reads the activation time stored under the "sp"
 * key, or stores the current UTC time on first run, and hides the object after 24 hours. A
 * coroutine redraws the remaining time as HH:MM:SS each second and deactivates the object at zero.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class UIBuyIAPStarterPack : MonoBehaviour
{
    public const string PLAYER_PREFS_STARTER_PACK = "sp";

    private System.DateTime starterPackActivationTime;
    private System.TimeSpan starterPackDuration;

    [SerializeField]
    public EditorReferences references = new EditorReferences();


    [System.Serializable]
    public class EditorReferences
    {
        public Text descriptionText;
    }

    void Awake()
    {
        if (PlayerPrefs.HasKey(PLAYER_PREFS_STARTER_PACK))
        {
            System.DateTime activateTimeRes;
            // After more than 24 hours the object is deactivated and starterPackActivationTime
            // keeps its default value.
            if ((System.DateTime.UtcNow - (activateTimeRes = System.DateTime.Parse(PlayerPrefs.GetString(PLAYER_PREFS_STARTER_PACK, System.DateTime.UtcNow.ToString())))).TotalHours > 24)
            {
                gameObject.SetActive(false);
            }
            else
            {
                starterPackActivationTime = activateTimeRes;
            }
        }
        else
        {
            // On first run the current time starts the window and is saved, so later launches
            // continue the same countdown.
            starterPackActivationTime = System.DateTime.UtcNow;
            PlayerPrefs.SetString(PLAYER_PREFS_STARTER_PACK, starterPackActivationTime.ToString());
        }
        starterPackDuration = new System.TimeSpan(24, 0, 0);
    }

    private void Start()
    {
        StartCoroutine(TimerCoroutine());
    }

    IEnumerator TimerCoroutine()
    {
        // For example, an activation 3.5 hours ago leaves 20:30:00 on the label.
        while (true)
        {
            // Calculate time elapsed.
            System.TimeSpan ts = System.DateTime.UtcNow - starterPackActivationTime;

            // Calculate the remaining duration now.
            System.TimeSpan remainingDuration = starterPackDuration - ts;

            // If there is still time remaining.
            if (remainingDuration.TotalSeconds > 0)
            {
                // Update the UI.
                references.descriptionText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", remainingDuration.Hours, remainingDuration.Minutes, remainingDuration.Seconds);

                yield return new WaitForSeconds(1f);
            }
            else
            {
                break;
            }
        }
        gameObject.SetActive(false);
    }
}
