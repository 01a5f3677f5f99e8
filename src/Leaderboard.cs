using System.Collections;
using System.Text;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

//////////////////////////////////////////////////////////////////////
// MAIN LEADERBOARD /////////////////////////////////////////////////
////////////////////////////////////////////////////////////////////
public class Leaderboard : MonoBehaviour
{
    public Transform leaderboard;
    public ScrollRect lbScrollRect;               // Pretty self-explanatory
    public GameObject entryPrefab;

    private LeaderboardEntry[] regularLeaderboard;

    // Use for Initialization
    public void Initialize(int type)
    {
        type = Mathf.Clamp(type, 0, 2);
        // Entries are stored under their ModeType value, and boss rush is ModeType.BOSSRUSH.
        StartCoroutine(RequestLeaderBoard(type == 2 ? (int)ModeType.BOSSRUSH : type, 0));
    }

    private void Update()
    {
        // Get the y value of the controller or dpad
        // Negated so up is positive, matching the D-pad overrides below.
        float YValue = -OuyaSDK.OuyaInput.GetAxisRaw(0, OuyaSDK.OuyaController.AXIS_LS_Y);
        if (OuyaSDK.OuyaInput.GetButton(0, OuyaSDK.OuyaController.BUTTON_DPAD_UP))
        {
            YValue = 1f;
        }
        else if (OuyaSDK.OuyaInput.GetButton(0, OuyaSDK.OuyaController.BUTTON_DPAD_DOWN))
        {
            YValue = -1f;
        }
        // A dead zone, so stick drift below 0.25 does not scroll.
        if (Mathf.Abs(YValue) < 0.25f) { YValue = 0; }

        // For Scrolling the LB when it has enough entries
        float scrollValue = lbScrollRect.verticalNormalizedPosition;
        // At full deflection the list scrolls one full height per second. Up increases the value,
        // and 1 is the top.
        scrollValue += (YValue * Time.deltaTime);

        lbScrollRect.verticalNormalizedPosition = Mathf.Clamp01(scrollValue);
    }
    
//-----------------------------------------------
// Request Leaderboard (PHP)                   |
//-----------------------------------------------
    private IEnumerator RequestLeaderBoard(int type, int count)
    {
        // Clear any existing entries
        ClearLeaderboard();
        
        // Pack the data 
        PostData postData;
        postData.type = type;
        postData.count = count;
        byte[] postBytes = Encoding.UTF8.GetBytes(JsonUtility.ToJson(postData).ToCharArray());

        WWW lbData = new WWW("http://scores.example/bia_requestleaderboard.php", postBytes);
        yield return lbData;
        // The server returns a bare JSON array; it is wrapped as {"Items": [...]} because
        // JsonUtility cannot parse a top-level array.
        string lbDataText = "{\"Items\":" + lbData.text + "}";
        regularLeaderboard = JsonHelper.FromJson<LeaderboardEntry>(lbDataText);

        DisplayLeaderboard(type, false);
    }

    public void MyScoreFilter(int type, bool filter)
    {
        if (regularLeaderboard != null)
        {
            ClearLeaderboard();
            DisplayLeaderboard(type, filter);
        }
    }
    
    // Deletes the entries in the LB
    private void ClearLeaderboard()
    {
        if (leaderboard.childCount > 0)
        {
            // Indexing by position works because Destroy is deferred, so childCount and the
            // indices do not shift during the loop.
            for (int i = 0; i < leaderboard.childCount; i++)
            {
                Destroy(leaderboard.GetChild(i).gameObject);
            }
        }
    }

    // Adds the entries
    private void DisplayLeaderboard(int type, bool my_score = false)
    {
        int entryIndex = 0;

        // Requires a loaded leaderboard; MyScoreFilter checks for null before calling this.
        for (int i = 0; i < regularLeaderboard.Length; i++)
        {
            GameObject entryObject = Instantiate(entryPrefab);
            entryObject.transform.SetParent(leaderboard, false);

            // Every row with the stored username is highlighted, and the scroll target is the last
            // such row.
            if (my_score && (regularLeaderboard[i].username == PlayerPrefs.GetString("username")))
            {
                entryIndex = i;
                Color transparentWhite = new Color(1f, 1f, 1f, 0.5f);
                entryObject.GetComponent<Image>().color = transparentWhite;
            }
            else
            {
                // Each of the entries will use a color
                if (i % 2 == 0)
                {
                    Color myColor = new Color(0.13f, 0.3f, 0.67f, 0.75f);
                    entryObject.GetComponent<Image>().color = myColor;
                }
                else
                {
                    Color myColor = new Color(0.13f, 0.44f, 0.8f, 0.75f);
                    entryObject.GetComponent<Image>().color = myColor;
                }
            }

            TextMeshProUGUI[] objectTexts = entryObject.GetComponentsInChildren<TextMeshProUGUI>();

            // The rank is the position in the returned array, so it relies on the server's
            // ordering.
            objectTexts[0].text = (i + 1) + ".";
            objectTexts[1].text = regularLeaderboard[i].username;
            objectTexts[2].text = regularLeaderboard[i].score.ToString("#,###,000");

            // Display text according to what type the user selects:
            if (type <= 1)
            {
                // Wave 11 is shown as the boss: stage 3, wave 11 reads "3-B", while wave 4 reads
                // "3-4".
                if (regularLeaderboard[i].wave == 11)
                {
                    objectTexts[3].text = regularLeaderboard[i].stage + "-B";
                }
                else
                {
                    objectTexts[3].text = regularLeaderboard[i].stage + "-" + regularLeaderboard[i].wave;
                }
            }
            else
            {
                objectTexts[3].text = regularLeaderboard[i].boss.ToString();
            }
        }

        // If displaying "I was here..." then scroll the LB to it
        if (my_score)
        {
            // Maps a row to a scroll position: row 0 gives 1 (top) and the last row gives 0. Row 3
            // of 11 gives 1 - 3/10 = 0.7. A single row avoids dividing by zero.
            lbScrollRect.verticalNormalizedPosition = (regularLeaderboard.Length > 1)
                ? 1f - Mathf.Clamp01((float)entryIndex / (regularLeaderboard.Length - 1))
                : 1f;
        }
        else
        {
            // Make sure it is scrolled all the way to the top!
            lbScrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
