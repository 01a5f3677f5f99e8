/*
 * Shows the end-of-run screen. Start reads the scores once and decides whether to show the
 * new-record banner. Update then keeps the menu hidden for a short delay, reveals two buttons,
 * moves the selection with the OUYA stick or D-pad and animates the text colours every frame.
 * Either button saves a new high score, posts the run to the online leaderboard through
 * SubmitScore and leaves the scene. SetSelectedButton either records the chosen object for cursor
 * mode or hands it to the EventSystem, while ButtonSelect and the firstSelected flag keep the
 * automatic first selection silent.
 */
using System.Collections;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

//////////////////////////////////////////////////////////////////////
// MAIN GAME OVER CLASS /////////////////////////////////////////////
////////////////////////////////////////////////////////////////////

public class GameOver : MonoBehaviour
{
    public EventSystem eventSystem;

    /// <summary>
    /// Counted down by a fixed 1/60 per frame rather than by elapsed time, so the default 1.0 lasts
    /// 60 frames before the buttons appear.
    /// </summary>
    public float waitTime = 1.0f;

    // GameOver Screen //
    public TextMeshProUGUI gameOverText;
    /// <summary>
    /// Only elements 0 and 1 are revealed and acted on, so the array needs at least two entries;
    /// menuIndex indexes it and is kept within its bounds.
    /// </summary>
    public GameObject[] menuButtons;
    private int menuIndex;
    /// <summary>
    /// Blend factor shared by all flashing texts, kept between 0 and 1.
    /// </summary>
    private float flash;

    // Regular Game Over Display Elements //
    private int hiScore;
    public TextMeshProUGUI hiScoreText;
    public TextMeshProUGUI scoreText;
    /// <summary>
    /// True only when this run beat the stored high score strictly; it also decides whether either
    /// button saves the score.
    /// </summary>
    private bool newHiScore;
    public TextMeshProUGUI newHiScoreText;
    /// <summary>
    /// Stage, wave and boss come from Initialize and are read only when a score is submitted, so
    /// Initialize has to run before a button is pressed.
    /// </summary>
    private int stage;
    private int wave;
    private int boss;

    private bool brModeUnlocked;
    public TextMeshProUGUI brModeUnlockText;

    //-----------------------------------------
    // Cursor stuff, in case the Ouya Controls don't work:
    //-----------------------------------------
    private GameObject currentSelectedObject;
    /// <summary>
    /// Raised when the buttons first appear, so that ButtonSelect swallows the sound of that
    /// automatic selection.
    /// </summary>
    private bool firstSelected = false;

    /// <summary>
    /// Last frame's vertical input, kept so that one push of the stick moves the selection once
    /// instead of every frame.
    /// </summary>
    private float prevYValue = 0f;
    private float prevXValue = 0f;

