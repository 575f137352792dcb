/*
 * Runs a chest that grows in, takes a hit to open, hands out a reward and waits for another hit to
 * close. The first counted hit pops the assigned Bonus prefab or, when there is none, a diamond or
 * coins, and then lifts the lid. A hit after the lid finishes resets the chest and calls
 * GameManager.HideChest.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections.Generic;

public class Chest : MonoBehaviour {

    int hitCount = 0;
    /// <summary>
    /// Seconds since the last counted hit; Update advances it only once the chest has been hit.
    /// </summary>
    float timeSinceHit = 0;

    float topChestStartY;
    public Transform TopChest;
    public Transform BonusPop;
    public GameObject Coin;
    public GameObject Bonus;
    bool hitOnce = false;
    bool readyToReset = false;

    bool canHit = false;

    /// <summary>
    /// Minimum gap in seconds between counted hits; Reset raises it to 0.3.
    /// </summary>
    float hitCooldown = 0.2f;

    public List<GameObject> Particles;

    public GameObject Diamond;


    // Use this for initialization
    void Start () {
        topChestStartY = TopChest.localPosition.y;
    }
	
	// Update is called once per frame
	void Update () {
	    if(hitOnce)
        {
            timeSinceHit += Time.deltaTime;
        }
	}

    /// <summary>
    /// Hits are refused until the 0.3 s grow-in finishes.
    /// </summary>
    public void Grow()
    {
        transform.localScale = Vector3.zero;
        transform.DOScale(1, 0.3f).SetEase(Ease.OutBack).OnComplete(() =>
        {
            canHit = true;
        });
    }

    public void Hit()
    {
        if(!canHit)
        {
            return;
        }
        // Once the lid has opened, the next hit closes and hides the chest instead of rewarding
        // again.
        if(readyToReset)
        {
            Reset();
            GameManager.instance.HideChest();
        }
        else if(hitOnce && timeSinceHit <= hitCooldown)
        {
            return;
        }
        else
        {
            hitCount++;
            hitOnce = true;
            timeSinceHit = 0;
            if(hitCount >= 1)
            {
                if(Bonus)
                {
                    GameObject bonus = Instantiate(Bonus);
                    Vector3 scale = bonus.transform.localScale;
                    bonus.transform.parent = BonusPop;
                    bonus.transform.localScale = scale;
                    bonus.transform.localPosition = Vector3.zero;
                    bonus.transform.localEulerAngles = Vector3.zero;
                }
                else
                {
                    Debug.Log("diamond earned : " + IAPManager.instance.DiamondEarned + ", level : " + GameManager.instance.Level);
                    // The first diamond is guaranteed. After that there is a 50% chance while
                    // fewer diamonds than the level number have been earned, then a 10% chance for
                    // one more, and otherwise coins. Each random roll happens only when its count
                    // check passes.
                    if(IAPManager.instance.DiamondEarned == 0)
                    {
                        Diamond.SetActive(true);
                        IAPManager.instance.Diamonds++;
                        IAPManager.instance.DiamondEarned++;
                    }
                    else if(IAPManager.instance.DiamondEarned < GameManager.instance.Level && UnityEngine.Random.Range(0, 100) < 50)
                    {
                        Diamond.SetActive(true);
                        IAPManager.instance.Diamonds++;
                        IAPManager.instance.DiamondEarned++;
                    }
                    else if (IAPManager.instance.DiamondEarned < GameManager.instance.Level + 1 && UnityEngine.Random.Range(0, 100) < 10)
                    {
                        Diamond.SetActive(true);
                        IAPManager.instance.Diamonds++;
                        IAPManager.instance.DiamondEarned++;
                    }
                    else
                    {
                        GameObject coin = Instantiate(Coin);
                        Vector3 scale = coin.transform.localScale;
                        coin.transform.parent = BonusPop;
                        coin.transform.localScale = scale;
                        coin.transform.localPosition = Vector3.zero;
                        coin.transform.localEulerAngles = Vector3.zero;
                        // Coins equal size squared times (level + 1) times 4, so level 2 with size
                        // 5 gives 25 * 3 * 4 = 300.
                        BonusManager.instance.coins += GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * (GameManager.instance.Level + 1) * 4;
                        UIManager.instance.ShowBonusCoins((GameManager.instance.GetSizeForLevel(GameManager.instance.Level) * GameManager.instance.GetSizeForLevel(GameManager.instance.Level)) * (GameManager.instance.Level + 1) * 4);
                    }
                    
                }

                // The collider is off while the lid rises for 0.3 s and pauses for 0.2 s, so no
                // hit lands mid-animation. It turns back on together with readyToReset.
                DOTween.Sequence().Append(TopChest.DOLocalMoveY(4, 0.3f)).AppendInterval(0.2f).OnComplete(() =>
                {
                    readyToReset = true;
                    GetComponent<Collider>().enabled = true;
                });
                GetComponent<Collider>().enabled = false;
            }
            else
            {
                Particles[hitCount - 1].SetActive(true);
                transform.DOShakePosition(0.2f, 0.2f, 100, 150, false, true);
            }
        }
        
    }

    void Reset()
    {
        Diamond.SetActive(false);
        UIManager.instance.HideBonusCoins();
        TopChest.localPosition = new Vector3(0, topChestStartY, 0);
        hitCount = 0;
        hitCooldown = 0.3f;
        timeSinceHit = 0;
        readyToReset = false;
        canHit = false;
        // Clearing Bonus means later openings of this chest give a diamond or coins.
        Bonus = null;
        if(BonusPop.childCount > 0)
        {
            // Only the first reward under BonusPop is destroyed.
            Destroy(BonusPop.GetChild(0).gameObject);
        }
    }

}
