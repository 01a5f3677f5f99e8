using UnityEngine;

public class MouseControl : MonoBehaviour
{
    public float zDistance = -1f;

    private Color baseColor = Color.white;
    private Color highlightColor = Color.yellow;
    private Color selectedColor = Color.green;

    private MeshRenderer m_MeshRenderer;
    private PathEditor pathEditorScript;

    // Use this for initialization
    private void Start()
    {
        m_MeshRenderer = GetComponent<MeshRenderer>();
        // Needs an object tagged "Scene Manager" with a PathEditor in the scene at Start;
        // otherwise this throws.
        pathEditorScript = GameObject.FindGameObjectWithTag("Scene Manager").GetComponent<PathEditor>();
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnMouseEnter()
    {
        if (pathEditorScript.isPathEditable)
        {
            m_MeshRenderer.material.color = highlightColor;            
        }
    }

    private void OnMouseExit()
    {
        if (pathEditorScript.isPathEditable)
        {
            // Leaving the selected point keeps it green; only unselected points drop back to
            // white.
            if (pathEditorScript.selectedPoint == gameObject)
            {
                m_MeshRenderer.material.color = selectedColor;
            }
            else
            {
                m_MeshRenderer.material.color = baseColor;
            }
        }
    }

	void OnMouseDown()
    {
        if (pathEditorScript.isPathEditable)
        {
            if (pathEditorScript.selectedPoint != null)
            {
                // Before switching, change the material back to it's base color
                pathEditorScript.selectedPoint.GetComponent<MeshRenderer>().material.color = baseColor;
            }

            pathEditorScript.selectedPoint = gameObject;
            m_MeshRenderer.material.color = selectedColor;            
        }
    }

    void OnMouseDrag()
    {
        if (pathEditorScript.isPathEditable)
        {
            // Using a slightly different formula so that you can move your mouse to other parts of the screen and not lose the placement point of the selected object
            Vector3 mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);

            Vector3 objPosition = Camera.main.ScreenToWorldPoint(mousePosition);
            // The depth is forced to zDistance, so dragging never changes it.
            objPosition.z = zDistance;

            transform.position = objPosition;

            // Redraws after every drag step so the path line follows the moved point.
            pathEditorScript.RedrawPath();
        }
    }
}
