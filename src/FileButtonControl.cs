using UnityEngine;
using UnityEngine.UI;

public class FileButtonControl : MonoBehaviour
{
	private PathEditor pathEditorScript;

	// Use this for initialization
	void Start()
	{
		pathEditorScript = GameObject.FindGameObjectWithTag("Scene Manager").GetComponent<PathEditor>();
	}

	// Update is called once per frame
	void Update()
	{

	}

	void OnMouseDown()
	{
		Debug.Log("OnMouseDown()");
		// Copies the clicked button's label into the path editor's load field.
		pathEditorScript.fileToLoadInputField.text = GetComponentInChildren<Text>().text;
	}
}
