/*
 * Runs the trial end screen. It shows the final score, waits out waitTime, then reveals a buy
 * button and a quit button that the first OUYA controller moves between with the left stick or
 * d-pad. Pressing O activates the highlighted button. Buying starts a coroutine that polls the
 * purchase object until the request completes and stores the result in PlayerPrefs. On success it
 * goes to the title scene or hides this screen, depending on the game-over flag that SetGameOver
 * sets along with the flashing text. Both exits reset Time.timeScale to 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class TrialGameOver : MonoBehaviour {

    public EventSystem eventSystem;
    public TextMeshProUGUI gameOverText;
    public GameObject[] trialMenuButtons;
    /// <summary>
    /// Position from 0 to 1 in the red-to-yellow cycle. It advances 0.1 per frame, so one cycle
    /// takes about ten frames.
    /// </summary>
    float flash = 0;
    /// <summary>
    /// Starts true, so the text flashes unless SetGameOver turns it off; it also decides where a
    /// successful purchase leads.
    /// </summary>
    bool isGameover = true;
    public TextMeshProUGUI scoreText;
    public PurchaseObject purchaseOdject;

    /// <summary>
    /// True while a purchase coroutine runs; Update ignores menu input until the coroutine clears
    /// it.
    /// </summary>
    bool isPurchasing;

    int menuIndex;
    /// <summary>
    /// Last frame's vertical input, so a held stick moves the selection once per crossing of ±0.5,
    /// not every frame.
    /// </summary>
    float prevYValue = 0.0f;
    /// <summary>
    /// Counted down by 1/60 per frame, not by elapsed time, so 1 means 60 frames.
    /// </summary>
    public float waitTime = 1f;

    // Use this for initialization
    void Start () {

        // With this format a score of 1234567 shows as "1,234,567" and a score of 5 shows as
        // "005".
        scoreText.text = "Score: " + Game.score.ToString("#,###,000");

        isPurchasing = false;

    }	
	
	// Update is called once per frame
	void Update () {

        if (waitTime > 0)
            waitTime -= 1f / 60f;
        else if (!trialMenuButtons[0].activeSelf)
        {
            // Runs once, on the first frame after the delay; menuIndex is still 0, which matches
            // the selected first button.
            trialMenuButtons[0].SetActive(true);
            eventSystem.SetSelectedGameObject(trialMenuButtons[0]);
            trialMenuButtons[1].SetActive(true);
        }
        else if (!isPurchasing)
        {
            float yValue = 0;

            // Negated so that up is positive, like the d-pad, which overrides the stick with a
            // full ±1.
            yValue = -OuyaSDK.OuyaInput.GetAxisRaw(0, OuyaSDK.OuyaController.AXIS_LS_Y);
            if (OuyaSDK.OuyaInput.GetButton(0, OuyaSDK.OuyaController.BUTTON_DPAD_UP) == true)
                yValue = 1;
            else if (OuyaSDK.OuyaInput.GetButton(0, OuyaSDK.OuyaController.BUTTON_DPAD_DOWN) == true)
                yValue = -1;

            // Example: the stick goes from 0 to -0.8 and moves down one item; staying at -0.8 does
            // nothing more because prevYValue is then -0.8.
            if (yValue < -0.5 && prevYValue > -0.5)
            {
                menuIndex++;
                // Past the last item the index is clamped back and no sound plays.
                if (menuIndex >= trialMenuButtons.Length)
                    menuIndex = trialMenuButtons.Length - 1;
                else
                {
                    AudioManager.instance.PlaySound2D("select");
                    eventSystem.SetSelectedGameObject(trialMenuButtons[menuIndex]);
                }
            }
            else if (yValue > 0.5f && prevYValue < 0.5f)
            {
                menuIndex--;
                if (menuIndex < 0)
                    menuIndex = 0;
                else
                {
                    AudioManager.instance.PlaySound2D("select");
                    eventSystem.SetSelectedGameObject(trialMenuButtons[menuIndex]);
                }
            }
            prevYValue = yValue;

            // Fires only on the frame O goes down, so holding it triggers one action.
            bool isPressed = OuyaSDK.OuyaInput.GetButtonDown(0, OuyaSDK.OuyaController.BUTTON_O);

            if (isPressed)
            {
                switch (menuIndex)
                {
                    case 0:
                        BuyPressed();
                        break;
                    case 1:
                        QuitPressed();
                        break;
                }
            }
        }

        if (isGameover)
        {
            flash += 0.1f;
            // After 11 frames flash reaches 1.1 and wraps to about 0.1, so the colour jumps back
            // to red.
            if (flash > 1)
                flash -= 1;

            gameOverText.color = Color.Lerp(Color.red, Color.yellow, flash);
        }

    }

    IEnumerator StartPurchase()
    {
        purchaseOdject.RequestPurchase();

        while (!purchaseOdject.isRequestComplete())
        {
            yield return null;
        }

        // A failed purchase writes 0 and clears isPurchasing, so the screen stays open with input
        // working again.
        PlayerPrefs.SetInt("purchased", (purchaseOdject.isPurchased()) ? 1 : 0);

        isPurchasing = false;

        if (PlayerPrefs.GetInt("purchased") == 1)            
        {
            if (isGameover)
            {
                SceneManager.LoadScene("Title");
                Time.timeScale = 1.0f;
            }
            else
            {
                gameObject.SetActive(false);
                Time.timeScale = 1.0f;
            }
        }
    }

    public void BuyPressed()
    {
        isPurchasing = true;

        StartCoroutine(StartPurchase());
    }

    public void QuitPressed()
    {
        AudioManager.instance.PlaySound2D("back");
        
        SceneManager.LoadScene("Title");

        Time.timeScale = 1.0f;
    }

    public void SetGameOver(bool value)
    {
        isGameover = value;

        if (isGameover)
        {
            gameOverText.gameObject.SetActive(true);
        }
        else
        {
            gameOverText.gameObject.SetActive(false);
        }
    }
}
