/*
 * Draws the in-game overlay: life icons and shield bars, spawned from prefabs as children of their
 * display containers, stage and wave labels set by other code, and an FPS readout in debug builds.
 * Each container's child count is the amount shown, so life and shield changes add or remove
 * children. UpdateShieldInfo works out how many bars to change, and SetShieldBarSprites then
 * restyles the ends of the bar.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HUDController : MonoBehaviour
{
    // Lives Related //
    public GameObject livesDisplay;
    public GameObject lifePrefab;

    // Round/Game Info //
    public TextMeshProUGUI stageText;
    public TextMeshProUGUI waveText;

    // Shield Meter Related //
    public GameObject shieldDisplay;
    public GameObject shieldPrefab;
    public Sprite[] shieldBarSprites;
    public TextMeshProUGUI shieldText;

    // FPS Related //
    public Text fpsText;
    /// <summary>
    /// Readout refresh rate; 1/4 gives a 0.25 s sampling window.
    /// </summary>
    private float fpsUpdateRate = 4;    // 4 updates per second
    private float fpsTimer = 0;
    private int frameCount = 0;

    // Use this for initialization
    void Start()
    {
        // Initialize FPS Stuff
        if (!Debug.isDebugBuild) { fpsText.gameObject.SetActive(false); }

        // Initialize Lives Display //
        if (Game.player != null)
        {
            // Start with 1 life
            for (int i = 1; i < Game.player.lives; i++)
            {
                // The loop starts at 1, so one icon fewer than the life count is drawn: 3 lives
                // give 2 icons.
                GameObject tempLife = Instantiate(lifePrefab);
                tempLife.transform.SetParent(livesDisplay.transform, false);
            }
        }

        // The shield meter and its text are shown only in EASY mode; every other mode hides both.
        if (Game.s_Mode != ModeType.EASY)
        {
            shieldDisplay.SetActive(false);
            shieldText.gameObject.SetActive(false);
        }
    }

    private void Update()
    {
        if (Debug.isDebugBuild)
        {
            frameCount++;
            fpsTimer += Time.deltaTime;
            // Subtracting the window instead of zeroing the timer keeps the leftover time: 15
            // frames over 0.26 s shows 57.7 and carries 0.01 s forward.
            if (fpsTimer > (1 / fpsUpdateRate))
            {
                if (fpsText != null)
                {
                    fpsText.text = "FPS: " + (frameCount / fpsTimer).ToString("0.0");
                }
                frameCount = 0;
                fpsTimer -= (1 / fpsUpdateRate);
            }
        }
    }

    // Called by wave manager
    public void SetStageText(string value)
    {
        stageText.text = value;
    }

    public void SetWaveText(string value)
    {
        waveText.text = value;
    }

    // Life System Related:
    public void SubtractLife()
    {
        // Removes the first icon; it needs at least one icon under the display, since GetChild(0)
        // requires a child.
        Destroy(livesDisplay.transform.GetChild(0).gameObject);
    }

    public void AddLife()
    {
        GameObject tempLife = Instantiate(lifePrefab);
        tempLife.transform.SetParent(livesDisplay.transform, false);
    }

    //-------------------------
    // SHIELD SYSTEM RELATED
    //-------------------------
	// Function to correct the appearance of the shield bar:
    private void SetShieldBarSprites()
    {
        // Sprites follow child order: the last bar gets sprite 0, the one before it sprite 1, the
        // first bar sprite 3 and every middle bar sprite 2. shieldBarSprites therefore needs four
        // entries, and a single bar counts as the last and gets sprite 0.
        Image[] shieldImages = shieldDisplay.transform.GetComponentsInChildren<Image>();
        if (shieldImages != null)
        {
            for (int i = 0; i < shieldImages.Length; i++)
            {
                if (i == (shieldImages.Length - 1))
                {
                    shieldImages[i].sprite = shieldBarSprites[0];
                }
                else if(i == (shieldImages.Length - 2))
                {
                    shieldImages[i].sprite = shieldBarSprites[1];
                }
                else if (i == 0)
                {
                    shieldImages[i].sprite = shieldBarSprites[3];
                }
                else
                {
                    shieldImages[i].sprite = shieldBarSprites[2];
                }
            }
        }
    }

	// Subtracts from the shield 
    private void SubtractShield(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Taken off the meter at once, since Destroy waits for the end of the frame.
            Transform bar = shieldDisplay.transform.GetChild(0);
            bar.SetParent(null);
            Destroy(bar.gameObject);
        }
        SetShieldBarSprites();
    }

	// Adds to the shield bar
    private void AddShield(int count)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject tempBar = Instantiate(shieldPrefab);
            tempBar.transform.SetParent(shieldDisplay.transform, false);
        }
        SetShieldBarSprites();
    }

	// This is the function to call when setting up the shield bar:
    public void UpdateShieldInfo(int value)
    {
        int barsToAdd = 0;
        int barsToSub = 0;

        // The meter holds one bar more than the value. With 5 bars and a value of 2, 2 < 4, so 5 -
        // 3 = 2 bars are removed, leaving 3. With 3 bars and a value of 6, 6 - 2 = 4 are added,
        // giving 7. A value of 0 removes every bar.
        if (value < (shieldDisplay.transform.childCount - 1))
        {
            if (value == 0)
            {
                barsToSub = shieldDisplay.transform.childCount;
            }
            else
            {
                barsToSub = shieldDisplay.transform.childCount - (value + 1);
            }
        }
        else
        {
            barsToAdd = value - (shieldDisplay.transform.childCount - 1);
        }

        if (barsToSub > 0)
        {
            SubtractShield(barsToSub);
        }
        else if (barsToAdd > 0)
        {
            AddShield(barsToAdd);
        }

        if (value > 0)
        {
            shieldText.text = value.ToString();
            Animator anim = shieldText.GetComponent<Animator>();
            // The "noshield" Animator bool switches the label between its normal and no-shield
            // states, so the text object needs an Animator.
            anim.SetBool("noshield", false);
        }
        else
        {
            shieldText.text = "No Shield";
            Animator anim = shieldText.GetComponent<Animator>();
            anim.SetBool("noshield", true);
        }
    }
}
