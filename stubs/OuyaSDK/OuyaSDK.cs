// Stand-in for the OUYA SDK: the controller (read from the engine stand-in's input state, which
// the host sets), the store and gamer info. The store answers unpaid: no receipt holds the product
// and a purchase fails, unless a test's own call to SetPurchased says otherwise.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class OuyaSDK
{
    // Android's key codes and motion axes for the controller.
    public static class OuyaController
    {
        public const int AXIS_LS_X = 0;
        public const int AXIS_LS_Y = 1;
        public const int AXIS_R2 = 18;
        public const int BUTTON_O = 96;
        public const int BUTTON_A = 97;
        public const int BUTTON_U = 99;
        public const int BUTTON_Y = 100;
        public const int BUTTON_DPAD_UP = 19;
        public const int BUTTON_DPAD_DOWN = 20;
        public const int BUTTON_DPAD_LEFT = 21;
        public const int BUTTON_DPAD_RIGHT = 22;
    }

    public static class OuyaInput
    {
        public static float GetAxisRaw(int player, int axis)
        {
            return player == 0 && Input.controllerAxes.TryGetValue(axis, out float v) ? v : 0f;
        }

        public static bool GetButton(int player, int button) { return player == 0 && Input.controllerButtonsHeld.Contains(button); }
        public static bool GetButtonDown(int player, int button) { return player == 0 && Input.controllerButtonsDown.Contains(button); }
        public static bool IsControllerConnected(int player) { return player == 0 && Input.controllerConnected; }
    }

    public class Purchasable { public string productId; }
    public class Product { public string identifier, name; public float localPrice; }
    public class Receipt { public string identifier; }
    public class GamerInfo { public string uuid, username; }

    public interface IRequestGamerInfoListener
    {
        void RequestGamerInfoOnSuccess(GamerInfo gamerInfo);
        void RequestGamerInfoOnFailure(int errorCode, string errorMessage);
        void RequestGamerInfoOnCancel();
    }

    public interface IRequestProductsListener
    {
        void RequestProductsOnSuccess(List<Product> products);
        void RequestProductsOnFailure(int errorCode, string errorMessage);
        void RequestProductsOnCancel();
    }

    public interface IRequestPurchaseListener
    {
        void RequestPurchaseOnSuccess(Product product);
        void RequestPurchaseOnFailure(int errorCode, string errorMessage);
        void RequestPurchaseOnCancel();
    }

    public interface IRequestReceiptsListener
    {
        void RequestReceiptsOnSuccess(List<Receipt> receipts);
        void RequestReceiptsOnFailure(int errorCode, string errorMessage);
        void RequestReceiptsOnCancel();
    }

    private static readonly List<IRequestGamerInfoListener> gamerInfoListeners = new List<IRequestGamerInfoListener>();
    private static readonly List<IRequestProductsListener> productsListeners = new List<IRequestProductsListener>();
    private static readonly List<IRequestPurchaseListener> purchaseListeners = new List<IRequestPurchaseListener>();
    private static readonly List<IRequestReceiptsListener> receiptsListeners = new List<IRequestReceiptsListener>();
    private static readonly HashSet<string> purchased = new HashSet<string>();

    /// <summary>For tests only: whether the store holds a receipt for the product.</summary>
    public static void SetPurchased(string productId, bool bought)
    {
        if (bought) purchased.Add(productId);
        else purchased.Remove(productId);
    }

    /// <summary>
    /// Always true in this stub. In the OUYA SDK it reports whether in-app purchasing has finished
    /// setting up.
    /// </summary>
    public static bool isIAPInitComplete() { return true; }
    public static void setSafeArea(float percentage) { }

    public static void registerRequestGamerInfoListener(IRequestGamerInfoListener l) { gamerInfoListeners.Add(l); }
    public static void unregisterRequestGamerInfoListener(IRequestGamerInfoListener l) { gamerInfoListeners.Remove(l); }
    public static void registerRequestProductsListener(IRequestProductsListener l) { productsListeners.Add(l); }
    public static void unregisterRequestProductsListener(IRequestProductsListener l) { productsListeners.Remove(l); }
    public static void registerRequestPurchaseListener(IRequestPurchaseListener l) { purchaseListeners.Add(l); }
    public static void unregisterRequestPurchaseListener(IRequestPurchaseListener l) { purchaseListeners.Remove(l); }
    public static void registerRequestReceiptsListener(IRequestReceiptsListener l) { receiptsListeners.Add(l); }
    public static void unregisterRequestReceiptsListener(IRequestReceiptsListener l) { receiptsListeners.Remove(l); }

    public static void requestGamerInfo()
    {
        // This stub answers at once, inside the call, using the local account name. The OUYA SDK
        // answers later through the listeners with the signed-in gamer.
        GamerInfo info = new GamerInfo { username = Environment.UserName, uuid = Environment.UserName + "@" + Environment.MachineName };
        foreach (IRequestGamerInfoListener l in gamerInfoListeners.ToList()) l.RequestGamerInfoOnSuccess(info);
    }

    public static void requestProducts(List<Purchasable> purchasables)
    {
        // This stub names every product by its id and prices each at 0.99. The OUYA store returns
        // the names and prices set up for each product.
        List<Product> products = purchasables.Select(p => new Product { identifier = p.productId, name = p.productId, localPrice = 0.99f }).ToList();
        foreach (IRequestProductsListener l in productsListeners.ToList()) l.RequestProductsOnSuccess(products);
    }

    public static void requestReceipts()
    {
        List<Receipt> receipts = purchased.Select(id => new Receipt { identifier = id }).ToList();
        foreach (IRequestReceiptsListener l in receiptsListeners.ToList()) l.RequestReceiptsOnSuccess(receipts);
    }

    public static void requestPurchase(Purchasable purchasable)
    {
        foreach (IRequestPurchaseListener l in purchaseListeners.ToList())
        {
            if (purchased.Contains(purchasable.productId)) l.RequestPurchaseOnSuccess(new Product { identifier = purchasable.productId, name = purchasable.productId });
            else l.RequestPurchaseOnFailure(-1, "Purchase not made: the store stand-in takes no payment");
        }
    }
}
