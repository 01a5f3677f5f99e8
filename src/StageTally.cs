/*
 * End-of-stage tally panel: Activate computes the multiplier and bonus from the stage's stats and
 * hides every row. Update then reveals score, kills, perfects, multiplier, lives and bonus one
 * second apart, starting at 0.5 s. At 7.5 s it adds the bonus to the game score and deactivates
 * itself, which stops Update, so the bonus is added once.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageTally : MonoBehaviour
{
	public GameObject scoreObject, killsObject, perfectsObject, multiplierObject, livesObject, bonusObject;
	public Text scoreValue, killsValue, perfectsValue, multiplierValue, livesValue, bonusValue;
    private int score, kills, perfects, bonus, lives;
    private float multiplier, timer;

    public void Activate(int s, int k, int p, int m, int l)
    {
        score = s;
        kills = k;
        perfects = p;
        // Each perfect adds 0.05 and each kill 0.01 before rounding to a tenth; for example k=20,
        // p=4, m=1 gives 1 + 0.2 + 0.2 = 1.4.
        multiplier = Round(1f + (perfects / 10f * 0.5f) + (kills / 50f * 0.5f));
        multiplier *= m;
        lives = l;
        // The base is 10 per kill and 50 per perfect, times the multiplier, rounded to a multiple
        // of 5, then times lives: 400 * 1.4 = 560, and with 2 lives the bonus is 1120. Zero lives
        // gives no bonus.
        bonus = 5 * Mathf.RoundToInt((kills * 10 + perfects * 50) * multiplier / 5f);
        bonus *= lives;

        timer = 0f;

        scoreObject.SetActive(false);
        killsObject.SetActive(false);
        perfectsObject.SetActive(false);
        multiplierObject.SetActive(false);
        livesObject.SetActive(false);
        bonusObject.SetActive(false);
    }

    public void Update()
    {
        timer += Time.deltaTime;

        if (timer >= 0.5f)
        {
            scoreObject.SetActive(true);
            // Shows e.g. 12345 as 12,345pts.
            scoreValue.text = score.ToString("###,##0'pts.'");
        }
        if (timer >= 1.5f)
        {
            killsObject.SetActive(true);
            killsValue.text = kills.ToString("00");
        }
        if (timer >= 2.5f)
        {
            perfectsObject.SetActive(true);
            perfectsValue.text = perfects.ToString("00");
        }
        if (timer >= 3.5f)
        {
            multiplierObject.SetActive(true);
            multiplierValue.text = multiplier.ToString("'x'0.0");
        }
        if (timer >= 4.5f)
        {
            livesObject.SetActive(true);
            // Lives use the multiplier's format, so 2 shows as x2.0.
            livesValue.text = lives.ToString("'x'0.0");
        }        
        if (timer >= 5.5f)
        {
            bonusObject.SetActive(true);
            bonusValue.text = bonus.ToString("##,##0");
        }
        if (timer >= 7.5f)
        {
            Game.IncScore(bonus);
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Rounds to one decimal, e.g. 1.46 becomes 1.5.
    /// </summary>
    private float Round(float num)
    {
        num = Mathf.RoundToInt(num * 10);
        return num / 10f;
    }
}
