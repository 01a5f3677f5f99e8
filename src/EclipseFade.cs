/*
 * Fades the sprite's alpha from opaque to clear and back forever. Each fade lasts duration
 * seconds, and FadeOut and FadeIn start each other in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EclipseFade : MonoBehaviour
{
    private SpriteRenderer background; 

    [Range(0f, 5f)]
    public float duration;

    void Start()
    {
        background = GetComponent<SpriteRenderer>();
        StartCoroutine(FadeOut(duration));
    }

    IEnumerator FadeOut(float time)
    {
        // With duration 0 the speed is infinite, so each fade completes on its first frame with a
        // nonzero deltaTime.
        float fadeSpeed = 1 / (time);
        float percent = 0;

        while (percent <= 1)
        {
            percent += Time.deltaTime * fadeSpeed;
            background.color = Color.Lerp(Color.white, new Color(1f, 1f, 1f, 0f), percent);
            yield return null;
        }
        StartCoroutine(FadeIn(duration));
    }

    IEnumerator FadeIn(float time)
    {
        float fadeSpeed = 1 / (time);
        float percent = 0;

        while (percent <= 1)
        {
            percent += Time.deltaTime * fadeSpeed;
            background.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), Color.white, percent);
            yield return null;
        }
        StartCoroutine(FadeOut(duration));
    }
}
