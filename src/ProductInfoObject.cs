/*
 * Fetches store details for one product id at startup. Awake wraps each id in a Purchasable,
 * registers this object as the OuyaSDK products listener and sends the request, and one of the
 * three callbacks later marks it complete. Callers poll isRequestComplete, then read the name and
 * price; the listener is unregistered in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProductInfoObject : MonoBehaviour, OuyaSDK.IRequestProductsListener
{
	/// <summary>
	/// Only the first id is matched against the returned products.
	/// </summary>
	private string[] productItems = { "BIA_PRODUCT" };
    private List<OuyaSDK.Purchasable> purchasables = new List<OuyaSDK.Purchasable>();
    private bool requestComplete;
    private string pName, pPrice;
    
    private void Awake()
    {
        pName = string.Empty;
        pPrice = string.Empty;

        foreach (string item in productItems)
        {
            OuyaSDK.Purchasable pItem = new OuyaSDK.Purchasable();
            pItem.productId = item;
            purchasables.Add(pItem);
        }

        requestComplete = false;

        OuyaSDK.registerRequestProductsListener(this);

        OuyaSDK.requestProducts(purchasables);
    }

    public void RequestProductsOnSuccess(List<OuyaSDK.Product> products)
    {
        foreach (OuyaSDK.Product product in products)
        {
            if (product.identifier == productItems[0])
            {
                pName = product.name;
                // '#0.00' gives at least one whole digit and two decimals, e.g. 0.99 or 12.50.
                pPrice = product.localPrice.ToString("#0.00");              
            }
        }

        requestComplete = true;
    }

    public void RequestProductsOnFailure(int errorCode, string errorMessage)
    {
        Debug.Log(errorCode + ": " + errorMessage);
        requestComplete = true;
    }

    public void RequestProductsOnCancel()
    {
        requestComplete = true;
    }

    public bool isRequestComplete()
    {
        return requestComplete;
    }

    /// <summary>
    /// Null until a callback arrives; after a failure, a cancel or no matching product it stays the
    /// empty string set in Awake.
    /// </summary>
    public string GetProductName()
    {
        if (requestComplete)
        {
            return pName;
        }
        return null;
    }

    public string GetProductPrice()
    {
        if (requestComplete)
        {
            return pPrice;
        }
        return null;
    }

    private void OnDestroy()
    {
        OuyaSDK.unregisterRequestProductsListener(this);
    }
}
