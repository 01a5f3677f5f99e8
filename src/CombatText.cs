/*
 * Floating combat text that sets its label and animation type, and destroys itself after the
 * length of the clip playing on animator layer 0 when it starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class CombatText : MonoBehaviour
{
    public Text combatText;

    private void Start()
    {
        AnimatorClipInfo clipInfo = combatText.GetComponent<Animator>().GetCurrentAnimatorClipInfo(0)[0];
        Destroy(this.gameObject, clipInfo.clip.length);
    }

    public void SetText(string t)
    {
        combatText.text = t;
    }

    //Type 0 scores, type 1 perfect strings, type 2 retry text, type 3 win text
    public void SetText(string t, int type)
    {
        combatText.text = t;
        combatText.GetComponent<Animator>().SetInteger("Type", type);
    }
}
