/*
 * Asks the OUYA SDK for the signed-in gamer's uuid and username as soon as the object wakes, and
 * keeps default values until one of the three listener callbacks arrives and marks the request
 * complete. Callers poll isRequestComplete and then read the values; OnDestroy removes the
 * listener registration.
 */
using UnityEngine;

public class GamerInfoObject : MonoBehaviour, OuyaSDK.IRequestGamerInfoListener
{
    private string _uuid;
    private string _username;
    private bool _requestComplete;

    // Use this for initialization
    void Awake()
    {
        _uuid = "none";
        // Kept on failure or cancel, since those callbacks change only _uuid.
        _username = "devtester";
        _requestComplete = false;

        OuyaSDK.registerRequestGamerInfoListener(this);
        OuyaSDK.requestGamerInfo();
    }

    public void RequestGamerInfoOnSuccess(OuyaSDK.GamerInfo gamerInfo)
    {
        _uuid = gamerInfo.uuid;
        _username = gamerInfo.username;
        _requestComplete = true;
    }

    public void RequestGamerInfoOnFailure(int errorCode, string errorMessage)
    {
        _uuid = "failure";
        Debug.Log(errorCode + ": " + errorMessage);
        _requestComplete = true;
    }

    public void RequestGamerInfoOnCancel()
    {
        _uuid = "cancel";
        _requestComplete = true;
    }

    //------------------------
    // Public Functions
    //------------------------
    public bool isRequestComplete()
    {
        return _requestComplete;
    }

    /// <summary>
    /// Returns null until a callback has run, so callers must wait on isRequestComplete first.
    /// </summary>
    public string GetUsername()
    {
        if (_requestComplete)
        {
            return _username;
        }
        return null;
    }

    public string GetUUID()
    {
        if (_requestComplete)
        {
            return _uuid;
        }
        return null;
    }

    //------------------------
    // Destroy Function
    //------------------------
    void OnDestroy()
    {
        OuyaSDK.unregisterRequestGamerInfoListener(this);
    }
}
