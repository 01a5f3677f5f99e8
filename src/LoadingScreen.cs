/*
 * Loads the scene named in levelToLoad asynchronously and, while it loads, mirrors the progress on
 * a fill bar and percentage text and animates the end of the loading label. StartLoadLevel is the
 * entry point, since it resets the display and starts the coroutine.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

//////////////////////////////////////////////////////////////////////
// MAIN LOADING SCREEN CLASS ////////////////////////////////////////
////////////////////////////////////////////////////////////////////
public class LoadingScreen : MonoBehaviour
{
    public string levelToLoad;          // The name of the scene to load

    public Image icon;
    public Image bar;
    public TextMeshProUGUI loadingText;
    public TextMeshProUGUI percentText;

    private float progress;

    public void StartLoadLevel()
    {
        progress = 0f;
        // "##0" prints at least one digit and no decimals, so 0 shows as 0% and 0.45 as 45%.
        percentText.text = (progress * 100f).ToString("##0") + "%";
        bar.fillAmount = progress;
        StartCoroutine(LoadLevel());
    }

    private IEnumerator LoadLevel()
    {
        // Start the load operation
        AsyncOperation async = SceneManager.LoadSceneAsync(levelToLoad);

        // Some timing stuff for the loading text
        int totalCharacters = loadingText.textInfo.characterCount - 3;
        int charCounter = 0;
        float charTimer = 0f;

        while (!async.isDone)
        {
            progress = async.progress;
            percentText.text = (progress * 100f).ToString("##0") + "%";
            bar.fillAmount = progress;

            charTimer += Time.deltaTime;
            if (charTimer >= 0.5f)
            {
                charTimer = 0f;
                charCounter++;
                // Every 0.5 s one more of the last three characters is revealed, cycling 0 to 3: a
                // 10-character label shows 7, 8, 9, then 10 characters, then 7 again. Until the
                // first tick the full label is visible.
                if (charCounter > 3)
                {
                    charCounter = 0;
                }
                loadingText.maxVisibleCharacters = totalCharacters + charCounter;
            }

            yield return null;
        }
    }
}
