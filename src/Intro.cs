/*
 * Runs the startup sequence in order. It waits for OUYA in-app purchase setup, then fetches gamer
 * info and receipt info, each by activating its object and polling until done. It then saves the
 * username and purchase flag and, after a delay, starts loading the next scene.
 */
using System.Collections;
using UnityEngine;

public class Intro : MonoBehaviour
{
    public GamerInfoObject gamerInfo;
    public ReceiptInfoObject receiptInfo;
    public LoadingScreen loadScreen;

    public float duration = 2;

    private IEnumerator Start()
    {
        // Wait for OUYA Framework
        while (!OuyaSDK.isIAPInitComplete())
        {
            yield return null;
        }

        OuyaSDK.setSafeArea(1.0f);

        // Get the Game Info
        gamerInfo.gameObject.SetActive(true);

        while (!gamerInfo.isRequestComplete())
        {
            yield return null;
        }

        // Get The Receipt Info
        receiptInfo.gameObject.SetActive(true);

        while (!receiptInfo.isRequestComplete())
        {
            yield return null;
        }

        // Save Username
        PlayerPrefs.SetString("username", gamerInfo.GetUsername());
        // Stored as 1 or 0; GetUsername can't return null here because completion was awaited
        // above.
        PlayerPrefs.SetInt("purchased", (receiptInfo.isPurchased()) ? 1 : 0);

        StartCoroutine(WaitDuration());
    }

    private IEnumerator WaitDuration()
    {
        yield return new WaitForSeconds(duration);

        // Load Next Scene
        loadScreen.gameObject.SetActive(true);
        loadScreen.StartLoadLevel();
    }
}
