// Scene builders for Intro (boot) and Title (menus): the objects and field values those scenes
// hold, with placeholder art.
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class MenuScenes
    {
        /// <summary>
        /// Intro turns each name into an AudioClip of that name, and AudioManager.PlaySound2D looks
        /// clips up by that name. A sound name used elsewhere must therefore be in this list.
        /// </summary>
        public static readonly string[] soundNames =
        {
            "select", "pick", "back", "shieldhit", "warning", "1up", "hit", "explode1", "explode2",
            "blast1", "blast2", "blast3", "charge", "respawn", "powerup", "break", "teleport",
        };

        /// <summary>
        /// Builds the boot scene: the audio manager with its tracks and clips, the Intro object
        /// with its gamer and receipt info objects, and the loading screen that Intro is given.
        /// </summary>
        public static void Intro()
        {
            AudioManager audio = Obj("AudioManager").AddComponent<AudioManager>();
            // Track order sets the index SetMusicTrack takes: 0 is the title music and 1 the game
            // music.
            audio.musicTracks = new[] { new AudioClip("title music"), new AudioClip("game music") };
            audio.soundClips = System.Array.ConvertAll(soundNames, n => new AudioClip(n));

            // Unlike the canvas in Title, this one gets no Canvas component and only parents the
            // loading screen.
            Transform canvas = Obj("Canvas").transform;
            Intro intro = Obj("Intro").AddComponent<Intro>();
            intro.gamerInfo = Obj("GamerInfo", null, false).AddComponent<GamerInfoObject>();
            intro.receiptInfo = Obj("ReceiptInfo", null, false).AddComponent<ReceiptInfoObject>();

            LoadingScreen loading = Obj("LoadingScreen", canvas, false).AddComponent<LoadingScreen>();
            // Must match a name Host.Start registers, here the Title scene.
            loading.levelToLoad = "Title";
            loading.icon = Img("LoadingIcon", loading.transform);
            loading.bar = Img("LoadingBar", loading.transform);
            loading.loadingText = Tmp("LoadingText", loading.transform, "Loading...");
            loading.percentText = Tmp("PercentText", loading.transform, "0%");
            intro.loadScreen = loading;
        }

        public static void Title()
        {
            // Tagged MainCamera so that Camera.main, which looks that tag up, finds this camera.
            Obj("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            GameObject canvas = Obj("Canvas");
            canvas.AddComponent<Canvas>();
            Title title = Obj("Title").AddComponent<Title>();
            // The raycaster sits on the canvas object, while Title keeps the reference to it and
            // to the event system.
            title.canvasRaycaster = canvas.AddComponent<GraphicRaycaster>();
            title.eventSystem = Events();
            Transform c = canvas.transform;

            title.titleImg = Img("TitleImage", c);
            title.versionNumber = Tmp("Version", c);
            title.trialGame = Tmp("TrialLabel", c, "Trial Version", false);
            title.joystickText = UiText("JoystickText", c);
            title.fpsText = UiText("FPSText", c);
            title.purchaseOdject = Obj("PurchaseObject").AddComponent<PurchaseObject>();

            title.menuPanel = Obj("MenuPanel", c);
            Transform menu = title.menuPanel.transform;
            // Host's click command finds these by object name, as in click Play, before it tries
            // visible labels.
            title.mainMenuButtons = new[]
            {
                Btn("Play", menu, "PLAY", title.StartModeSelect),
                Btn("Options", menu, "OPTIONS", title.StartOptionInfo),
                Btn("Quit", menu, "QUIT", title.BuyQuitPressed),
            };

            title.modePanel = Obj("ModePanel", c);
            Transform mode = title.modePanel.transform;
            title.selectedSprite = Art("ButtonSelected");
            title.unselectedSprite = Art("ButtonUnselected");
            title.lockModeSprite = Art("Lock");
            // Sized for the three mode names below, in the same order. Each mode name is also a
            // scene name that Host.Start registers.
            title.modeButtons = new GameObject[3];
            string[] modes = { "Easy", "Normal", "BossRush" };
            for (int i = 0; i < modes.Length; i++)
            {
                GameObject button = Img(modes[i] + "Mode", mode).gameObject;
                // Places the buttons 1.5 units apart: x is -1.5, 0 and 1.5 for i of 0, 1 and 2,
                // all at y 0.5.
                button.transform.localPosition = new Vector3(-1.5f + 1.5f * i, 0.5f);
                // The label and icon are children of the mode image, so they move with it.
                Tmp(modes[i] + "ModeLabel", button.transform, modes[i]);
                Img(modes[i] + "ModeIcon", button.transform);
                title.modeButtons[i] = button;
            }
            title.buttonHighlight = Img("ButtonHighlight", mode).transform;
            title.modeInfoText = Tmp("ModeInfo", mode);
            title.modeMenuButtons = new[]
            {
                Btn("Start", mode, "Start", title.StartGamePressed),
                Btn("Leaderboard", mode, "Leaderboard", title.LeaderboardPressed),
                Btn("ModeBack", mode, "Back", title.StartTitle),
            };

            title.optionPanel = Obj("OptionPanel", c);
            Transform options = title.optionPanel.transform;
            title.masterText = Tmp("MasterVolume", options);
            // Each slider is given the matching Title volume method.
            title.masterSlider = Slider("MasterSlider", options, title.ChangeMasterVolume);
            title.musicText = Tmp("MusicVolume", options);
            title.musicSlider = Slider("MusicSlider", options, title.ChangeMusicVolume);
            title.effectsText = Tmp("EffectsVolume", options);
            title.effectsSlider = Slider("EffectsSlider", options, title.ChangeEffectVolume);
            // The three sliders come first, then the three buttons, so indices 0 to 2 are sliders
            // and 3 to 5 are buttons.
            title.optionMenuButtons = new[]
            {
                title.masterSlider.gameObject, title.musicSlider.gameObject, title.effectsSlider.gameObject,
                Btn("Controls", options, "Controls", title.TransitionToControlLayout),
                Btn("Credits", options, "Credits", title.TransitionToCredits),
                Btn("OptionsBack", options, "Back", title.StartTitle),
            };

            title.controlLayoutPanel = Obj("ControlLayoutPanel", c, false);
            // Static help text. The panel's only button leads back through
            // TransitionFromControlLayout.
            Tmp("ControlLayout", title.controlLayoutPanel.transform, "O: Fire  R2: Fire  Stick/D-Pad: Move  A: Pause");
            title.controlLayoutBackButton = Btn("ControlsBack", title.controlLayoutPanel.transform, "Back", title.TransitionFromControlLayout);

            title.creditsPanel = Obj("CreditsPanel", c, false);
            Transform credits = title.creditsPanel.transform;
            Link("ProgrammingLink", credits, "Programming", "https://www.example.com/programming");
            Link("ArtLink", credits, "Art", "https://www.example.com/art");
            Link("MusicLink", credits, "Music", "https://www.example.com/music");
            title.creditsBackButton = Btn("CreditsBack", credits, "Back", title.TransitionFromCredits);

            title.leaderboardPanel = Obj("LeaderboardPanel", c, false);
            Transform board = title.leaderboardPanel.transform;
            title.headerText = Tmp("Header", board);
            title.leaderboardInfoText = Tmp("LeaderboardInfo", board);
            title.leaderboardButtons = new[]
            {
                Btn("LeaderboardBack", board, "Back", title.TransitionFromLeaderBoard),
                Btn("Filter", board, "Filter", title.FilterPressed),
            };
            // The list object carries its own ScrollRect. Rows go under the Entries child and are
            // built from the entry template.
            Leaderboard leaderboard = Obj("LeaderboardList", board).AddComponent<Leaderboard>();
            leaderboard.lbScrollRect = leaderboard.gameObject.AddComponent<ScrollRect>();
            leaderboard.leaderboard = Obj("Entries", leaderboard.transform).transform;
            // The entry template has an Image and four text children, named Rank, Name, Score and
            // Stage in that order.
            GameObject entry = Prefab("Entry");
            entry.AddComponent<Image>();
            foreach (string column in new[] { "Rank", "Name", "Score", "Stage" }) Tmp(column, entry.transform);
            leaderboard.entryPrefab = entry;

            // The quit panel is nested in the quit screen, so its question and its two buttons
            // belong to the screen as well.
            title.quitScreen = Obj("QuitScreen", c, false);
            title.quitPanel = Obj("QuitPanel", title.quitScreen.transform);
            Tmp("QuitQuestion", title.quitPanel.transform, "Quit the game?");
            title.quitButtons = new[]
            {
                Btn("ConfirmQuit", title.quitPanel.transform, "Yes", title.ConfirmQuit),
                Btn("CancelQuit", title.quitPanel.transform, "No", title.CancelQuit),
            };

            title.transitionImage = Img("Transition", c, false).gameObject;
        }

        /// <summary>
        /// Turns a text label into a link: the URLController holds the address, and an added Button
        /// calls OpenLink. Host's click on the label's object name reaches the link through the
        /// Button branch.
        /// </summary>
        private static void Link(string name, Transform parent, string text, string url)
        {
            TextMeshProUGUI label = Tmp(name, parent, text);
            URLController link = label.gameObject.AddComponent<URLController>();
            link.urlValue = url;
            label.gameObject.AddComponent<Button>().onClick.AddListener(link.OpenLink);
        }
    }
}
