/*
 * Checks at startup whether one product has been bought: Awake registers as the receipts listener
 * and requests receipts. The success callback marks purchased if any receipt has the product's id;
 * isPurchased is false until a callback arrives and stays false after a failure or cancel.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReceiptInfoObject : MonoBehaviour, OuyaSDK.IRequestReceiptsListener
{
    /// <summary>
    /// Only the first id is checked against the receipts.
    /// </summary>
    private string[] productItems = { "BIA_PRODUCT" };
    private bool purchased, requestComplete;

    private void Awake()
    {
        purchased = false;
        requestComplete = false;

        OuyaSDK.registerRequestReceiptsListener(this);

        OuyaSDK.requestReceipts();
    }

    public void RequestReceiptsOnSuccess(List<OuyaSDK.Receipt> receipts)
    {
        foreach (OuyaSDK.Receipt receipt in receipts)
        {
            if (receipt.identifier == productItems[0])
            {
                purchased = true;
            }
        }

        requestComplete = true;
    }

    public void RequestReceiptsOnFailure(int errorCode, string errorMessage)
    {
        Debug.Log(errorCode + ": " + errorMessage);
        requestComplete = true;
    }

    public void RequestReceiptsOnCancel()
    {
        requestComplete = true;
    }

    public bool isRequestComplete()
    {
        return requestComplete;
    }

    public bool isPurchased()
    {
        if (requestComplete)
        {
            return purchased;
        }
        return false;
    }

    private void OnDestroy()
    {
        OuyaSDK.unregisterRequestReceiptsListener(this);
    }
}
