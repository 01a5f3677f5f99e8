/*
 * Scrolls the mesh's main texture diagonally: each frame both UV offsets advance by direction
 * times deltaTime. A direction of 1 moves one full texture repeat per second, and negative values
 * scroll the other way.
 */
using UnityEngine;

public class ScrollUV : MonoBehaviour
{
    private Material material;    
    [Range(-1f, 1f)]
    public float direction;

    private void Start()
    {
        // Renderer.material gives this renderer its own material instance, so the scroll stays
        // local to this object.
        material = GetComponent<MeshRenderer>().material;
    }

    private void Update()
    {
        Vector2 uvOffset = material.mainTextureOffset;
        uvOffset.x += Time.deltaTime * direction;
        uvOffset.y += Time.deltaTime * direction;
        material.mainTextureOffset = uvOffset;
    }
}
