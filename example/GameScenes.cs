// Scene builders for the games: Easy and Normal (waves), and BossRush. They hold what the
// scripts read, as the Unity scenes would: the player and its shots, the HUD, enemies and their
// ten forms, paths, bosses (three prefabs and the scene Boss), tallies, pause and game-over screens.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class GameScenes
    {
        /// <summary>
        /// The player shot prefab gets this layer, and BossTwo's playerShotMask is 1 &lt;&lt; 8 =
        /// 256. The two stay in step only because both read this constant.
        /// </summary>
        public const int PlayerShotLayer = 8;

        /// <summary>
        /// Carries the objects Common builds, so that Waves and BossRush can wire the same HUD,
        /// menus and bosses into their own mode script.
        /// </summary>
        private class Parts
        {
            public Transform canvas;
            public EventSystem events;
            public HUDController hud;
            public GameOver gameOver;
            public PauseMenu pause;
            public Boss boss;
            public GameObject[] bossPrefabs;
            public SpriteRenderer background;
        }

        /// <summary>
        /// Easy and Normal build the same scene and differ only in the mode given to Game.
        /// </summary>
        public static void Easy() { Waves(ModeType.EASY); }
        public static void Normal() { Waves(ModeType.NORMAL); }

        /// <summary>
        /// Builds the shared parts first, then the wave-mode script, enemies, paths, tallies and
        /// hyperspace overlay. Every object the Normal script reads is assigned here.
        /// </summary>
        private static void Waves(ModeType mode)
        {
            Parts parts = Common(mode);
            Normal normal = Obj("Normal").AddComponent<Normal>();
            normal.hud = parts.hud;
            normal.gameOver = parts.gameOver;
            normal.pauseOverlay = parts.pause.gameObject;
            normal.boss = parts.boss;
            normal.bossPrefabs = parts.bossPrefabs;
            normal.powerUpPrefab = PowerUpPrefab();

            EnemyManager manager = Obj("EnemyManager").AddComponent<EnemyManager>();
            // Six colours are set here; their indices are the only link to how the enemy manager
            // uses them.
            manager.enemyColors = new[] { Color.white, new Color(1f, 0.4f, 0.4f), new Color(1f, 0.6f, 0.2f), Color.yellow, Color.green, new Color(0.4f, 0.6f, 1f) };
            // The slot index is the form number, so enemyTypes[0] holds Enemy0.
            manager.enemyTypes = new GameObject[10];
            for (int form = 0; form < 10; form++)
            {
                // A form's type names the form it turns into; the last form stays itself.
                manager.enemyTypes[form] = EnemyForm(form);
            }
            manager.enemies = new Enemy[5];
            for (int i = 0; i < 5; i++)
            {
                // The five live enemies are all copies of form 0's prefab. They are parented
                // without changing their local values, and then their world position is set to (0,
                // 4).
                Enemy enemy = Object.Instantiate(manager.enemyTypes[0].GetComponent<Enemy>());
                enemy.transform.SetParent(manager.transform, false);
                enemy.transform.position = new Vector3(0f, 4f);
                manager.enemies[i] = enemy;
            }
            normal.enemyManager = manager;

            PathManager paths = Obj("PathManager").AddComponent<PathManager>();
            paths.enemyPaths = new SplinePath[10];
            // This creates ten non-looping paths named Path0 to Path9, one for each EnemyPath
            // index.
            for (int p = 0; p < 10; p++) paths.enemyPaths[p] = Path("Path" + p, paths.transform, EnemyPath(p), false);
            normal.pathManager = paths;

            normal.stageTally = StageTallyPanel(parts.canvas);
            normal.trialGameOver = TrialPanel(parts.canvas, parts.events);
            normal.demoGameOver = DemoPanel(parts.canvas, parts.events);

            // The overlay starts hidden. It shares the background renderer made in Common and
            // cycles through five space backgrounds.
            GameObject overlay = Obj("Hyperspace", null, false);
            overlay.AddComponent<MeshRenderer>();
            Hyperspace hyperspace = overlay.AddComponent<Hyperspace>();
            hyperspace.backgroundRenderer = parts.background;
            hyperspace.backgrounds = new[] { Art("Space1"), Art("Space2"), Art("Space3"), Art("Space4"), Art("Space5") };
            normal.hyperspaceOverlay = overlay;
        }

        public static void BossRush()
        {
            // Boss rush reuses the shared parts but adds its own boss-number and time texts.
            Parts parts = Common(ModeType.BOSSRUSH);
            BossRush rush = Obj("BossRush").AddComponent<BossRush>();
            rush.bossText = Tmp("BossNumber", parts.canvas);
            rush.timeText = Tmp("Time", parts.canvas);
            rush.hud = parts.hud;
            // Boss rush has no stages or waves, so those two HUD texts are hidden.
            parts.hud.stageText.gameObject.SetActive(false);
            parts.hud.waveText.gameObject.SetActive(false);
            rush.gameOver = parts.gameOver;
            rush.pauseOverlay = parts.pause.gameObject;
            rush.boss = parts.boss;
            rush.bossPrefabs = parts.bossPrefabs;

            // The tally starts hidden. Each row gives the tally both the row object and the value
            // text through Row's out parameter.
            BossRushTally tally = Obj("BossRushTally", parts.canvas, false).AddComponent<BossRushTally>();
            Transform t = tally.transform;
            tally.scoreObject = Row("TallyScore", t, "Score", out tally.scoreValue);
            tally.perfectsObject = Row("TallyPerfects", t, "Perfects", out tally.perfectsValue);
            tally.timeTakenObject = Row("TallyTime", t, "Time", out tally.timeTakenValue);
            tally.multiplierObject = Row("TallyMultiplier", t, "Multiplier", out tally.multiplierValue);
            tally.livesObject = Row("TallyLives", t, "Lives", out tally.livesValue);
            tally.bonusObject = Row("TallyBonus", t, "Bonus", out tally.bonusValue);
            rush.tally = tally;
        }

        private static Parts Common(ModeType mode)
        {
            Parts parts = new Parts();
            // The shot cache is cleared first, so each scene builds its own shot prefabs instead
            // of reusing those made for an earlier scene.
            shots.Clear();
            Camera camera = Obj("Main Camera", null, new Vector3(0f, 0f, -10f)).AddComponent<Camera>();
            camera.tag = "MainCamera";
            GameObject canvas = Obj("Canvas");
            canvas.AddComponent<Canvas>();
            parts.canvas = canvas.transform;
            parts.events = Events();

            Game game = Obj("Game").AddComponent<Game>();
            game.mode = mode;
            game.gameCamera = camera;
            game.gameCanvas = canvas.GetComponent<Canvas>();
            // The raycaster is added to the same canvas that Game is given.
            game.canvasRaycaster = canvas.AddComponent<GraphicRaycaster>();
            Tmp("ScoreLabel", parts.canvas, "Score");
            game.scoreText = Tmp("Score", parts.canvas);
            GameObject combat = Prefab("CombatText");
            CombatText combatText = combat.AddComponent<CombatText>();
            combatText.combatText = UiText("CombatText", combat.transform);
            // Each combat text plays a one-second Popup clip.
            Animator(combatText.combatText.gameObject, Clip("Popup", 1f));
            game.combatTextPrefab = combatText;

            // A z of 0.01 puts the background just behind objects at z = 0.
            parts.background = Sprite(Obj("Background", null, new Vector3(0f, 0f, 0.01f)), "Space1");
            StarControl stars = Obj("Stars").AddComponent<StarControl>();
            // Forty stars are copied from one small star prefab that is two units in size.
            stars.starCount = 40;
            GameObject star = Prefab("Star");
            Sprite(star, "Star", 2f);
            stars.starObject = star.transform;
            GameObject nebula = Obj("Nebula");
            nebula.AddComponent<MeshRenderer>();
            nebula.AddComponent<ScrollUV>().direction = 0.05f;
            Sprite(Obj("Eclipse"), "Eclipse").gameObject.AddComponent<EclipseFade>().duration = 2f;

            // The order matters here. The HUD exists before the player, which keeps a reference to
            // it. The event system exists before the pause and game-over panels, which are given
            // it.
            parts.hud = Hud(parts.canvas);
            PlayerShip(parts.hud);
            parts.pause = PausePanel(parts.canvas, parts.events);
            parts.gameOver = GameOverPanel(parts.canvas, parts.events);
            parts.boss = SceneBoss();
            // The order of this array is FirstBoss, BossTwo, BossThree. The same three prefabs are
            // handed to Normal and to BossRush.
            parts.bossPrefabs = new[] { FirstBossPrefab(), BossTwoPrefab(), BossThreePrefab() };
            return parts;
        }

        private static HUDController Hud(Transform canvas)
        {
            HUDController hud = Obj("HUD", canvas).AddComponent<HUDController>();
            Transform h = hud.transform;
            // The life and shield-bar prefabs sit beside their display objects. The HUD is given
            // both the container and the prefab for each.
            hud.livesDisplay = Obj("Lives", h);
            hud.lifePrefab = Prefab("Life");
            hud.lifePrefab.AddComponent<Image>().sprite = Art("Life");
            hud.stageText = Tmp("Stage", h);
            hud.waveText = Tmp("Wave", h);
            hud.shieldDisplay = Obj("ShieldMeter", h);
            hud.shieldPrefab = Prefab("ShieldBar");
            hud.shieldPrefab.AddComponent<Image>();
            // Four shield bar pieces are listed, ending with the start piece.
            hud.shieldBarSprites = new[] { Art("ShieldBarEnd"), Art("ShieldBarNearEnd"), Art("ShieldBarMiddle"), Art("ShieldBarStart") };
            hud.shieldText = Tmp("ShieldText", h);
            Animator(hud.shieldText.gameObject);
            hud.fpsText = UiText("FPS", h);
            return hud;
        }

        /// <summary>
        /// Builds the player with its thruster, shield, power-up effect and explosions. It also
        /// builds the single shot prefab the player fires.
        /// </summary>
        private static void PlayerShip(HUDController hud)
        {
            GameObject go = Obj("Player", null, new Vector3(0f, -2f));
            go.tag = "Player";
            Sprite(go, "Ship");
            // The hit circle is 0.08 in radius, smaller than the 24-unit ship art.
            Collider(go, 0.08f);
            Player player = go.AddComponent<Player>();
            player.hud = hud;
            GameObject thruster = Obj("Thruster", go.transform, new Vector3(0f, -0.12f));
            player.thruster_SpriteRenderer = Sprite(thruster, "Thruster", 8f);
            Animator(thruster);
            player.shieldObject = Obj("Shield", go.transform);
            Sprite(player.shieldObject, "Shield", 32f);
            Animator(player.shieldObject, Clip("Hit", 0.25f));
            // The power-up effect starts hidden under the player.
            player.powerUpEffect = Obj("PowerUpEffect", go.transform, false);
            player.explosionPrefab = Effect("PlayerExplosion", 1f);
            player.shieldBreakPrefab = Effect("ShieldBreak");

            GameObject shot = Prefab("Shot");
            // The shot is marked both by tag and by layer. BossTwo's mask is built from the layer.
            shot.tag = "Player Shot";
            shot.layer = PlayerShotLayer;
            Sprite(shot, "Shot", 6f);
            Collider(shot, 0.03f);
            shot.AddComponent<ShotController>().hitPrefab = Effect("ShotHit", 0.3f);
            player.shotPrefeb = shot;
        }

        private static GameObject PowerUpPrefab()
        {
            // The power-up has a 0.08-radius collider, the same as the player's.
            GameObject go = Prefab("PowerUp");
            Sprite(go, "PowerUp", 16f);
            Collider(go, 0.08f);
            go.AddComponent<PowerUp>();
            return go;
        }

        // One shot prefab of each type for the scene being built.
        private static readonly Dictionary<EnemyShotController.Type, GameObject> shots = new Dictionary<EnemyShotController.Type, GameObject>();

        private static GameObject Shot(EnemyShotController.Type type)
        {
            // A repeated type returns the cached prefab, so later calls do not change its speed or
            // scale.
            if (shots.TryGetValue(type, out GameObject go)) return go;
            go = Prefab(type + "Shot");
            // The art is 4 units, shown at three times scale.
            go.transform.localScale = Vector3.one * 3f;
            Sprite(go, type + "Shot", 4f);
            Collider(go, 0.02f);
            EnemyShotController shot = go.AddComponent<EnemyShotController>();
            shot.type = type;
            // Charge shots move at 4 and every other type at 3.
            shot.speed = type == EnemyShotController.Type.Charge ? 4f : 3f;
            shots[type] = go;
            return go;
        }

        /// <summary>A gun under parent, pointing down turned by angle, firing the given shot.</summary>
        private static Gun GunAt(Transform parent, Vector3 offset, EnemyShotController.Type type, bool targetPlayer = false, float angle = 0f)
        {
            GameObject go = Obj("Gun", parent, offset);
            // Adding 180 degrees about the z axis turns the gun's up axis to point down. The angle
            // adds to that, so 20 and -20 tilt the gun equally to either side.
            go.transform.localRotation = Quaternion.AngleAxis(180f + angle, Vector3.forward);
            Gun gun = go.AddComponent<Gun>();
            gun.shotPrefab = Shot(type);
            gun.targetPlayer = targetPlayer;
            return gun;
        }

        /// <summary>
        /// Builds enemy form 0 to 9. Higher forms get stronger shots and more guns.
        /// </summary>
        private static GameObject EnemyForm(int form)
        {
            GameObject go = Prefab("Enemy" + form);
            Sprite(go, "Enemy" + form);
            Collider(go, 0.1f);
            Enemy enemy = go.AddComponent<Enemy>();
            // The type is the next form, clamped to the range 0 to 9. Form 0 gives 1, form 8 gives
            // 9, and form 9 stays at 9.
            enemy.type = Mathf.Clamp(form + 1, 0, 9);
            enemy.explosionPrefab = Effect("EnemyExplosion");
            // Forms 0-2 fire Normal shots, forms 3-5 Rocket shots and forms 6-9 Laser shots.
            EnemyShotController.Type shot = form >= 6 ? EnemyShotController.Type.Laser : form >= 3 ? EnemyShotController.Type.Rocket : EnemyShotController.Type.Normal;
            // The first gun aims at the player only on odd forms, so forms 1, 3, 5, 7 and 9 aim.
            List<Gun> guns = new List<Gun> { GunAt(go.transform, new Vector3(0f, -0.1f), shot, form % 2 == 1) };
            // Forms 0-1 end up with one gun, forms 2-4 with two, and forms 5-9 with three. All
            // guns share one mount point.
            if (form >= 2) guns.Add(GunAt(go.transform, new Vector3(0f, -0.1f), EnemyShotController.Type.Normal, false, 20f));
            if (form >= 5) guns.Add(GunAt(go.transform, new Vector3(0f, -0.1f), EnemyShotController.Type.Normal, false, -20f));
            // Only forms 8 and 9 fire bursts, and only from their first gun.
            if (form >= 8) guns[0].burst = true;
            enemy.guns = guns.ToArray();
            return go;
        }

        private static SplinePath Path(string name, Transform parent, Vector3[] points, bool looping)
        {
            SplinePath path = Obj(name, parent).AddComponent<SplinePath>();
            // The points and the looping flag are handed to the path in a single SetPath call.
            path.SetPath(points, looping);
            return path;
        }

        /// <summary>
        /// Each row is a flat list of x, y pairs, fourteen values giving seven points.
        /// </summary>
        private static readonly float[][] enemyShapes =
        {
            new[] { -2.5f, 3.5f, -2.2f, 2.8f, -1f, 1.5f, 0f, 0.8f, 1f, 1.5f, 2.2f, 2.8f, 2.5f, 3.5f },
            new[] { -3f, 1.5f, -2.5f, 1.5f, -1f, 1.2f, 0f, 0.5f, 1f, 1.2f, 2.5f, 1.5f, 3f, 1.5f },
            new[] { 0f, 3.5f, -2.2f, 2.8f, -1f, 1.8f, 0f, 0.8f, 1f, 1.8f, 2.2f, 2.8f, 0.5f, 3.5f },
            new[] { -2.5f, 0.5f, -2.2f, 1f, -1f, 2f, 0f, 1.5f, 1f, 1f, 2.2f, 2f, 2.5f, 2.5f },
            new[] { 2.5f, 3.5f, 2.2f, 2.5f, 0.5f, 0.5f, -0.5f, 1.5f, -1.5f, 0.5f, -2.2f, 2f, -2.5f, 3.5f },
        };

        /// <summary>Paths 0-4 are the shapes; 5-9 are the same flown lower and the other way.</summary>
        private static Vector3[] EnemyPath(int index)
        {
            // index % 5 picks the shape, so paths 2 and 7 share one. For index 7 the points come
            // in reverse and drop by 0.3. Its first point is the shape's last, (0.5, 3.5), which
            // becomes (0.5, 3.2).
            float[] shape = enemyShapes[index % 5];
            int count = shape.Length / 2;
            Vector3[] points = new Vector3[count];
            for (int i = 0; i < count; i++)
            {
                int j = index < 5 ? i : count - 1 - i;
                // j picks the pair, and j * 2 and j * 2 + 1 read that pair's x and y.
                points[i] = new Vector3(shape[j * 2], shape[j * 2 + 1] - (index < 5 ? 0f : 0.3f));
            }
            return points;
        }

        /// <summary>
        /// Returns eight points, 45 degrees apart, around a centre at (0, y). The first point is
        /// (width, y), and since sine rises first, the points go counterclockwise: the second is
        /// near (0.71 * width, y + 0.71 * height).
        /// </summary>
        private static Vector3[] Ellipse(float width, float height, float y)
        {
            Vector3[] points = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                float a = i * (float)System.Math.PI / 4f;
                points[i] = new Vector3(width * (float)System.Math.Cos(a), y + height * (float)System.Math.Sin(a));
            }
            return points;
        }

        /// <summary>
        /// The label shows fixed text. The value text is returned through value so the tally can
        /// fill it in.
        /// </summary>
        private static GameObject Row(string name, Transform parent, string label, out Text value)
        {
            GameObject row = Obj(name, parent);
            UiText(name + "Label", row.transform, label);
            value = UiText(name + "Value", row.transform);
            return row;
        }

        private static StageTally StageTallyPanel(Transform canvas)
        {
            // The stage tally starts hidden and has six rows. Unlike the boss rush tally, it has
            // Kills instead of Time.
            StageTally tally = Obj("StageTally", canvas, false).AddComponent<StageTally>();
            Transform t = tally.transform;
            tally.scoreObject = Row("TallyScore", t, "Score", out tally.scoreValue);
            tally.killsObject = Row("TallyKills", t, "Kills", out tally.killsValue);
            tally.perfectsObject = Row("TallyPerfects", t, "Perfects", out tally.perfectsValue);
            tally.multiplierObject = Row("TallyMultiplier", t, "Multiplier", out tally.multiplierValue);
            tally.livesObject = Row("TallyLives", t, "Lives", out tally.livesValue);
            tally.bonusObject = Row("TallyBonus", t, "Bonus", out tally.bonusValue);
            return tally;
        }

        private static PauseMenu PausePanel(Transform canvas, EventSystem events)
        {
            GameObject go = Obj("PauseMenu", canvas, false);
            PauseMenu pause = go.AddComponent<PauseMenu>();
            pause.eventSystem = events;
            Tmp("Paused", go.transform, "PAUSED");
            pause.masterText = Tmp("PauseMasterVolume", go.transform);
            pause.masterSlider = Slider("PauseMasterSlider", go.transform, pause.ChangeMasterVolume);
            // The menu list puts the volume slider between Resume and Quit, so its order follows
            // the on-screen order.
            pause.menuButtons = new[]
            {
                Btn("Resume", go.transform, "Resume", pause.ResumeGamePressed),
                pause.masterSlider.gameObject,
                Btn("QuitGame", go.transform, "Quit", pause.QuitGamePressed),
            };
            pause.versionNumber = Tmp("PauseVersion", go.transform);
            pause.trialText = Tmp("PauseTrial", go.transform, "Trial Version");
            return pause;
        }

        private static GameOver GameOverPanel(Transform canvas, EventSystem events)
        {
            GameObject go = Obj("GameOver", canvas, false);
            GameOver over = go.AddComponent<GameOver>();
            over.eventSystem = events;
            over.gameOverText = Tmp("GameOverText", go.transform, "GAME OVER");
            over.scoreText = Tmp("GameOverScore", go.transform);
            over.hiScoreText = Tmp("GameOverHiScore", go.transform);
            // The high-score and unlock messages start hidden, and so do both menu buttons.
            over.newHiScoreText = Tmp("NewHiScore", go.transform, "New HiScore!", false);
            over.brModeUnlockText = Tmp("BossRushUnlocked", go.transform, "Boss Rush Unlocked!", false);
            over.menuButtons = new[]
            {
                Btn("PlayAgain", go.transform, "Play Again", over.PlayAgainPressed, false),
                Btn("Done", go.transform, "Done", over.DonePressed, false),
            };
            return over;
        }

        private static TrialGameOver TrialPanel(Transform canvas, EventSystem events)
        {
            GameObject go = Obj("TrialGameOver", canvas, false);
            TrialGameOver trial = go.AddComponent<TrialGameOver>();
            trial.eventSystem = events;
            trial.gameOverText = Tmp("TrialGameOverText", go.transform, "GAME OVER");
            Tmp("TrialMessage", go.transform, "The trial ends here. Buy the full game to play on!");
            trial.scoreText = Tmp("TrialScore", go.transform);
            // The field is named purchaseOdject and must keep that spelling to match
            // TrialGameOver.
            trial.purchaseOdject = Obj("TrialPurchase", go.transform).AddComponent<PurchaseObject>();
            trial.trialMenuButtons = new[]
            {
                Btn("TrialBuy", go.transform, "Buy", trial.BuyPressed, false),
                Btn("TrialQuit", go.transform, "Quit", trial.QuitPressed, false),
            };
            return trial;
        }

        private static DemoGameOver DemoPanel(Transform canvas, EventSystem events)
        {
            GameObject go = Obj("DemoGameOver", canvas, false);
            DemoGameOver demo = go.AddComponent<DemoGameOver>();
            demo.eventSystem = events;
            demo.gameOverText = Tmp("DemoGameOverText", go.transform, "GAME OVER");
            demo.scoreText = Tmp("DemoScore", go.transform);
            demo.DemoMenuButtons = new[]
            {
                Btn("DemoPlayAgain", go.transform, "Play Again", demo.PlayAgainPressed, false),
                Btn("DemoQuit", go.transform, "Quit", demo.QuitPressed, false),
            };
            return demo;
        }

        /// <summary>
        /// The shield starts hidden. Its 0.2-second Hit clip calls HitEnd when it ends.
        /// </summary>
        private static EnergyShield Shield(Transform parent, float size)
        {
            GameObject go = Obj("EnergyShield", parent, false);
            Sprite(go, "EnergyShield", size);
            Animator(go, Clip("Hit", 0.2f, "HitEnd"));
            return go.AddComponent<EnergyShield>();
        }

        /// <summary>
        /// Each call makes a new satellite prefab with its own explosion and an aimed gun at its
        /// centre.
        /// </summary>
        private static Satellite SatellitePrefab()
        {
            GameObject go = Prefab("Satellite");
            Sprite(go, "Satellite", 16f);
            Collider(go, 0.07f);
            Satellite satellite = go.AddComponent<Satellite>();
            satellite.explosionPrefab = Effect("SatelliteExplosion");
            satellite.gun = GunAt(go.transform, Vector3.zero, EnemyShotController.Type.Normal, true);
            return satellite;
        }

        private static GameObject FirstBossPrefab()
        {
            GameObject go = Prefab("FirstBoss");
            Sprite(go, "FirstBoss", 48f);
            Collider(go, 0.2f);
            // The Charge clip calls SetFullCharge at its 1-second end, while the Idle clip has no
            // event.
            Animator(go, Clip("Idle", 1f), Clip("Charge", 1f, "SetFullCharge"));
            FirstBoss boss = go.AddComponent<FirstBoss>();
            boss.explosionPrefab = Effect("BossExplosion", 1f);
            boss.animThruster = Animator(Obj("BossThruster", go.transform, new Vector3(0f, 0.25f)));
            boss.regularGun = GunAt(go.transform, new Vector3(0f, -0.2f), EnemyShotController.Type.Normal);
            boss.chargeGun = GunAt(go.transform, new Vector3(0f, -0.2f), EnemyShotController.Type.Charge);
            // Both curves start and end at zero. Knockback peaks at 0.3 at the 0.2 mark, and
            // thrust peaks at 0.4 halfway.
            boss.knockbackCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.2f, 0.3f), new Keyframe(1f, 0f));
            boss.thrustforwardCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.4f), new Keyframe(1f, 0f));
            return go;
        }

        private static GameObject BossTwoPrefab()
        {
            GameObject go = Prefab("BossTwo");
            Sprite(go, "BossTwo", 48f);
            Collider(go, 0.2f);
            BossTwo boss = go.AddComponent<BossTwo>();
            boss.explosionPrefab = Effect("BossExplosion", 1f);
            boss.introXCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
            boss.introYCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.8f), new Keyframe(1f, 1f));
            // 1 << 8 is 256, a mask that matches only the player shot layer.
            boss.playerShotMask = 1 << PlayerShotLayer;
            boss.seekerGun = GunAt(go.transform, new Vector3(0f, -0.2f), EnemyShotController.Type.Rocket, true);
            boss.secondFormSprite = Art("BossTwoSecondForm", 48f, 48f);
            // The form transition and teleport objects start hidden under the boss.
            boss.formTransition = Obj("FormTransition", go.transform, false);
            GameObject teleport = Obj("Teleport", go.transform, false);
            boss.teleportRenderer = teleport.AddComponent<MeshRenderer>();
            Obj("TeleportParticles", teleport.transform).AddComponent<ParticleSeek>();
            // Three spread guns fire at 30, 0 and -30 degrees from straight down.
            boss.spreadShots = new[]
            {
                GunAt(go.transform, new Vector3(0f, -0.2f), EnemyShotController.Type.Normal, false, 30f),
                GunAt(go.transform, new Vector3(0f, -0.2f), EnemyShotController.Type.Normal),
                GunAt(go.transform, new Vector3(0f, -0.2f), EnemyShotController.Type.Normal, false, -30f),
            };
            return go;
        }

        private static GameObject BossThreePrefab()
        {
            GameObject go = Prefab("BossThree");
            Sprite(go, "BossThree", 48f);
            Collider(go, 0.2f);
            BossThree boss = go.AddComponent<BossThree>();
            boss.explosionPrefab = Effect("BossExplosion", 1f);
            boss.gunShots = new Gun[5];
            // Gun i sits at x = -0.2 + 0.1 * i and is tilted 40 - 20 * i degrees. That gives x
            // values of -0.2 to 0.2 and angles of 40, 20, 0, -20 and -40.
            for (int i = 0; i < 5; i++) boss.gunShots[i] = GunAt(go.transform, new Vector3(-0.2f + 0.1f * i, -0.2f), EnemyShotController.Type.Normal, false, 40f - 20f * i);
            boss.energyShield = Shield(go.transform, 64f);
            boss.satellitePrefab = SatellitePrefab();
            GameObject line = Prefab("ElectricLine");
            ElectricLine electric = line.AddComponent<ElectricLine>();
            electric.lRenderer = line.AddComponent<LineRenderer>();
            boss.electricPrefab = electric;
            return go;
        }

        /// <summary>
        /// The scene boss starts hidden and carries six sprites, seven paths, seven gun types, a
        /// shield, satellites, escorts and two wings.
        /// </summary>
        private static Boss SceneBoss()
        {
            GameObject go = Obj("Boss", null, false);
            Sprite(go, "Boss", 48f);
            Collider(go, 0.1f);
            Boss boss = go.AddComponent<Boss>();
            boss.explosionPrefab = Effect("BossExplosion", 1f);
            boss.bossSprites = new Sprite[6];
            for (int i = 0; i < 6; i++) boss.bossSprites[i] = Art("Boss" + i, 48f, 48f);
            boss.bossPaths = new SplinePath[7];
            // Paths 0-4 loop around ellipses centred at height 1.3. Their width shrinks from 1.2
            // to 0.8 while their height grows from 0.3 to 0.5; path 2 is 1.0 wide and 0.4 high.
            for (int p = 0; p < 5; p++) boss.bossPaths[p] = Path("BossPath" + p, null, Ellipse(1.2f - 0.1f * p, 0.3f + 0.05f * p, 1.3f), true);
            // Escort paths 5 and 6 are mirror images. Each swoops from one top corner down through
            // the origin to the other.
            boss.bossPaths[5] = Path("EscortPath0", null, new[] { new Vector3(-3f, 2f), new Vector3(-2.5f, 1.5f), new Vector3(0f, 0f), new Vector3(2.5f, 1.5f), new Vector3(3f, 2f) }, false);
            boss.bossPaths[6] = Path("EscortPath1", null, new[] { new Vector3(3f, 2f), new Vector3(2.5f, 1.5f), new Vector3(0f, 0f), new Vector3(-2.5f, 1.5f), new Vector3(-3f, 2f) }, false);

            boss.gunTypes = new GameObject[7];
            // Index g here lines up with BossGun g below.
            EnemyShotController.Type[] types =
            {
                EnemyShotController.Type.Normal, EnemyShotController.Type.Normal, EnemyShotController.Type.Rocket,
                EnemyShotController.Type.Laser, EnemyShotController.Type.Normal, EnemyShotController.Type.Rocket, EnemyShotController.Type.Laser,
            };
            for (int g = 0; g < 7; g++)
            {
                GameObject gun = Prefab("BossGun" + g);
                Gun component = gun.AddComponent<Gun>();
                component.shotPrefab = Shot(types[g]);
                // Only guns 1 and 2 aim at the player, and only gun 1 fires bursts.
                component.targetPlayer = g == 1 || g == 2;
                component.burst = g == 1;
                boss.gunTypes[g] = gun;
            }
            boss.energyShield = Shield(go.transform, 64f);
            boss.satellitePrefab = SatellitePrefab();

            GameObject escort = Prefab("BossEnemy");
            Sprite(escort, "BossEnemy");
            Collider(escort, 0.1f);
            BossEnemy bossEnemy = escort.AddComponent<BossEnemy>();
            bossEnemy.explosionPrefab = Effect("EnemyExplosion");
            bossEnemy.guns = new[] { GunAt(escort.transform, new Vector3(0f, -0.1f), EnemyShotController.Type.Normal, true) };
            boss.bossEnemyPrefab = bossEnemy;

            // The wings sit 0.3 to either side of the boss and start hidden with it.
            boss.leftWing = Wing("LeftWing", go.transform, -0.3f);
            boss.rightWing = Wing("RightWing", go.transform, 0.3f);
            return boss;
        }

        private static WingControl Wing(string name, Transform boss, float x)
        {
            // The position is set after parenting, so x is measured from the boss's centre.
            GameObject go = Obj(name, boss, false);
            go.transform.localPosition = new Vector3(x, 0f);
            Sprite(go, name, 24f);
            Collider(go, 0.1f);
            WingControl wing = go.AddComponent<WingControl>();
            wing.explosionPrefab = Effect("WingExplosion");
            wing.gun = GunAt(go.transform, new Vector3(0f, -0.1f), EnemyShotController.Type.Normal);
            return wing;
        }
    }
}