    private void Start()
    {
        // Get the Current HiScore //
        hiScore = Game.GetHiScore();
        // "#,###,000" pads to at least three digits and groups thousands, so 5 shows as 005 and
        // 12345 as 12,345.
        hiScoreText.text = "HiScore: " + hiScore.ToString("#,###,000");

        // Display the Actual Score //
        scoreText.text = "Score: " + Game.score.ToString("#,###,000");

        // Check the Current Game's Score for a New High Score //
        newHiScore = (Game.score > hiScore) ? true : false;

        if (newHiScore)
        {
            newHiScoreText.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Stores the run's progress for the score submission; none of these values is displayed here.
    /// </summary>
    public void Initialize(int s, int w, int b, bool unlock)
    {
        stage = s;
        wave = w;
        boss = b;
        brModeUnlocked = unlock;
    }

    private void Update()
    {
        //-------------------------------------
        // Game Over Menu Nav
        //-------------------------------------
        if (waitTime > 0f)
        {
            waitTime -= 1f / 60f;
        }
        else
        {
            // Button 0's active state doubles as the "menu revealed" flag, so this branch runs
            // only on the first frame after the delay.
            if (!menuButtons[0].activeSelf)
            {
                menuButtons[0].SetActive(true);
                menuButtons[1].SetActive(true);

                firstSelected = true;
                StartCoroutine(SetSelectedButton(menuButtons[menuIndex]));
            }
            else
            {
                // The stick axis is negated so that up is positive, matching the D-pad overrides
                // below; a held D-pad direction replaces the stick reading.
                float YValue = -OuyaSDK.OuyaInput.GetAxisRaw(0, OuyaSDK.OuyaController.AXIS_LS_Y);
                if (OuyaSDK.OuyaInput.GetButton(0, OuyaSDK.OuyaController.BUTTON_DPAD_UP))
                {
                    YValue = 1f;
                }
                else if (OuyaSDK.OuyaInput.GetButton(0, OuyaSDK.OuyaController.BUTTON_DPAD_DOWN))
                {
                    YValue = -1f;
                }

                // Edge trigger: the selection moves only on the frame the value crosses 0.5. With
                // the stick held at -1 the previous value is already -1, so nothing repeats.
                // Downward input moves to the next button.
                if (YValue < -0.5f && prevYValue > -0.5f)
                {
                    menuIndex++;
                    // At the last button the index is pulled back and nothing is reselected, so
                    // pushing further down does nothing.
                    if (menuIndex >= menuButtons.Length)
                    {
                        menuIndex = menuButtons.Length - 1;
                    }
                    else
                    {
                        StartCoroutine(SetSelectedButton(menuButtons[menuIndex]));
                    }
                }
                else if (YValue > 0.5f && prevYValue < 0.5f)
                {
                    menuIndex--;
                    if (menuIndex < 0)
                    {
                        menuIndex = 0;
                    }
                    else
                    {
                        StartCoroutine(SetSelectedButton(menuButtons[menuIndex]));
                    }
                }

                prevYValue = YValue;

                // GetButtonDown fires once per press; index 0 replays the current scene and index
                // 1 returns to the title.
                bool submit = OuyaSDK.OuyaInput.GetButtonDown(0, OuyaSDK.OuyaController.BUTTON_O);
                if (submit)
                {
                    switch (menuIndex)
                    {
                        case 0:
                            PlayAgainPressed();
                            break;
                        case 1:
                            DonePressed();
                            break;
                        default:
                            break;
                    }
                }
            }
        }
        //-------------------------------------

        // if BR Mode unlocked, display text and save unlock to prefs
        if (brModeUnlocked && PlayerPrefs.GetInt("bossrush mode", 0) == 0)
        {
            PlayerPrefs.SetInt("bossrush mode", 1);
            brModeUnlockText.gameObject.SetActive(true);
        }

        // Advances 0.1 per frame and wraps after passing 1, so each text sweeps red to yellow (or
        // blue to white) in roughly ten frames and then snaps back.
        flash += 0.1f;
        if (flash > 1.0f) { flash -= 1.0f; }
        gameOverText.color = Color.Lerp(Color.red, Color.yellow, flash);
        if (newHiScore)
        {
            newHiScoreText.color = Color.Lerp(Color.blue, Color.white, flash);
        }
        if (brModeUnlocked)
        {
            brModeUnlockText.color = Color.Lerp(Color.blue, Color.white, flash);
        }
    }

    //-------------------------------------
    // BUTTON FUNCTIONS                   |
    //-------------------------------------
    public void ButtonEnter(GameObject obj)
    {
        // Hovering with the pointer plays the sound here, which is why ButtonSelect stays quiet in
        // cursor mode.
        AudioManager.instance.PlaySound2D("select");
        StartCoroutine(SetSelectedButton(obj));
    }

    public void ButtonExit(GameObject obj)
    {
        // Clears the selection only if the exited button still holds it, so leaving a button that
        // has already lost selection doesn't deselect another.
        if (obj == eventSystem.currentSelectedGameObject)
        {
            eventSystem.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// This function exists only because there must be a boolean first before it goofs up the sound
    /// </summary>
    public void ButtonSelect()
    {
        // The first call after the buttons appear consumes firstSelected without a sound. Later
        // calls play the sound only when the cursor is off, since ButtonEnter covers the cursor
        // case.
        if (!firstSelected)
        {
            if (!Game.CursorEnabled)
            {
                AudioManager.instance.PlaySound2D("select");
            }
        }
        else
        {
            firstSelected = false;
        }
    }

    public void PlayAgainPressed()
    {
        // The record is saved before the scene load so that it survives; a tie with the old record
        // is not saved.
        if (newHiScore)
        {
            Game.SetHiScore();
        }

        // This is the default username that GamerInfoObject keeps when the OUYA request fails or
        // is cancelled, so such players never post scores.
        if (PlayerPrefs.GetString("username") != "devtester")
        {
            // StartCoroutine runs SubmitScore up to its first yield right away, so the request is
            // built and created before LoadScene below.
            StartCoroutine(SubmitScore());
        }

        AudioManager.instance.PlaySound2D("select");
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        // timeScale is global and outlives the scene change, so it is set back to normal speed
        // here.
        Time.timeScale = 1;
    }

    public void DonePressed()
    {
        if (newHiScore)
        {
            Game.SetHiScore();
        }

        if (PlayerPrefs.GetString("username") != "devtester")
        {
            StartCoroutine(SubmitScore());
        }

        AudioManager.instance.PlaySound2D("back");
        SceneManager.LoadScene("Title");

        Time.timeScale = 1;
    }

//-----------------------------------------------
// Run Submit Score Coroutine (PHP)            |
//-----------------------------------------------
    private IEnumerator SubmitScore()
    {
        // Assigned field by field without new, which C# allows only for a struct whose fields are
        // all set before use.
        LeaderboardEntry postData;
        postData.type = (int)Game.s_Mode;
        postData.username = PlayerPrefs.GetString("username");
        postData.score = Game.score;
        postData.stage = stage;
        postData.wave = wave;
        postData.boss = boss;

        // JsonUtility turns the public fields into JSON, which is sent as the UTF-8 body of a
        // POST.
        byte[] postBytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(postData).ToCharArray());
        WWW lbData = new WWW("http://scores.example/bia_submitscore.php", postBytes);

        // The coroutine only waits for the request; the response is never read.
        yield return lbData;
    }

    // Cursor stuff, in case the Ouya Controls don't work:
    //-----------------------------------------------
    // Set Selected Button (Enumerator, Cursor)     |
    //-----------------------------------------------
    private IEnumerator SetSelectedButton(GameObject obj)
    {
        if (Game.CursorEnabled)
        {
            currentSelectedObject = obj;
        }
        else
        {
            // Clearing first matters because the EventSystem ignores a request to select the
            // object that is already selected, so this makes the select event fire again. The loop
            // waits out any selection still in progress, since SetSelectedGameObject refuses new
            // ones during it.
            eventSystem.SetSelectedGameObject(null);

            while (eventSystem.alreadySelecting)
            {
                yield return null;
            }

            eventSystem.SetSelectedGameObject(obj);
        }
    }
}
