/*
 * Buys one product through OuyaSDK: Awake registers this object as the purchase listener, and
 * RequestPurchase clears the complete flag and starts a purchase. The success, failure or cancel
 * callback then sets the flag again, and callers poll isRequestComplete and then isPurchased.
 */
using UnityEngine;

public class PurchaseObject : MonoBehaviour, OuyaSDK.IRequestPurchaseListener
{
    private const string m_productId = "BIA_PRODUCT";
    private bool purchased, requestComplete;

    private void Awake()
    {
        purchased = false;
        requestComplete = false;

        OuyaSDK.registerRequestPurchaseListener(this);
    }

    public void RequestPurchase()
    {
        OuyaSDK.Purchasable purchasable = new OuyaSDK.Purchasable();
        purchasable.productId = m_productId;

        requestComplete = false;

        OuyaSDK.requestPurchase(purchasable);
    }

    /// <summary>
    /// Only a success for this product id counts; once set, purchased is not cleared by later
    /// requests.
    /// </summary>
    public void RequestPurchaseOnSuccess(OuyaSDK.Product product)
    {
        if (product.identifier == m_productId)
        {
            purchased = true;
        }

        requestComplete = true;
    }

    public void RequestPurchaseOnFailure(int errorCode, string errorMessage)
    {
        Debug.Log(errorCode + ": " + errorMessage);
        requestComplete = true;
    }

    public void RequestPurchaseOnCancel()
    {
        requestComplete = true;
    }

    public bool isRequestComplete()
    {
        return requestComplete;
    }

    /// <summary>
    /// Returns false while a request is pending, even if an earlier one succeeded.
    /// </summary>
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
        OuyaSDK.unregisterRequestPurchaseListener(this);
    }
}
