/*
 * Runs the pause menu from controller 0. The stick or d-pad moves a selection index through
 * menuButtons, row 1 adjusts the master volume slider, and the O button resumes the game or quits
 * to the Title scene. Every selection change goes through SetSelectedButton, and closing the menu
 * waits for the end of the frame before hiding it and restoring Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static OuyaSDK;

public class PauseMenu : MonoBehaviour
{
	public EventSystem eventSystem;

	public GameObject[] menuButtons;

	public TextMeshProUGUI masterText;
	public Slider masterSlider;
	private bool volumeCheck;

	public TextMeshProUGUI versionNumber;
	public TextMeshProUGUI trialText;

	private GameObject currentSelectedObject;

	private bool firstSelected;

	private int menuIndex;
	private float prevYValue;
	private float prevXValue;

	private void Start()
	{
		// volumeCheck stays false while the slider is set, so ChangeMasterVolume plays no select
		// sound during setup.
		volumeCheck = false;
		// The display is in tenths of masterVolume, e.g. 0.7 shows as 07.
		masterText.text = "Master Volume: " + Mathf.RoundToInt(AudioManager.instance.masterVolume * 10f).ToString("00");
		masterSlider.value = Mathf.RoundToInt(AudioManager.instance.masterVolume * 10f);
		volumeCheck = true;

		versionNumber.text = "v" + Application.version;
	}

	private void OnEnable()
	{
		if(trialText != null)
		{
			trialText.gameObject.SetActive(!(PlayerPrefs.GetInt("purchased", 0) == 1));
		}

		menuIndex = 0;
		// This suppresses the select sound for the first, automatic selection.
		firstSelected = true;
		StartCoroutine(SetSelectedButton(menuButtons[menuIndex]));
	}

	private void OnDisable()
	{

	}

	private void Update()
	{
		// Stick Y is negated so that up is positive, and a held d-pad direction overrides it.
		float yValue = -OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_Y);

		if (OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_UP))
		{
			yValue = 1f;
		}else if(OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_DOWN))
		{
			yValue = -1f;
		}

		// The index moves only when the value crosses 0.5 since the last frame, so a held stick
		// steps once. The index is clamped at both ends.
		if(yValue < -0.5f && prevYValue > -0.5f)
		{
			menuIndex++;
			if(menuIndex >= menuButtons.Length)
			{
				menuIndex = menuButtons.Length - 1;
			}else{
				StartCoroutine(SetSelectedButton(menuButtons[menuIndex]));
			}
		}else if(yValue > 0.5f && prevYValue < 0.5f){
			menuIndex--;
			if(menuIndex < 0)
			{
				menuIndex = 0;
			}else{
				StartCoroutine(SetSelectedButton(menuButtons[menuIndex]));
			}
		}

		prevYValue = yValue;

		// prevXValue only updates while row 1 is selected.
		if(menuIndex == 1)
		{
			float xValue = OuyaInput.GetAxisRaw(0, OuyaController.AXIS_LS_X);

			if(OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_RIGHT))
			{
				xValue = 1f;
			}else if(OuyaInput.GetButton(0, OuyaController.BUTTON_DPAD_LEFT))
			{
				xValue = -1f;
			}

			if(xValue < -0.5f && prevXValue > -0.5f)
			{
				masterSlider.value--;
			}else if(xValue > 0.5f && prevXValue < 0.5f){
				masterSlider.value++;
			}

			prevXValue = xValue;
		}


		bool isPressed = OuyaInput.GetButtonDown(0, OuyaController.BUTTON_O);

		if(isPressed)
		{
			switch(menuIndex)
			{
				case 0: ResumeGamePressed();
				break;

				case 2: QuitGamePressed();
				break;

				default:
				break;
			}
		}

		masterText.text = "Master Volume: " + Mathf.RoundToInt(AudioManager.instance.masterVolume * 10f).ToString("00");
	}

	public void ButtonEnter(GameObject obj)
	{
		AudioManager.instance.PlaySound2D("select");
		StartCoroutine(SetSelectedButton(obj));
	}

	public void ButtonExit(GameObject obj)
	{
		// The selection is cleared only when the pointer leaves the object that is selected.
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

	public void ResumeGamePressed()
	{
		AudioManager.instance.PlaySound2D("pick");
		Cursor.visible = false;
		StartCoroutine(UnPause());
	}

	public void QuitGamePressed()
	{
		AudioManager.instance.PlaySound2D("back");
		SceneManager.LoadScene("Title");
		StartCoroutine(UnPause());
	}

	private IEnumerator UnPause()
	{
		// WaitForEndOfFrame still fires while timeScale is 0, so the menu closes and time resumes
		// after this frame.
		yield return new WaitForEndOfFrame();
		this.gameObject.SetActive(false);
		Time.timeScale = 1f;
	}

	private IEnumerator SetSelectedButton(GameObject obj)
	{
		// With the cursor in use, the object is only recorded. Otherwise the selection is cleared
		// and set again after the frame ends, so the EventSystem registers the change.
		if (Game.CursorEnabled)
		{
			currentSelectedObject = obj;
		}
		else
		{
			eventSystem.SetSelectedGameObject(null);
			yield return new WaitForEndOfFrame();
			eventSystem.SetSelectedGameObject(obj);
		}
	}

	public void ChangeMasterVolume(float value)
	{
		if (volumeCheck)
		{
			AudioManager.instance.PlaySound2D("select");
		}
		AudioManager.instance.SetMasterVolume(value);
	}
}
