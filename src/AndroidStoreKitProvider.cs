using UnityEngine;
using PM.Utils;

/// <summary>
/// In-app purchases on Android, through the device's billing service.
/// </summary>
public class AndroidStoreKitProvider : MonoBehaviour {

    public void Initialize(Transform parent) {
        if (parent != null) {
            transform.parent = parent;
        }
        if (PMLogger.DEBUG) {
            PMLogger.Log("StoreKit Init", this);
        }
    }

    /// <summary>
    /// Consumes every owned purchase, so that each can be bought again (Tester GUI: Reset Inapps).
    /// </summary>
    public void ConsumeAllIAPs() {
        foreach (string sku in AndroidBilling.GetOwnedProducts()) {
            bool consumed = AndroidBilling.ConsumeProduct(sku);
            if (PMLogger.DEBUG) {
                PMLogger.Log("Consume " + sku + ": " + consumed, this);
            }
        }
    }
}
