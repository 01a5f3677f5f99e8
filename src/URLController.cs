/*
 * Underlines its text label in OnEnter, restores the normal style in OnExit, and opens urlValue
 * through Application.OpenURL in OpenLink.
 */
using UnityEngine;
using TMPro;

[RequireComponent (typeof(TextMeshProUGUI))]
public class URLController : MonoBehaviour {

    public string urlValue;

    TextMeshProUGUI urlText;

    // Use this for initialization
    void Start () {

        urlText = GetComponent<TextMeshProUGUI>();

    }

    public void OnEnter()
    {
        urlText.fontStyle = FontStyles.Underline;
    }

    public void OnExit()
    {
        urlText.fontStyle = FontStyles.Normal;
    }

    public void OpenLink()
    {
        Application.OpenURL(urlValue);
    }
}
