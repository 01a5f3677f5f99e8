/*
 * Plays a hyperspace jump. OnEnable starts a two-second fade-in and speed-up, the effect then
 * holds for 3.5 s, and a second two-second ramp winds it down, swaps the background to the next
 * sprite and deactivates the object, so a later re-enable runs the whole sequence again. The
 * coroutines only set alphaCutoff and offsetSpeed; Update pushes both into the material every
 * frame.
 */
using System.Collections;
using UnityEngine;

public class Hyperspace : MonoBehaviour
{
    public SpriteRenderer backgroundRenderer;
    public Sprite[] backgrounds;
    private int currentIndex;

    private Renderer hyperRenderer;
    private float yOffset;
    private float offsetSpeed;
    private float alphaCutoff;

    private void Awake()
    {
        hyperRenderer = GetComponent<Renderer>();
        currentIndex = 0;
    }

    void OnEnable()
    {
        yOffset = 0;
        offsetSpeed = 0;
        alphaCutoff = 1f;
        StartCoroutine(JumpIntoHyperspace(2f));
    }
    
	// Update is called once per frame
	void Update ()
    {
        // Lowering _Cutoff lets more of the texture pass the alpha test, so the effect appears as
        // the cutoff falls from 1 to 0.
        hyperRenderer.material.SetFloat("_Cutoff", alphaCutoff);
        // offsetSpeed is added per frame and not scaled by time, so at the full 0.25 the texture
        // wraps every four frames.
        yOffset += offsetSpeed;
        if (yOffset >= 1f) { yOffset -= 1f; }
        hyperRenderer.material.mainTextureOffset = new Vector2(0, yOffset);
    }

    private IEnumerator JumpIntoHyperspace(float duration)
    {
        float speed = 1 / duration;
        float percent = 0;

        // Set the throttle to full
        Game.player.SetFullThrottle(true);

        while (percent <= 1f)
        {
            percent += Time.deltaTime * speed;
            alphaCutoff = 1 - percent;
            alphaCutoff = Mathf.Clamp(alphaCutoff, 0f, 1f);
            // percent runs from 0 to just over 1 in about two seconds, taking the cutoff from 1 to
            // 0, the scroll speed up to 0.25 and the background down to y = -0.5.
            offsetSpeed = percent / 4;

            backgroundRenderer.transform.position = new Vector3(0, -(percent / 2), 0.01f);
            yield return null;
        }

        yield return new WaitForSeconds(3.5f);

        // Get ready for transition out of hyperspace
        StartCoroutine(JumpOutofHyperspace(2));
    }

    private IEnumerator JumpOutofHyperspace(float duration)
    {
        float speed = 1 / duration;
        float percent = 0;

        // Incrase the index
        currentIndex++;

        // Change to the next image
        if (currentIndex < backgrounds.Length)
        {
            // Past the last sprite the background stays on the last one while the index keeps
            // growing.
            backgroundRenderer.sprite = backgrounds[currentIndex];
        }
        
        // Set the "Throttle" of the speeder to normal
        Game.player.SetFullThrottle(false);
        
        while (percent <= 1f)
        {
            percent += Time.deltaTime * speed;
            alphaCutoff = percent;
            alphaCutoff = Mathf.Clamp(alphaCutoff, 0f, 1f);
            offsetSpeed = (1f - percent) / 4;

            // The new background starts at y = 0.5 and slides down to 0, so it comes in from above
            // the spot where the old one left off at -0.5.
            backgroundRenderer.transform.position = new Vector3(0, ((1f - percent) / 2), 0.01f);
            yield return null;
        }
        backgroundRenderer.transform.position = new Vector3(0, 0, 0.01f);

        // Lastly set this peace to false
        gameObject.SetActive(false);
    }
}
