using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
	public const float pixelsPerUnit = 120.0f;
	public static ModeType s_Mode;
	public ModeType mode;

	public static Player player;
	public static int score;
	private static float scoreScale;
	public TextMeshProUGUI scoreText;
	private static TextMeshProUGUI s_ScoreText;

	// cursor settings
	private CursorMode cursorMode = CursorMode.ForceSoftware;
	private Vector2 hotSpot = Vector2.zero;
	public Texture2D cursorTexture;
	 
	public static bool demoMode = true;

	public GraphicRaycaster canvasRaycaster;
	private static GraphicRaycaster s_CanvasRaycaster;

	private static bool cursorActive;

	public static Vector3 currentMousePosition;

	public static bool enabledRaycaster
	{
		get
		{
			return s_CanvasRaycaster.enabled;
		}
		set
		{
			s_CanvasRaycaster.enabled = value;
		}
	}

	public static bool CursorEnabled
	{
		get
		{
			return cursorActive;
		}
		set
		{
			cursorActive = value;
			PlayerPrefs.SetInt("cursor enabled", cursorActive ? 1 : 0);
		}
	}

	// screenshake settings
	public static float shakeRadius;
	private Vector3 shakeOffset;
	private int shakeAngle;
	public Camera gameCamera;
	private Vector3 camPosition;

	// combat text settings
	public Canvas gameCanvas;
	private static Canvas s_GameCanvas;
	public CombatText combatTextPrefab;
	private static CombatText s_CombatTextPrefab;

	private void Awake()
	{
		s_Mode = mode;
		// Static fields outlive the scene, so a player reference is only looked up if none is
		// held.
		if (player == null) player = FindPlayer();
		// combat text settings
		s_ScoreText = scoreText;
		s_GameCanvas = gameCanvas;
		s_CombatTextPrefab = combatTextPrefab;
		s_CanvasRaycaster = canvasRaycaster;
	}

	private void Start()
	{
		score = 0;
		scoreScale = 1.0f;
		// The format pads to at least three digits, e.g. 5 shows as 005 and 12345 as 12,345.
		scoreText.text = score.ToString("#,###,000");

		// screenshake settings
		camPosition = gameCamera.transform.position;
		shakeRadius = 0f;


		AudioManager.instance.SetMusicTrack(1);
		AudioManager.instance.PlayMusic();
	}

	private void Update()
	{
		if (player == null) player = FindPlayer();
		
		// handle score scaling effect
		if(Time.timeScale != 0 && scoreScale > 1f)
		{
			scoreScale -= 0.05f;
			if(scoreScale <= 1f)
			{
				scoreScale = 1f;
				scoreText.transform.localScale = Vector3.one;
			}
			else
			{
				scoreText.transform.localScale = Vector3.one * scoreScale;
			}
		}

		// handle screenshake reductions
		shakeRadius *= 0.9f;
		shakeOffset = UnityEngine.Random.insideUnitCircle * shakeRadius;
		gameCamera.transform.position = camPosition + shakeOffset;
	}

	private Player FindPlayer()
	{
		GameObject playerObj = GameObject.FindGameObjectWithTag("Player");
		if(playerObj != null)
			return playerObj.GetComponent<Player>();
		else
			return null;
	}

	// adds score to the score field but also updates the score text onbscreen in realtime
	public static void IncScore(int value)
	{
		score += value;
		s_ScoreText.text = score.ToString("#,###,000");
		// The score text pops by value / 10, capped at 1.75, e.g. 5 points gives 1.5.
		scoreScale += value / 10f;
		if(scoreScale > 1.75f)
		{
			scoreScale = 1.75f;
		}
	}

	public static void StartCombatText(string text, Vector3 position, int animType = 0)
	{
		CombatText instance = Instantiate(s_CombatTextPrefab);
		instance.transform.SetParent(s_GameCanvas.transform, false);
		instance.transform.position = position;
		instance.SetText(text, animType);
	}
	
	// return high score for current mode
	public static int GetHiScore()
	{
		switch (s_Mode)
		{
			case ModeType.EASY:
				return PlayerPrefs.GetInt("easy hiscore", 0);
			case ModeType.NORMAL:
				return PlayerPrefs.GetInt("normal hiscore", 0);
			case ModeType.BOSSRUSH:
				return PlayerPrefs.GetInt("bossrush hiscore", 0);
			default:
				return 0;
		}
	}

	// set high score for current mode
	public static void SetHiScore()
	{
		switch (s_Mode)
		{
			case ModeType.EASY:
				PlayerPrefs.SetInt("easy hiscore", score);
				break;
			case ModeType.NORMAL:
				PlayerPrefs.SetInt("normal hiscore", score);
				break;
			case ModeType.BOSSRUSH:
				PlayerPrefs.SetInt("bossrush hiscore", score);
				break;
			default:
				break;
		}	

	}

	// change control state over to mouse or keyboard/controller
	// currentObj refers to the button that is currently active
	public static void CheckActiveInput(GameObject currentObj)
	{
		// use event system for settings
		EventSystem eSys = EventSystem.current;

		// if the cursor is not activated by default, check for mouse usage
		if (!CursorEnabled)
		{
			// check if mouse clicked or mouse position changed from last position
			if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.mousePosition != currentMousePosition)
			{
				// enable cursor
				CursorEnabled = true;

				// turn cursor visibility on
				Cursor.visible = CursorEnabled;

				// save current selection and reset it
				currentObj = eSys.currentSelectedGameObject;
				// Clearing the selection stops the keyboard highlight from showing while the mouse
				// is in use.
				eSys.SetSelectedGameObject(null);

				// turn off event system button navigation
				eSys.sendNavigationEvents = false;

				// enable mouse clicks
				enabledRaycaster = true;
			}
		}
		else
		{
			// check if stick on controller is being moved/moused moved/mouse clicked
			if (Mathf.Abs(Input.GetAxisRaw("Vertical")) >= 0.25 || Mathf.Abs(Input.GetAxisRaw("Horizontal")) >= 0.25f || Input.GetButtonDown("Submit")
				|| Input.GetButtonDown("Cancel"))
			{
				// disable cursor
				CursorEnabled = false;

				// turn cursor visibility off
				Cursor.visible = CursorEnabled;

				// set the current cursor position
				currentMousePosition = Input.mousePosition;

				// turn of clicking buttons
				enabledRaycaster = false;

				// turn on event system button navigation
				eSys.sendNavigationEvents = true;
			
				// reset last selection back to currentObj
				eSys.SetSelectedGameObject(currentObj);
			}

		}
	}
}
