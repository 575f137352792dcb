/*
 * Shows the tool shop. On Start it copies SlotPrefab under Content once for each bonus that
 * BonusManager lists, and keeps the copies so that UpdateBonusList can refresh each one.
 * UpdateIAPBonuses refreshes the bought-bonus slots set on it. Awake's static instance lets other
 * scripts reach both.
 */
using System.Collections.Generic;
using UnityEngine;

public class BonusList : MonoBehaviour
{
    public static BonusList instance;

    public BonusSlot SlotPrefab;
    public Transform Content;
    public NoAdsSlot NoAdsSlot;
    public IAPPurchaseSlot[] IAPSlots;
    public IAPBonusSlot[] IAPBonusSlots;

    private List<BonusSlot> slots = new List<BonusSlot>();

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        foreach (BonusParameter.BonusParam bonus in BonusManager.instance.GetBonusList())
        {
            BonusSlot slot = Instantiate(SlotPrefab);
            slot.transform.SetParent(Content);
            slot.SetDatas(bonus);
            slots.Add(slot);
        }
    }

    public void UpdateBonusList()
    {
        foreach (BonusSlot slot in slots)
        {
            slot.Refresh();
        }
    }

    public void UpdateIAPBonuses()
    {
        foreach (IAPBonusSlot slot in IAPBonusSlots)
        {
            slot.Refresh();
        }
    }
}
