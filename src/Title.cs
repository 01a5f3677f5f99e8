/*
 * Drives the title scene's menus: a main menu, a mode picker with leaderboards, an options screen
 * with volume sliders plus control and credits pages, a purchase request and a quit prompt.
 * activeScreen is the shared state. Update passes each frame to one per-screen handler that reads
 * controller 0 through OuyaInput. Coroutines set activeScreen to TRANSITION or PURCHASE while they
 * animate or wait, so no handler runs and input is ignored until they set the next screen. Each
 * screen entry sets menuIndex and firstSelected and starts SetSelectedObject, so the event
 * system's highlight matches menuIndex.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using static OuyaSDK;

public class Title : MonoBehaviour {

    /// <summary>
    /// Screen states stored in activeScreen. Update has a handler for MAIN_MENU through LEADERBOARD
    /// and for QUIT. TRANSITION and PURCHASE have none, so while a coroutine holds either value all
    /// menu input is ignored.
    /// </summary>
    private const int TRANSITION = 0;
    private const int MAIN_MENU = 1;
    private const int MODE_SELECT = 2;
    private const int OPTION_INFO = 3;
    private const int CONTROL_LAYOUT = 4;
    private const int CREDITS = 5;
    private const int LEADERBOARD = 6;
    private const int PURCHASE = 7;
    private const int QUIT = 8;
    /// <summary>
    /// Starts at TRANSITION, the default int 0, until TransitionTitle finishes its grow animation.
    /// </summary>
    private int activeScreen;
    public EventSystem eventSystem;
    public Image titleImg;
    public GameObject menuPanel;
    /// <summary>
    /// Order matters: UpdateMainMenu maps index 0 to StartModeSelect, 1 to StartOptionInfo and 2 to
    /// BuyQuitPressed. The label of index 2 is rewritten between BUY! and QUIT.
    /// </summary>
    public GameObject[] mainMenuButtons;
    public GameObject modePanel;
    /// <summary>
    /// Indexed by modeIndex: 0 loads the Easy scene, 1 Normal and 2 BossRush. Each button needs an
    /// Image on itself, at least one Image below it and a TextMeshProUGUI in its children, because
    /// the selection code styles all three.
    /// </summary>
    public GameObject[] modeButtons;
    /// <summary>
    /// Entry 0 starts the game, 1 opens the leaderboard and 2 returns to the title. Index 2 is also
    /// where the cursor is forced when the locked boss rush mode is picked.
    /// </summary>
    public GameObject[] modeMenuButtons;
    public TextMeshProUGUI modeInfoText;
    public Sprite selectedSprite;
    public Sprite unselectedSprite;
    public Transform buttonHighlight;
    public Sprite lockModeSprite;
    public GameObject optionPanel;
    /// <summary>
    /// Indices 0 to 2 are the master, music and effects rows, adjusted with left and right. Index 3
    /// opens the control layout, 4 the credits and 5 returns to the title.
    /// </summary>
    public GameObject[] optionMenuButtons;
    public TextMeshProUGUI masterText;
    public Slider masterSlider;
    public TextMeshProUGUI musicText;
    public Slider musicSlider;
    public TextMeshProUGUI effectsText;
    public Slider effectsSlider;
    /// <summary>
    /// False while TransitionOptionInfo writes the slider values, so the volume handlers play no
    /// select sound for calls made during that setup.
    /// </summary>
    private bool volumeCheck;
    public GameObject controlLayoutPanel;
    public GameObject controlLayoutBackButton;
    public GameObject creditsPanel;
    public GameObject creditsBackButton;
    public GameObject leaderboardPanel;
    public TextMeshProUGUI headerText;
    public TextMeshProUGUI leaderboardInfoText;
    /// <summary>
    /// Entry 0 returns to mode select; entry 1 toggles the score filter.
    /// </summary>
    public GameObject[] leaderboardButtons;
    public GameObject quitScreen;
    public GameObject quitPanel;
    /// <summary>
    /// Entry 0 confirms and quits; entry 1 cancels back to the main menu.
    /// </summary>
    public GameObject[] quitButtons;
    public TextMeshProUGUI trialGame;
    public GameObject demoGameLabel;
    public TextMeshProUGUI versionNumber;
    public GameObject transitionImage;
    public PurchaseObject purchaseOdject;
    public Text joystickText;
    public Text fpsText;
    /// <summary>
    /// fpsTimer and frameCount accumulate between FPS readouts in debug builds.
    /// </summary>
    private float fpsTimer;
    private int frameCount;
    public float scaleDuration = 0.5f;
    /// <summary>
    /// True shows the top 15 list and false shows the player's own score. It is reset to true on
    /// every leaderboard entry.
    /// </summary>
    private bool top15Filter = true;
    /// <summary>
    /// Readouts per second: 4 means the FPS text refreshes about every 0.25 s.
    /// </summary>
    private float fpsUpdateRate = 4.0f;
    /// <summary>
    /// Cursor position within whichever button array the active screen uses. Each screen entry sets
    /// it to that screen's starting entry.
    /// </summary>
    private int menuIndex;
    /// <summary>
    /// Selected difficulty, starting at 1. SelectMode keeps it within the bounds of modeButtons.
    /// </summary>
    private int modeIndex = 1;
    /// <summary>
    /// Drives the pulse of buttonHighlight on the mode screen; it runs from 0 to 1 and then wraps.
    /// </summary>
    private float m_Timer;
    /// <summary>
    /// Stick and d-pad values from the previous frame, shared by all handlers. A move fires only on
    /// the frame the value crosses 0.5 in magnitude, so holding a direction moves one step rather
    /// than one step per frame.
    /// </summary>
    private float prevYValue;
    private float prevXValue;
    private bool androidTV;
    /// <summary>
    /// When false, boss rush (modeIndex 2) is locked: it can be highlighted but cannot be started
    /// or shown on the leaderboard.
    /// </summary>
    private bool bossrushMode;
    private bool demoMode = true;
    
    private bool cursorActive;
    private Vector3 currentMousePosition;
    /// <summary>
    /// Set before each programmatic selection so that ButtonSelect skips its sound once. The next
    /// ButtonSelect call clears it.
    /// </summary>
    private bool firstSelected;
    /// <summary>
    /// Selection held aside while cursorActive is true. SetSelectedObject records into it instead
    /// of selecting.
    /// </summary>
    private GameObject currentSelectedObject;
    public Texture2D cursorTexture;
    private CursorMode cursorMode = CursorMode.ForceSoftware;
    private Vector2 hotSpot = Vector2.zero;

    public GraphicRaycaster canvasRaycaster;

    // Use this for initialization
    void Start () {
        versionNumber.text = "v" + Application.version;
        joystickText.text = "Purchased: " + (PlayerPrefs.GetInt("purchased") == 1);

        // Release builds hide the debug readouts. Update writes to them only when
        // Debug.isDebugBuild is true.
        if (!Debug.isDebugBuild) {
            fpsText.gameObject.SetActive(false);
            joystickText.gameObject.SetActive(false);
        }

        // The title animations advance by Time.deltaTime, which scales with timeScale, so
        // timeScale must be non-zero before TransitionTitle starts.
        Time.timeScale = 1.0f;
        // The logo starts at zero scale and the menu is hidden so TransitionTitle can grow the
        // logo from nothing before showing the menu.
        titleImg.transform.localScale = Vector3.zero;
        menuPanel.SetActive(false);

        // Asks Android's UiModeManager for the current mode type through JNI and compares it with
        // Configuration.UI_MODE_TYPE_TELEVISION to set androidTV.
        AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass contextClass = new AndroidJavaClass("android.content.Context");
        AndroidJavaObject uiModeService = contextClass.GetStatic<AndroidJavaObject>("UI_MODE_SERVICE");
        AndroidJavaObject uiModeManager = activityObject.Call<AndroidJavaObject>("getSystemService", uiModeService);

        int uiModeType = uiModeManager.Call<int>("getCurrentModeType");

        AndroidJavaClass configurationClass = new AndroidJavaClass("android.content.res.Configuration");
        int tvMode = configurationClass.GetStatic<int>("UI_MODE_TYPE_TELEVISION");
        if( tvMode == uiModeType) {
            androidTV = true;
        }

        AudioManager.instance.SetMusicTrack(0);
        AudioManager.instance.PlayMusic();

        // Release builds read the boss rush unlock from PlayerPrefs, defaulting to 0 (locked).
        // Debug builds always unlock it.
        if (!Debug.isDebugBuild) {
            bossrushMode = (PlayerPrefs.GetInt("bossrush mode", 0) == 1);
        }
        else {
            //set to true when debugging
            bossrushMode = true;
        }

        // The coroutine sets MAIN_MENU only after the logo animation, so input is ignored until
        // then.
        StartCoroutine(TransitionTitle());
    }
	
	// Update is called once per frame
	void Update () {

        // Exactly one handler runs per frame, chosen by activeScreen.
        if( activeScreen == MAIN_MENU) {
            UpdateMainMenu();
        }
        else if(activeScreen == MODE_SELECT) {
            UpdateModeSelect();
        }
        else if(activeScreen == OPTION_INFO) {
            UpdateOptionInfo();
        }
        else if (activeScreen == CONTROL_LAYOUT) {
            UpdateControlLayout();
        }
        else if (activeScreen == CREDITS) {
            UpdateCredits();
        }
        else if( activeScreen == LEADERBOARD) {
            UpdateLeaderboard();
        }
        else if( activeScreen == QUIT) {
            UpdateQuit();
        }
   


        // Example: at 60 fps m_Timer rises about 0.033 per frame and wraps after 1.0. The
        // highlight therefore grows from scale 1 to 1.1 while fading to transparent, twice a
        // second.
        if( activeScreen == MODE_SELECT) {
            m_Timer = m_Timer + Time.deltaTime * 2.0f;
            if( m_Timer > 1.0f) {
                m_Timer = 0.0f;
            }

            buttonHighlight.localScale = Vector3.Lerp(Vector3.one, new Vector3(1.1f, 1.1f, 1.0f), m_Timer);
            buttonHighlight.GetComponent<Image>().color = Color.Lerp(Color.white, new Color(1.0f, 1.0f, 1.0f, 0.0f), m_Timer);
        }
        else if ( activeScreen == OPTION_INFO) {
            // Refreshed every frame so slider changes show at once. Volumes are scaled by ten,
            // rounded and zero-padded, so a volume of 0.7 reads 07.
            masterText.text = "Master Volume: " + Mathf.RoundToInt(AudioManager.instance.masterVolume * 10.0f).ToString("00");
            musicText.text = "Music Volume: " + Mathf.RoundToInt(AudioManager.instance.musicVolume * 10.0f).ToString("00");
            effectsText.text = "Effects Volume: " + Mathf.RoundToInt(AudioManager.instance.effectsVolume * 10.0f).ToString("00");
        }

        if (Debug.isDebugBuild) {
            frameCount += 1;
            fpsTimer += Time.deltaTime;
            // The interval is subtracted rather than reset, so leftover time carries over.
            // Example: 16 frames over 0.26 s shows 61.5, and fpsTimer keeps 0.01 s.
            if (fpsTimer > (1.0f / fpsUpdateRate)) {
                fpsText.text = "FPS: " + (frameCount / fpsTimer).ToString("0.0");
                frameCount = 0;
                fpsTimer -= (1.0f / fpsUpdateRate);
            }
        }

        if (Debug.isDebugBuild) {
            // Reports the highest-numbered axis from 1 to 10 that is deflected at least halfway
            // this frame, because later matches overwrite earlier ones. The text keeps its last
            // value when no axis qualifies.
            for (int axis = 1; axis <= 10; axis++) {
                if (Mathf.Abs(Input.GetAxisRaw("joystick axis " + axis)) >= 0.5f) {
                    joystickText.text = "joystick axis " + axis;
                }
            }
        }
    }

    /// <summary>
    /// Grows the logo from zero to full size over scaleDuration seconds, then shows the main menu.
    /// Example: a scaleDuration of 0.5 gives a speed of 2 per second; at 60 fps percent rises about
    /// 0.033 per frame and the loop ends after about 31 frames.
    /// </summary>
    IEnumerator TransitionTitle() {

        activeScreen = TRANSITION;
        float scaleSpeed = 1.0f / scaleDuration;
        float percent = 0.0f;
        // Hides the mode and option panels, because StartTitle comes here from both screens.
        modePanel.SetActive(false);
        optionPanel.SetActive(false);

        // The loop exits once percent passes 1, and the last step can overshoot. Vector3.Lerp
        // clamps t to 0–1, so the scale never exceeds one, and the line after the loop sets it
        // exactly.
        while (percent <= 1.0f) {
            percent += Time.deltaTime * scaleSpeed;
            Vector3 newScale = Vector3.Lerp(Vector3.zero, Vector3.one, percent);
            titleImg.transform.localScale = newScale;
            yield return null;
        }

        titleImg.transform.localScale = Vector3.one;
        // When the game is not purchased, the third main-menu button is relabelled BUY! and the
        // trial label is shown. When it is purchased, the labels are left as they are.
        if (PlayerPrefs.GetInt("purchased", 0) == 0) {
            mainMenuButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = "BUY!";
            trialGame.gameObject.SetActive(true);
        }

        // Input resumes only now. menuIndex was chosen by the caller: 0 at start, and 0 or 1 from
        // StartTitle.
        activeScreen = MAIN_MENU;
        menuPanel.SetActive(true);

        firstSelected = true;
        StartCoroutine(SetSelectedObject(mainMenuButtons[menuIndex]));
    }

    void UpdateMainMenu() {

        // The Y axis is negated so that up is positive, matching the d-pad overrides below.
        float yValue = -OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_Y);
        // The d-pad overrides the stick, so either device drives the same edge logic.
        if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_UP)) {
            yValue = 1.0f;
        }
        else if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_DOWN)) {
            yValue = -1.0f;
        }
        // Edge trigger example: with prevYValue 0 and yValue -0.8 the cursor moves down once. On
        // the next frame both values are -0.8, so nothing happens until the stick returns past
        // -0.5. At the last button the index is clamped back with no sound and no reselection.
        if (yValue < -0.5f && prevYValue > -0.5f) {
            menuIndex += 1;
            if( menuIndex >= mainMenuButtons.Length) {
                menuIndex = mainMenuButtons.Length - 1;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(mainMenuButtons[menuIndex]);
            }
        }
        else if (yValue > 0.5f && prevYValue < 0.5f) {
            menuIndex -= 1;
            if( menuIndex < 0) {
                menuIndex = 0;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(mainMenuButtons[menuIndex]);
            }
        }
        prevYValue = yValue;

        // O confirms the entry under menuIndex; indices beyond 2 do nothing.
        bool submit = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_O);
        if (submit) {
            switch(menuIndex) {
                case 0:
                    StartModeSelect();
                    break;
                case 1:
                    StartOptionInfo();
                    break;
                case 2:
                    BuyQuitPressed();
                    break;
                default:
                    //nothing
                    break;
            }
        }
    }

    /// <summary>
    /// The same button buys or quits depending on the purchased flag in PlayerPrefs, which defaults
    /// to 0 (not purchased).
    /// </summary>
    public void BuyQuitPressed() {
        if (PlayerPrefs.GetInt("purchased", 0) == 0) {
            StartCoroutine(StartPurchase());
        }
        else {
            StartQuit();
        }
    }

    public void StartModeSelect() {

        AudioManager.instance.PlaySound2D("pick");

        // If boss rush is the remembered mode and is still locked, the cursor starts on the back
        // entry, because start and leaderboard are refused for that mode.
        if( modeIndex == 2 && !bossrushMode) {
            menuIndex = 2;
        }
        else {
            menuIndex = 0;
        }
        StartCoroutine(TransitionModeSelect());
    }

    /// <summary>
    /// Shrinks the logo away, then shows the mode panel and restyles the remembered mode's button
    /// as selected.
    /// </summary>
    IEnumerator TransitionModeSelect() {

        activeScreen = TRANSITION;
        float scaleSpeed = 1.0f / scaleDuration;
        float percent = 0.0f;

        while (percent <= 1.0f) {
            percent += Time.deltaTime * scaleSpeed;
            Vector3 newScale = Vector3.Lerp(Vector3.one, Vector3.zero, percent);
            titleImg.transform.localScale = newScale;
            yield return null;
        }

        menuPanel.SetActive(false);
        titleImg.transform.localScale = Vector3.zero;
        
        activeScreen = MODE_SELECT;
        modePanel.SetActive(true);
        // GetComponentsInChildren includes the button's own Image at index 0, so [1] is the first
        // Image below it.
        modeButtons[modeIndex].GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
        modeButtons[modeIndex].GetComponent<Image>().sprite = selectedSprite;
        modeButtons[modeIndex].GetComponentsInChildren<Image>()[1].color = Color.white;

        // While bossrushMode is false, the lock sprite is swapped onto boss rush's child image
        // each time this screen opens.
        if (!bossrushMode) {
            modeButtons[2].GetComponentsInChildren<Image>()[1].sprite = lockModeSprite;
        }

        // Fills the info text from the high-score entry in PlayerPrefs for the current modeIndex.
        SetModeInfo();

        firstSelected = true;
        StartCoroutine(SetSelectedObject(modeMenuButtons[menuIndex]));
    }

    public void StartOptionInfo() {

        AudioManager.instance.PlaySound2D("pick");

        menuIndex = 0;
        StartCoroutine(TransitionOptionInfo());
    }

    /// <summary>
    /// Shrinks the logo, then shows the options panel with its sliders loaded from AudioManager.
    /// </summary>
    IEnumerator TransitionOptionInfo() {

        activeScreen = TRANSITION;
        float scaleSpeed = 1.0f / scaleDuration;
        float percent = 0.0f;

        while (percent <= 1.0f) {
            percent += Time.deltaTime * scaleSpeed;
            Vector3 newScale = Vector3.Lerp(Vector3.one, Vector3.zero, percent);
            titleImg.transform.localScale = newScale;
            yield return null;
        }

        menuPanel.SetActive(false);
        titleImg.transform.localScale = Vector3.zero;

        activeScreen = OPTION_INFO;
        optionPanel.SetActive(true);
        // The sliders are written while volumeCheck is false. Sliders hold tenths of the stored
        // volume, so 0.64 rounds to 6.
        volumeCheck = false;
        masterText.text = "Master Volume: " + Mathf.RoundToInt(AudioManager.instance.masterVolume * 10.0f).ToString("00");
        masterSlider.value = Mathf.RoundToInt(AudioManager.instance.masterVolume * 10.0f);
        musicText.text = "Music Volume: " + Mathf.RoundToInt(AudioManager.instance.musicVolume * 10.0f).ToString("00");
        musicSlider.value = Mathf.RoundToInt(AudioManager.instance.musicVolume * 10.0f);
        effectsText.text = "Effects Volume: " + Mathf.RoundToInt(AudioManager.instance.effectsVolume * 10.0f).ToString("00");
        effectsSlider.value = Mathf.RoundToInt(AudioManager.instance.effectsVolume * 10.0f);
        // Re-enabled only after all three sliders are set, so later changes play the select sound.
        volumeCheck = true;

        firstSelected = true;
        StartCoroutine(SetSelectedObject(optionMenuButtons[menuIndex]));
    }

    /// <summary>
    /// Swaps panels instantly. The brief TRANSITION value is overwritten within the same call, so
    /// no frame sees it.
    /// </summary>
    public void TransitionToControlLayout() {

        AudioManager.instance.PlaySound2D("pick");

        activeScreen = TRANSITION;
        optionPanel.SetActive(false);

        menuIndex = 0;
        controlLayoutPanel.SetActive(true);
        activeScreen = CONTROL_LAYOUT;

        firstSelected = true;
        StartCoroutine(SetSelectedObject(controlLayoutBackButton));

    }

    public void TransitionFromControlLayout() {

        AudioManager.instance.PlaySound2D("back");

        activeScreen = TRANSITION;
        controlLayoutPanel.SetActive(false);
        
        // Index 3 is the control layout entry in optionMenuButtons, so the cursor returns to the
        // button that opened this page.
        menuIndex = 3;
        optionPanel.SetActive(true);
        activeScreen = OPTION_INFO;

        firstSelected = true;
        StartCoroutine(SetSelectedObject(optionMenuButtons[menuIndex]));
    }

    public void TransitionToCredits() {

        AudioManager.instance.PlaySound2D("pick");

        activeScreen = TRANSITION;
        optionPanel.SetActive(false);

        menuIndex = 0;
        creditsPanel.SetActive(true);
        activeScreen = CREDITS;

        firstSelected = true;
        StartCoroutine(SetSelectedObject(creditsBackButton));
    }

    public void TransitionFromCredits() {

        AudioManager.instance.PlaySound2D("back");

        activeScreen = TRANSITION;
        creditsPanel.SetActive(false);

        // Index 4 is the credits entry, which puts the cursor back where it was.
        menuIndex = 4;
        optionPanel.SetActive(true);
        activeScreen = OPTION_INFO;

        firstSelected = true;
        StartCoroutine(SetSelectedObject(optionMenuButtons[menuIndex]));
    }

    /// <summary>
    /// Reached only through LeaderboardPressed, which refuses locked boss rush.
    /// </summary>
    void TransitionToLeaderBoard() {

        activeScreen = TRANSITION;
        modePanel.SetActive(false);

        menuIndex = 0;
        // Each visit starts on the top 15 view. SetLeaderboardInfo must run after this reset so
        // its label matches.
        top15Filter = true;
        SetLeaderboardInfo();
        leaderboardPanel.SetActive(true);
        // Modes 0 and 1 share the Stage header; boss rush is labelled Boss.
        if (modeIndex <= 1) {
            headerText.text = "Stage";
        }
        else {
            headerText.text = "Boss";
        }
        // Runs after the panel is activated, because GetComponentInChildren skips inactive objects
        // by default.
        leaderboardPanel.GetComponentInChildren<Leaderboard>().Initialize(modeIndex);

        activeScreen = LEADERBOARD;

        firstSelected = true;
        StartCoroutine(SetSelectedObject(leaderboardButtons[menuIndex]));
    }

    public void TransitionFromLeaderBoard() {

        AudioManager.instance.PlaySound2D("back");

        activeScreen = TRANSITION;
        leaderboardPanel.SetActive(false);
        

        // Index 1 is the leaderboard entry in modeMenuButtons.
        menuIndex = 1;
        modePanel.SetActive(true);
        activeScreen = MODE_SELECT;

        firstSelected = true;
        StartCoroutine(SetSelectedObject(modeMenuButtons[menuIndex]));
    }

    /// <summary>
    /// Polls purchaseOdject once per frame until it reports the request complete, saves the outcome
    /// under purchased, then relabels the third main-menu button and toggles the trial label.
    /// activeScreen stays PURCHASE while waiting. No Update branch handles PURCHASE, so menu input
    /// is ignored until the result arrives.
    /// </summary>
    IEnumerator StartPurchase() {

        activeScreen = PURCHASE;
        purchaseOdject.RequestPurchase();
        while (!purchaseOdject.isRequestComplete()) {
            yield return null; 
        }
        // The result is written and then read back, so the label matches what is stored.
        PlayerPrefs.SetInt("purchased", purchaseOdject.isPurchased() ? 1 : 0);
        if( PlayerPrefs.GetInt("purchased") == 1) {
            mainMenuButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = "QUIT";
            trialGame.gameObject.SetActive(false);
        }
        else {
            mainMenuButtons[2].GetComponentInChildren<TextMeshProUGUI>().text = "BUY!";
            trialGame.gameObject.SetActive(true);
        }
        activeScreen = MAIN_MENU;
    }


    public void StartQuit() {

        AudioManager.instance.PlaySound2D("pick");
        StartCoroutine(TransitionToQuit(0.5f));
    }

    /// <summary>
    /// The parameter shadows the scaleDuration field; StartQuit passes 0.5, a speed of 2 per
    /// second. The selection is queued before the panel grows. activeScreen stays TRANSITION until
    /// the panel reaches full size, so the cursor is already on confirm but input waits.
    /// </summary>
    IEnumerator TransitionToQuit(float scaleDuration) {


        activeScreen = TRANSITION;

        float scaleSpeed = 1.0f / scaleDuration;
        float percent = 0.0f;

        quitScreen.SetActive(true);
        
        menuIndex = 0;
        firstSelected = true;
        StartCoroutine(SetSelectedObject(quitButtons[menuIndex]));

        while (percent <= 1.0f) {
            percent += Time.deltaTime * scaleSpeed;
            Vector3 newScale = Vector3.Lerp(Vector3.zero, Vector3.one, percent);
            quitPanel.transform.localScale = newScale;
            yield return null;
        }

        quitPanel.transform.localScale = Vector3.one;
        activeScreen = QUIT;
    }

    /// <summary>
    /// Returns instantly to the main menu with the cursor on entry 2, the buy/quit button that
    /// opened the prompt. It plays no sound itself; callers do.
    /// </summary>
    void TransitionFromQuit() {
        activeScreen = TRANSITION;
        quitScreen.SetActive(false);
        
        menuIndex = 2;
        firstSelected = true;
        StartCoroutine(SetSelectedObject(mainMenuButtons[menuIndex]));

        activeScreen = MAIN_MENU;
    }

    /// <summary>
    /// Over duration seconds this shrinks the logo, fades in a black overlay and turns the music
    /// down from 1 toward 0, then calls Application.Quit. Example: a duration of 1 at 60 fps takes
    /// roughly 60 frames.
    /// </summary>
    IEnumerator QuitGame(float duration) {

        activeScreen = TRANSITION;

        float fadeSpeed = 1.0f / duration;
        float percent = 0.0f;

        // The cursor is hidden for the fade. The overlay is made clear before it is enabled so it
        // does not flash.
        Cursor.visible = false;
        Image tImage = transitionImage.GetComponent<Image>();
        tImage.color = Color.clear;
        transitionImage.SetActive(true);

        while (percent <= 1.0f) {
            percent += Time.deltaTime * fadeSpeed;

            Vector3 newScale = Vector3.Lerp(Vector3.one, Vector3.zero, percent);
            titleImg.transform.localScale = newScale;
            tImage.color = Color.Lerp(Color.clear, Color.black, percent);

            AudioManager.instance.FadeMusic(1.0f - percent);
            
            yield return null;
        }

        Application.Quit();
    }

    /// <summary>
    /// Vertical input moves through modeMenuButtons and horizontal input changes the mode through
    /// SelectMode. O activates the entry under the cursor and A goes back to the title.
    /// </summary>
    void UpdateModeSelect() {

        float yValue = -OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_Y);
        if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_UP)) {
            yValue = 1.0f;
        } 
        else if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_DOWN)) {
            yValue = -1.0f;
        }
        if (yValue < -0.5f && prevYValue > -0.5f) {
            menuIndex += 1;
            if (menuIndex >= modeMenuButtons.Length) {
                menuIndex = modeMenuButtons.Length - 1;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(modeMenuButtons[menuIndex]);
            }
        }
        else if (yValue > 0.5f && prevYValue < 0.5f) {
            // While locked boss rush is selected, upward moves are refused with a shieldhit sound,
            // which keeps the cursor on the back entry. Downward moves still clamp at index 2.
            if (!bossrushMode && modeIndex == 2) {
                AudioManager.instance.PlaySound2D("shieldhit");
            }
            else {
                menuIndex -= 1;
                if (menuIndex < 0) {
                    menuIndex = 0;
                }
                else {
                    AudioManager.instance.PlaySound2D("select");
                    eventSystem.SetSelectedGameObject(modeMenuButtons[menuIndex]);
                }
            }
        }
        prevYValue = yValue;
        float xValue = OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_X);
        if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_RIGHT)) {
            xValue = 1.0f;
        } 
        else if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_LEFT)) {
            xValue = -1.0f;
        }

        // Horizontal moves stop silently at either end, because SelectMode is called only for an
        // index inside modeButtons.
        if (xValue > 0.5f && prevXValue < 0.5f) {
            if(modeIndex + 1 < modeButtons.Length) {
                SelectMode(modeIndex + 1);
            }
        }
        else if (xValue < -0.5f && prevXValue > -0.5f) {
            if (modeIndex - 1 >= 0) {
                SelectMode(modeIndex - 1);
            }
        }
        prevXValue = xValue;

        bool submit = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_O);
        if (submit) {
            switch (menuIndex) {
                case 0:
                    StartGamePressed();
                    break;
                case 1:
                    LeaderboardPressed();
                    break;
                case 2:
                    StartTitle();
                    break;
                default:
                    break;
            }
        }

        // A acts as cancel whatever entry is under the cursor.
        bool cancel = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_A);
        if( cancel) {
            StartTitle();
        }
    }

    /// <summary>
    /// Vertical input picks a row, horizontal input steps the slider on rows 0 to 2, O opens pages
    /// on rows 3 to 5, and A returns to the title.
    /// </summary>
    void UpdateOptionInfo() {

        float yValue = -OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_Y);
        if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_UP)) {
            yValue = 1.0f;
        }
        else if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_DOWN)) {
            yValue = -1.0f;
        }
        if (yValue < -0.5f && prevYValue > -0.5f) {
            menuIndex += 1;
            if (menuIndex >= optionMenuButtons.Length) {
                menuIndex = optionMenuButtons.Length - 1;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(optionMenuButtons[menuIndex]);
            }
        }
        else if (yValue > 0.5f && prevYValue < 0.5f) {
            menuIndex -= 1;
            if (menuIndex < 0) {
                menuIndex = 0;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(optionMenuButtons[menuIndex]);
            }
        }
        prevYValue = yValue;

        float xValue = OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_X);
        if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_RIGHT)) {
            xValue = 1.0f;
        } 
        else if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_LEFT)) {
            xValue = -1.0f;
        }
        // Right and left step the slider under the cursor by one; entries 3 to 5 ignore horizontal
        // input. Each Slider clamps the value to its own range.
        if (xValue > 0.5f && prevXValue < 0.5f) {
            switch (menuIndex) {
                case 0:
                    masterSlider.value += 1.0f;
                    break;
                case 1:
                    musicSlider.value += 1.0f;
                    break;
                case 2:
                    effectsSlider.value += 1.0f;
                    break;
                default:
                    //nothing
                    break;
            }
        }
        else if (xValue < -0.5f && prevXValue > -0.5f) {
            switch (menuIndex) {
                case 0:
                    masterSlider.value -= 1.0f;
                    break;
                case 1:
                    musicSlider.value -= 1.0f;
                    break;
                case 2:
                    effectsSlider.value -= 1.0f;
                    break;
                default:
                    //nothing
                    break;
            }
        }
        prevXValue = xValue;

        // O on a slider row (0 to 2) does nothing.
        bool submit = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_O);
        if (submit) {
            switch( menuIndex) {
                case 3:
                    TransitionToControlLayout();
                    break;
                case 4:
                    TransitionToCredits();
                    break;
                case 5:
                    StartTitle();
                    break;
                default:
                    //nothing
                    break;
            }
        }

        bool cancel = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_A);
        if( cancel) {
            StartTitle();
        }
    }

    /// <summary>
    /// The page has only one button, so O and A both return to the options screen.
    /// </summary>
    void UpdateControlLayout() {

        bool submit = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_O);
        if (submit) {
            switch (menuIndex) {
                case 0:
                    TransitionFromControlLayout();
                    break;
                default:
                    //nothing
                    break;
            }
        }

        bool cancel = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_A);
        if (cancel) {
            TransitionFromControlLayout();
        }
    }

    /// <summary>
    /// As with the control layout, O on the single button and A both return to options.
    /// </summary>
    void UpdateCredits() {

        bool submit = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_O);
        if (submit) {
            switch (menuIndex) {
                case 0:
                    TransitionFromCredits();
                    break;
                default:
                    //nothing
                    break;
            }
        }

        bool cancel = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_A);
        if (cancel) {
            TransitionFromCredits();
        }
    }

    /// <summary>
    /// The two leaderboard buttons sit side by side, so horizontal input moves the cursor and
    /// vertical input is ignored.
    /// </summary>
    void UpdateLeaderboard() {

        float xValue = OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_X);
        if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_RIGHT)) {
            xValue = 1.0f;
        }
        else if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_LEFT)) {
            xValue = -1.0f;
        }
        if (xValue > 0.5f && prevXValue < 0.5f) {
            menuIndex += 1;
            if (menuIndex >= leaderboardButtons.Length) {
                menuIndex = leaderboardButtons.Length - 1;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(leaderboardButtons[menuIndex]);
            }
        }
        else if (xValue < -0.5f && prevXValue > -0.5f) {
            menuIndex -= 1;
            if (menuIndex < 0) {
                menuIndex = 0;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(leaderboardButtons[menuIndex]);
            }
        }
        prevXValue = xValue;

        bool submit = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_O);
        if (submit) {
            switch (menuIndex) {
                case 0:
                    TransitionFromLeaderBoard();
                    break;
                case 1:
                    FilterPressed();
                    break;
                default:
                    //nothing
                    break;
            }
        }

        bool cancel = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_A);
        if (cancel) {
            TransitionFromLeaderBoard();
        }
    }

    /// <summary>
    /// Horizontal input moves between confirm and cancel with the same edge logic. A plays the back
    /// sound here because TransitionFromQuit plays none.
    /// </summary>
    void UpdateQuit() {

        float xValue = OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_X);
        if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_RIGHT)) {
            xValue = 1.0f;
        }
        else if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_LEFT)) {
            xValue = -1.0f;
        }
        if (xValue > 0.5f && prevXValue < 0.5f) {
            menuIndex += 1;
            if (menuIndex >= quitButtons.Length) {
                menuIndex = quitButtons.Length - 1;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(quitButtons[menuIndex]);
            }
        }
        else if (xValue < -0.5f && prevXValue > -0.5f) {
            menuIndex -= 1;
            if (menuIndex < 0) {
                menuIndex = 0;
            }
            else {
                AudioManager.instance.PlaySound2D("select");
                eventSystem.SetSelectedGameObject(quitButtons[menuIndex]);
            }
        }
        prevXValue = xValue;

        bool submit = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_O);
        if( submit) {
            switch( menuIndex) {
                case 0:
                    ConfirmQuit();
                    break;
                case 1:
                    CancelQuit();
                    break;
                default:
                    //nothing
                    break;
            }
        }

        bool cancel = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_A);
        if( cancel) {
            AudioManager.instance.PlaySound2D("back");
            TransitionFromQuit();
        }
    }

    /// <summary>
    /// Dims the old mode's button to 25% alpha with the unselected sprite, clamps index into
    /// modeButtons, refreshes the info text and restyles the new button. Resetting m_Timer restarts
    /// the highlight pulse, and buttonHighlight jumps to the new button.
    /// </summary>
    public void SelectMode(int index) {
        AudioManager.instance.PlaySound2D("select");

        modeButtons[modeIndex].GetComponentInChildren<TextMeshProUGUI>().color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
        modeButtons[modeIndex].GetComponent<Image>().sprite = unselectedSprite;
        modeButtons[modeIndex].GetComponentsInChildren<Image>()[1].color = new Color(1.0f, 1.0f, 1.0f, 0.25f);
        modeIndex = Mathf.Clamp(index, 0, modeButtons.Length - 1);
        SetModeInfo();
        m_Timer = 0.0f;
        modeButtons[modeIndex].GetComponentInChildren<TextMeshProUGUI>().color = Color.white;
        modeButtons[modeIndex].GetComponent<Image>().sprite = selectedSprite;
        modeButtons[modeIndex].GetComponentsInChildren<Image>()[1].color = Color.white;
        buttonHighlight.position = modeButtons[modeIndex].transform.position;
        // With boss rush locked, choosing it forces the cursor onto the back entry and disables
        // start and leaderboard; choosing any other mode re-enables them. When boss rush is
        // unlocked, interactable is left untouched.
        if (!bossrushMode) {
            if(modeIndex == 2) {

                menuIndex = 2;
                firstSelected = true;
                StartCoroutine(SetSelectedObject(modeMenuButtons[menuIndex]));

                modeMenuButtons[0].GetComponent<Button>().interactable = false;
                modeMenuButtons[1].GetComponent<Button>().interactable = false;
            }
            else {
                modeMenuButtons[0].GetComponent<Button>().interactable = true;
                modeMenuButtons[1].GetComponent<Button>().interactable = true;
            }
        }
    }

    public void StartGamePressed() {

        
        // Locked boss rush only plays shieldhit. Otherwise the fade to the game starts, lasting
        // 0.5 s.
        if (modeIndex == 2 && !bossrushMode) {
            
            AudioManager.instance.PlaySound2D("shieldhit");
        }
        else {
            AudioManager.instance.PlaySound2D("pick");

            StartCoroutine(StartGameTransition(0.5f));
        }
    }

    public void LeaderboardPressed() {

        // Refuses locked boss rush in the same way as StartGamePressed.
        if (modeIndex == 2 && !bossrushMode) {

            AudioManager.instance.PlaySound2D("shieldhit");
        }
        else {
            AudioManager.instance.PlaySound2D("pick");

            TransitionToLeaderBoard();
        }
    }

    public void FilterPressed() {

        AudioManager.instance.PlaySound2D("pick");
        // Toggles before updating the label. The second argument to MyScoreFilter is true when the
        // player's own score view is now active.
        top15Filter = !top15Filter;
        SetLeaderboardInfo();
        leaderboardPanel.GetComponentInChildren<Leaderboard>().MyScoreFilter(modeIndex, !top15Filter);
    }

    /// <summary>
    /// Fades the overlay to black and the music out over duration seconds, then loads the scene for
    /// modeIndex: 0 Easy, 1 Normal, 2 BossRush. activeScreen stays TRANSITION, so no further input
    /// is taken before the scene changes.
    /// </summary>
    IEnumerator StartGameTransition(float duration = 0.0f) {

        activeScreen = TRANSITION;
        float fadeSpeed = 1.0f / duration;
        float percent = 0.0f;

        Image tImage = transitionImage.GetComponent<Image>();
        tImage.color = Color.clear;
        transitionImage.SetActive(true);

        while (percent <= 1.0f) {
            percent += Time.deltaTime * fadeSpeed;
            tImage.color = Color.Lerp(Color.clear, Color.black, percent);

            AudioManager.instance.FadeMusic(1.0f - percent);

            yield return null;
        }

        if (modeIndex == 0) {
            // easy
            SceneManager.LoadScene("Easy");
        }
        else if (modeIndex == 1) {
            // normal
            SceneManager.LoadScene("Normal");
        }
        else if (modeIndex == 2) {
            // boss rush
            SceneManager.LoadScene("BossRush");
        }
    }

    public void StartTitle() {

        AudioManager.instance.PlaySound2D("back");

        // activeScreen is read before TransitionTitle overwrites it with TRANSITION. Leaving
        // options therefore lands on the Options entry (1), and leaving mode select lands on entry
        // 0.
        if( activeScreen == OPTION_INFO) {
            menuIndex = 1;
        }
        else {
            menuIndex = 0;
        }
        StartCoroutine(TransitionTitle());
    }

    void SetModeInfo() {

        // The #,###,000 format pads to three digits and groups thousands: 0 shows 000, 42 shows
        // 042 and 12345 shows 12,345. Scores absent from PlayerPrefs read as 0.
        switch(modeIndex) {
            case 0:
                //easy
                modeInfoText.text = "Easy Mode\nHiScore: " + PlayerPrefs.GetInt("easy hiscore").ToString("#,###,000");
                break;
            case 1:
                //normal
                modeInfoText.text = "Normal Mode\nHiScore: " + PlayerPrefs.GetInt("normal hiscore").ToString("#,###,000");
                break;
            case 2:
                //bossrush
                if (bossrushMode) {
                    modeInfoText.text = "BossRush Mode\nHiScore: " + PlayerPrefs.GetInt("bossrush hiscore").ToString("#,###,000");
                }
                else {
                    modeInfoText.text = "BossRush Mode\nLocked";
                }
                break;
            default:
                //nothing
                break;
        }
    }

    void SetLeaderboardInfo() {
        // The second line is Top 15, or My Score followed by the stored username. A modeIndex
        // outside 0 to 2 leaves the text unchanged.
        switch (modeIndex) {
            case 0:
                //easy
                leaderboardInfoText.text = "Easy Mode\n" + (top15Filter ? "Top 15" : "My Score: " + PlayerPrefs.GetString("username") );
                break;
            case 1:
                //normal
                leaderboardInfoText.text = "Normal Mode\n" + (top15Filter ? "Top 15" : "My Score: " + PlayerPrefs.GetString("username"));
                break;
            case 2:
                //bossrush
                leaderboardInfoText.text = "BossRush Mode\n" + (top15Filter ? "Top 15" : "My Score: " + PlayerPrefs.GetString("username"));
                break;
            default:
                //nothing
                break;
        }
    }

    /// <summary>
    /// Non-interactable buttons, such as start and leaderboard while boss rush is locked, play no
    /// sound and are not selected. obj must carry a Button component.
    /// </summary>
    public void ButtonHover(GameObject obj) {
        if( obj.GetComponent<Button>().interactable) { 
            AudioManager.instance.PlaySound2D("select");
            StartCoroutine(SetSelectedObject(obj));
        }

    }

    /// <summary>
    /// Clears the selection only if obj is still the selected object, so leaving a button that lost
    /// focus earlier does not clear a newer selection.
    /// </summary>
    public void ButtonExit(GameObject obj) {
        if(obj == eventSystem.currentSelectedGameObject) {
           eventSystem.SetSelectedGameObject(null);
        }
    }

    /// <summary>
    /// The first call after a screen sets firstSelected is silent and clears the flag. The
    /// automatic selection on entry therefore makes no sound, while later selections do.
    /// </summary>
    public void ButtonSelect() {
        if (!firstSelected) {
            AudioManager.instance.PlaySound2D("select");
        }
        else {
            firstSelected = false;
        }
    }

    /// <summary>
    /// The value is always applied; only the sound is gated by volumeCheck.
    /// </summary>
    public void ChangeMasterVolume(float value) {
        if (volumeCheck) {
            AudioManager.instance.PlaySound2D("select");
        }
        AudioManager.instance.SetMasterVolume(value);
    }

    /// <summary>
    /// Unlike the other two volume handlers, music changes play no select sound.
    /// </summary>
    public void ChangeMusicVolume(float value) {
        AudioManager.instance.SetMusicVolume(value);
    }

    public void ChangeEffectVolume(float value) {
        if (volumeCheck) {
            AudioManager.instance.PlaySound2D("select");
        }
        AudioManager.instance.SetEffectsVolume(value);
    }

    /// <summary>
    /// TransitionFromQuit hides the prompt and sets MAIN_MENU. QuitGame's first step then sets
    /// TRANSITION within this same call, so no main-menu input is read during the fade. The
    /// selection made by TransitionFromQuit is cleared before the fade starts.
    /// </summary>
    public void ConfirmQuit() {

        AudioManager.instance.PlaySound2D("pick");
        TransitionFromQuit();
        eventSystem.SetSelectedGameObject(null);
        StartCoroutine(QuitGame(1.0f));
    }

    /// <summary>
    /// Plays the back sound, then returns to the main menu on the buy/quit entry.
    /// </summary>
    public void CancelQuit() {

        AudioManager.instance.PlaySound2D("back");

        TransitionFromQuit();
    }

    private void CheckActiveInput() {
        if (!cursorActive) {
            if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.mousePosition != currentMousePosition) {
                cursorActive = true;
                PlayerPrefs.SetInt("cursor enabled", (cursorActive ? 1 : 0));
                Cursor.visible = cursorActive;
                currentSelectedObject = eventSystem.currentSelectedGameObject;
                eventSystem.SetSelectedGameObject(null);
                eventSystem.sendNavigationEvents = false;
                canvasRaycaster.enabled = true;
            }
        }
        else {
            if (Mathf.Abs(Input.GetAxisRaw("Vertical")) >= 0.25f ||
                Mathf.Abs(Input.GetAxisRaw("Horizontal")) >= 0.25f ||
                Input.GetButtonDown("Submit") ||
                Input.GetButtonDown("Cancel")
                ) {
                cursorActive = false;
                PlayerPrefs.SetInt("cursor enabled", (cursorActive ? 1 : 0));
                Cursor.visible = cursorActive;
                currentMousePosition = Input.mousePosition;
                canvasRaycaster.enabled = false;
                eventSystem.sendNavigationEvents = true;
                eventSystem.SetSelectedGameObject(currentSelectedObject);
            }
        }
    }

    /// <summary>
    /// With cursorActive set, this only records obj in currentSelectedObject and selects nothing.
    /// Otherwise it clears the selection first, because EventSystem ignores a request to select the
    /// object already selected, and clearing makes the select events fire again. It then waits
    /// while alreadySelecting is true, since SetSelectedGameObject refuses to run during another
    /// selection change.
    /// </summary>
    private IEnumerator SetSelectedObject(GameObject obj) {

        if (cursorActive) {
            currentSelectedObject = obj;
            yield return null;
        }
        else {
            eventSystem.SetSelectedGameObject(null);
            while (eventSystem.alreadySelecting) {
                yield return null;
            }
            eventSystem.SetSelectedGameObject(obj);
        }
    }
}
