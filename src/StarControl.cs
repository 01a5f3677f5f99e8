/*
 * Scrolling starfield: Start spawns starCount star sprites under this object at random spots, with
 * sizes 2 to 5 and matching alpha. Update moves each star down by its size in pixels per frame and
 * sideways against the player's deltaX, recycling stars that fall below y -3 to the top.
 */
using UnityEngine;

public class StarControl : MonoBehaviour
{
    public int starCount = 100;
    public Transform starObject;

    private Transform[] stars;

    private void Start()
    {
        stars = new Transform[starCount];
        for (int i = 0; i < starCount; i++)
        {
            stars[i] = Instantiate(starObject);
            stars[i].position = new Vector3(Random.Range(-2f, 2f), Random.Range(-3f, 3f));
            // Integer Random.Range excludes the top, so scale is 2 to 5; alpha is 1 - scale * 0.2,
            // e.g. 0.6 at 2 and 0.2 at 4, so bigger stars are fainter.
            stars[i].localScale = Vector3.one * Random.Range(2, 6);

            stars[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f - stars[i].localScale.x * 0.2f);

            // Passing false keeps the values as local ones, so the random positions become offsets
            // from this object.
            stars[i].SetParent(transform, false);
        }
    }

    private void Update()
    {
        for (int i = 0; i < starCount; i++)
        {
            // Larger stars fall faster, which gives the field depth.
            Vector3 move = new Vector3(0f, stars[i].localScale.x / Game.pixelsPerUnit);
            if (Game.player != null)
            {
                // The sideways shift scales with both the player's step and the star's fall speed
                // and is subtracted below, so stars slide opposite the ship.
                move.x = (Game.player.deltaX * move.y) * 2f;
            }
            else
            {
                move.x = 0;
            }

            stars[i].position = stars[i].position - move * Time.timeScale;

            if (stars[i].position.y < -3f)
            {
                // A star is respawned 6 units above this object's y with a fresh size and alpha.
                stars[i].position = new Vector3(Random.Range(-2f, 2f), transform.position.y + 6f);
                stars[i].localScale = Vector3.one * Random.Range(2, 6);
                stars[i].GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f - stars[i].localScale.x * 0.2f);
            }
        }
    }
}
