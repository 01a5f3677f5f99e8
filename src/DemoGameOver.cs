/*
 * Drives the game-over menu: it shows the final score, flashes the title between red and yellow,
 * and after a delay reveals two buttons and selects the first. Selection goes through
 * SetSelectedButton. When the cursor is enabled, that method only records the object; otherwise it
 * sets it on the EventSystem.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;

public class DemoGameOver : MonoBehaviour
{
    public EventSystem eventSystem;
    public TextMeshProUGUI gameOverText;
    public GameObject[] DemoMenuButtons;
    private float flash;
    public TextMeshProUGUI scoreText;
    private GameObject currentSelectedObject;
    private bool firstSelected = false;

    public float waitTime = 1f;


    void Start()
    {
        scoreText.text = "Score: " + Game.score.ToString("#,###,000");
    }

    // Update is called once per frame
    void Update()
    {      
        // waitTime drops a fixed 1/60 per frame, so the default of 1 lasts 60 frames whatever the
        // frame rate.
        if (waitTime > 0f) { waitTime -= 1f / 60f; }
        else if (!DemoMenuButtons[0].activeSelf) { 
            DemoMenuButtons[0].SetActive(true);           
            // Marks this automatic selection so that ButtonSelect skips its sound for it, once.
            firstSelected = true;
            StartCoroutine(SetSelectedButton(DemoMenuButtons[0]));
            DemoMenuButtons[1].SetActive(true);
        }
       

        //Flashing text
        flash += 0.1f;
        // flash advances 0.1 per frame and wraps, so the colour cycles from red to yellow about
        // every 10 frames.
        if (flash > 1)
            flash--;

        gameOverText.color = Color.Lerp(Color.red, Color.yellow, flash);
    }

    public void ButtonEnter(GameObject obj)
    {
        AudioManager.instance.PlaySound2D("select");
        StartCoroutine(SetSelectedButton(obj));
    }

    public void ButtonExit(GameObject obj)
    {
        if (obj == eventSystem.currentSelectedGameObject)
        {
            eventSystem.SetSelectedGameObject(null);
        }
    }

    public void ButtonSelect()
    {
        if (!firstSelected)
        {
            if (!Game.CursorEnabled)
            {
                AudioManager.instance.PlaySound2D("select");
            }
        }
        else
        {
            firstSelected = false;
        }
    }

    public void PlayAgainPressed()
    {
        AudioManager.instance.PlaySound2D("select");
        
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
       
        // Time.timeScale is global and survives scene loads, so it is set back to 1 here.
        Time.timeScale = 1;
    }

    public void QuitPressed()
    {
        AudioManager.instance.PlaySound2D("back");
        SceneManager.LoadScene("Title");
       
        Time.timeScale = 1;
    }

    IEnumerator SetSelectedButton(GameObject obj)
    {
        if (Game.CursorEnabled)
        {
            currentSelectedObject = obj;
        }
        else
        {
            eventSystem.SetSelectedGameObject(null);

            // Clears the selection first and waits out any selection in progress before selecting
            // obj.
            while (eventSystem.alreadySelecting)
            {
                yield return null;
            }
            eventSystem.SetSelectedGameObject(obj);
        }
    }
}
