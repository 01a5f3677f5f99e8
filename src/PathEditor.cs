/*
 * Lets a designer shape an enemy path by nudging control point objects, with the Catmull-Rom
 * result shown in a LineRenderer and on preview enemies. Paths are saved and loaded as small
 * binary files under Application.dataPath/Paths. The active control point transforms hold the
 * path. CPToArray reads them into the spline, CPFromArray writes loaded or new points back and
 * hides unused ones, and RedrawPath resamples the line. The save and load panels disable both
 * buttons and clear isPathEditable until they are closed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class PathEditor : MonoBehaviour
{
	private LineRenderer pathLine;
	/// <summary>
	/// The same instance is passed to every preview enemy each frame, so updating its points in
	/// RedrawPath also changes their route.
	/// </summary>
	private CatmullRomSpline catRomSpline;

	public Transform[] controlPoints;

	[HideInInspector]
	public GameObject selectedPoint;

	public Button saveButton;
	public Button loadButton;

	public GameObject savePanel;
	public InputField fileNameInputField;

	public GameObject loadPanel;
	public Transform folderContent;
	public GameObject fileButton;
	public InputField fileToLoadInputField;

	public Toggle loopingToggle;

	public bool isPathEditable = true;

	public Text fileName;
	public Text pointName;
	public Text xValue;
	public Text yValue;


	public Enemy[] enemies;
	private void Start()
	{
		pathLine = GetComponent<LineRenderer>();
		catRomSpline = new CatmullRomSpline(CPToArray(), false);
		fileName.text = "newpath.prefab";

	}

	private void Update()
	{
		if (selectedPoint != null)
		{
			pointName.text = selectedPoint.name;
			Vector3 newPos = selectedPoint.transform.position;
			if(Input.GetKeyDown(KeyCode.UpArrow))
			{
				// Each arrow press steps 0.05, rounds to hundredths to drop float error, then
				// snaps to the 0.05 grid. Example: y = 1.02 plus Up gives 1.07, which is 21.4 grid
				// steps, snapped to 21, so y becomes 1.05.
				newPos.y += 0.05f;
				newPos.y = Mathf.Round(newPos.y * 100f) / 100f;
				newPos.y = (float)System.Math.Round(newPos.y * 20d, System.MidpointRounding.AwayFromZero) / 20f;
			}
			if(Input.GetKeyDown(KeyCode.DownArrow))
			{
				newPos.y -= 0.05f;
				newPos.y = Mathf.Round(newPos.y * 100f) / 100f;
				newPos.y = (float)System.Math.Round(newPos.y * 20d, System.MidpointRounding.AwayFromZero) / 20f;
			}
			if(Input.GetKeyDown(KeyCode.RightArrow))
			{
				newPos.x += 0.05f;
				newPos.x = Mathf.Round(newPos.x * 100f) / 100f;
				newPos.x = (float)System.Math.Round(newPos.x * 20d, System.MidpointRounding.AwayFromZero) / 20f;
			}
			if(Input.GetKeyDown(KeyCode.LeftArrow))
			{
				newPos.x -= 0.05f;
				newPos.x = Mathf.Round(newPos.x * 100f) / 100f;
				newPos.x = (float)System.Math.Round(newPos.x * 20d, System.MidpointRounding.AwayFromZero) / 20f;
			}
			if (newPos != selectedPoint.transform.position)
			{
				selectedPoint.transform.position = newPos;
				RedrawPath();
			}
			xValue.text = "X Value: " + selectedPoint.transform.position.x.ToString("#0.00");
			yValue.text = "Y Value: " + selectedPoint.transform.position.y.ToString("#0.00");
		}


		for (int i = 0; i < enemies.Length; i++)
		{
			if(enemies[i].travelTime == 1f)
			{
				enemies[i].Initalize(catRomSpline, 8f, 1);
			}

			enemies[i].UpdatePosition(catRomSpline);
		}
	}

	public void RedrawPath()
	{
		// Pushes the active transforms into the spline first, so the line and the enemies follow
		// the newest positions.
		catRomSpline.SetControlPoints(CPToArray());
		Vector3[] points = catRomSpline.GetSplinePath();
		pathLine.positionCount = points.Length;
		pathLine.SetPositions(points);
	}

	public void SaveButtonPressed()
	{
		isPathEditable = false;
		saveButton.interactable = false;
		loadButton.interactable = false;
		savePanel.SetActive(true);
		fileNameInputField.text = fileName.text;

	}

	public void LoadButtonPressed()
	{
		isPathEditable = false;
		saveButton.interactable = false;
		loadButton.interactable = false;
		foreach (Transform child in folderContent)
		{
			Destroy(child.gameObject);
		}
		// Destroy waits for the end of the frame; detached, the old buttons leave childCount.
		folderContent.DetachChildren();

		char[] seperator = { '\\', '/' };

		// Lists every file in the Paths folder except .meta files. Each label is the text after
		// the last slash of either kind.
		string[] paths = Directory.GetFiles(Application.dataPath + "/Paths/");
		foreach (string s in paths)
		{
			if (!s.EndsWith(".meta"))
			{
				GameObject newFile = Instantiate(fileButton);
				string[] fileText = s.Split(seperator);
				newFile.GetComponentInChildren<Text>().text = fileText[fileText.Length - 1];
				// fileText is declared inside the loop, so each button's listener keeps its own
				// file name.
				newFile.GetComponent<Button>().onClick.AddListener(() => FileButtonPressed(fileText[fileText.Length - 1]));
				newFile.transform.SetParent(folderContent, false);
			}
		}

		RectTransform contentTransform = folderContent.gameObject.GetComponent<RectTransform>();
		if (contentTransform != null)
		{
			// Rows are 30 units tall, so four files make the list 120 high.
			contentTransform.sizeDelta = new Vector2(contentTransform.sizeDelta.x, folderContent.childCount * 30f);
		}

		fileToLoadInputField.text = string.Empty;
		loadPanel.SetActive(true);
	}

	public void ToggleLooping(bool looping)
	{
		catRomSpline.SetLooping(looping);
		RedrawPath();
	}

	public void ToggleMirrored(bool mirrored)
	{
		// The bool is not read. Each call flips the x of every point, active or not, so switching
		// it on and off again restores the path.
		for (int i = 0; i < controlPoints.Length; i++)
		{
			Vector3 pos3 = controlPoints[i].position;
			pos3.x = -pos3.x;
			controlPoints[i].position = pos3;
		}
		catRomSpline.SetControlPoints(CPToArray());
		RedrawPath();
	}

	public void FileNameChanged(string newFileName)
	{
		// Example: 'my path' becomes 'mypath.prefab'.
		newFileName = newFileName.Replace(" ", string.Empty);
		if (!newFileName.EndsWith(".prefab"))
		{
			newFileName += ".prefab";
		}
		fileNameInputField.text = newFileName;
	}

	public void FileButtonPressed(string newText)
	{
		fileToLoadInputField.text = newText;
	}

	public void CloseSavePath()
	{
		savePanel.SetActive(false);
		saveButton.interactable = true;
		loadButton.interactable = true;
		isPathEditable = true;
	}
	public void CloseLoadPath()
	{
		loadPanel.SetActive(false);
		saveButton.interactable = true;
		loadButton.interactable = true;
		isPathEditable = true;
	}
	public void SavePathPrefab()
	{
	}

	public void LoadPathPrefab()
	{
	}

	public void SavePath()
	{
		// Saves the spline's points, which are the active transforms as of the last redraw.
		PathData data = new PathData(catRomSpline.GetControlPoints(), catRomSpline.GetLooping());
		Vector3[] points = data.GetControlPoints();

		// File layout: an Int32 point count, then x, y and z as floats for each point, then the
		// looping bool. LoadPath reads in the same order, so the two must change together.
		// FileMode.Create overwrites an existing file.
		FileStream stream = File.Open(Application.dataPath + "/Paths/" + fileNameInputField.text, FileMode.Create);
		BinaryWriter writer = new BinaryWriter(stream);

		writer.Write(points.Length);
		for (int i = 0; i < points.Length; i++)
		{
			writer.Write(points[i].x);
			writer.Write(points[i].y);
			writer.Write(points[i].z);
		}
		writer.Write(data.isLooping);

		writer.Close();

		fileName.text = fileNameInputField.text;
		CloseSavePath();
	}

	public void LoadPath()
	{
		// A missing file does nothing and leaves the load panel open.
		if (File.Exists(Application.dataPath + "/Paths/" + fileToLoadInputField.text))
		{
			FileStream stream = File.Open(Application.dataPath + "/Paths/" + fileToLoadInputField.text, FileMode.Open);
			BinaryReader reader = new BinaryReader(stream);
			Vector3[] points = new Vector3[reader.ReadInt32()];
			for (int i = 0; i < points.Length; i++)
			{
				points[i] = new Vector3(reader.ReadSingle(), reader.ReadSingle(), reader.ReadSingle());
			}
			PathData data = new PathData(points, reader.ReadBoolean());
			reader.Close();

			// If the file holds more points than there are transforms, CPFromArray only logs an
			// error. The old points then stay, while the looping flag still comes from the file.
			CPFromArray(data.GetControlPoints());
			catRomSpline.SetControlPoints(CPToArray());
			catRomSpline.SetLooping(data.isLooping);
			loopingToggle.isOn = data.isLooping;
			RedrawPath();
			fileName.text = fileToLoadInputField.text;
			CloseLoadPath();
		}
	}

	public void NewPath(int length)
	{
		// Builds a straight line from x = 2.5 to -2.5. The first two and last two points coincide,
		// so the end guides sit on the visible ends, and the rest are evenly spaced. Example:
		// length 7 gives xDis 1.25 and x = 2.5, 2.5, 1.25, 0, -1.25, -2.5, -2.5.
		length = Mathf.Clamp(length, 5, 13);
		Vector3[] path = new Vector3[length];
		float xDis = 5f / (length - 3);
		for (int i = 0; i < length; i++)
		{
			if (i < 2)
			{
				path[i] = new Vector3(2.5f, 1f, -1f);
			}
			else if (i > length - 3)
			{
				path[i] = new Vector3(-2.5f, 1f, -1f);
			}
			else
			{
				path[i] = new Vector3(2.5f - xDis * (i - 1), 1f, -1f);
			}
		}
		CPFromArray(path);
		catRomSpline.SetControlPoints(CPToArray());
		catRomSpline.SetLooping(false);
		loopingToggle.isOn = false;
		RedrawPath();
	}

	public Vector3[] CPToArray()
	{
		// Reads the first CPActiveLength transforms, so it relies on the active points coming
		// first, as CPFromArray leaves them.
		Vector3[] cpArray = new Vector3[CPActiveLength()];
		for (int i = 0; i < CPActiveLength(); i++)
		{
			cpArray[i] = controlPoints[i].position;
		}
		return cpArray;
	}

	public void CPFromArray(Vector3[] cpArray)
	{
		// The transform pool is fixed in size. The first cpArray.Length points are shown and
		// moved, and the rest are hidden.
		if (cpArray.Length <= controlPoints.Length)
		{
			for (int i = 0; i < controlPoints.Length; i++)
			{
				if (i < cpArray.Length)
				{
					controlPoints[i].gameObject.SetActive(true);
					controlPoints[i].position = cpArray[i];
				}
				else
				{
					controlPoints[i].gameObject.SetActive(false);
				}
			}
		}
		else
		{
			Debug.LogError("CPFromArray: Array too large");
		}
	}

	private int CPActiveLength()
	{
		int length = 0;
		foreach (Transform t in controlPoints)
		{
			if (t.gameObject.activeSelf)
			{
				length++;
			}
		}
		return length;
	}
}
