/*
 * Button handler that asks VoodooSauce to restore earlier purchases.
 */
using UnityEngine;

public class RestoreSlot : MonoBehaviour
{ 
    public void Restore()
    {
        VoodooSauce.RestorePurchases();
    }
}
