/*
 * Shows an end-of-run tally and adds a bonus to the game score. Activate stores the run figures,
 * works out the multiplier and bonus once, and hides every row. Update then reveals one row per
 * second from 0.5 s on. At 7.5 s it hands the bonus to Game.IncScore and deactivates the object,
 * which stops Update, so the bonus is added once per activation.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossRushTally : MonoBehaviour
{
    public GameObject scoreObject;
    public Text scoreValue;

    public GameObject perfectsObject;
    public Text perfectsValue;

    public GameObject timeTakenObject;
    public Text timeTakenValue;

    public GameObject multiplierObject;
    public Text multiplierValue;

    public GameObject livesObject;
    public Text livesValue;

    public GameObject bonusObject;
    public Text bonusValue;

    private int score;
    private int perfects;
    private int bonus;

    private int lives;
    private float timeTaken;
    private float multiplier;

    private float timer;

    // Called from another script.
    public void Activate(int s, int p, float tt, int l)
    {
        score = s;
        perfects = p;
        timeTaken = tt;
        lives = l;

        // The multiplier is 1, plus 0.5 per five perfects, plus 0.5 per minute finished under 225
        // seconds, rounded to one decimal by Round. Example: 10 perfects in 165 s gives 1 + 1.0 +
        // 0.5 = 2.5.
        multiplier = Round(1 + (((float)perfects / 5) * 0.5f) + (Mathf.Max(225 - timeTaken, 0) / 60 * 0.5f));
        // Time points (5 per second under 225) and perfect points (100 each) are scaled by the
        // multiplier and rounded to a multiple of 5, then multiplied by lives. With the figures
        // above, (60*5 + 10*100) * 2.5 = 3250, and three lives make 9750.
        bonus = 5 * Mathf.RoundToInt(((((Mathf.Max(225 - timeTaken, 0) * 5) + (perfects * 100)) * multiplier) / 5));
        bonus *= lives;

        timer = 0;

        scoreObject.SetActive(false);
        perfectsObject.SetActive(false);
        timeTakenObject.SetActive(false);
        multiplierObject.SetActive(false);
        livesObject.SetActive(false);
        bonusObject.SetActive(false);
    }

    void Update()
    {
        timer += Time.deltaTime;
        if (timer >= 0.5f)
        {
            scoreObject.SetActive(true);
            scoreValue.text = score.ToString("###,##0'pts.'");
        }
        if (timer >= 1.5f)
        {
            perfectsObject.SetActive(true);
            perfectsValue.text = perfects.ToString("00");
        }
        if (timer >= 2.5f)
        {
            timeTakenObject.SetActive(true);
            timeTakenValue.text = timeTaken.ToString("000.00");
        }
        if (timer >= 3.5f)
        {
            multiplierObject.SetActive(true);
            multiplierValue.text = multiplier.ToString("'x'0.0");
        }
        if (timer >= 4.5f)
        {
            livesObject.SetActive(true);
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

    float Round(float num)
    {
        num = Mathf.RoundToInt(num * 10);
        return (num / 10);
    }
}
