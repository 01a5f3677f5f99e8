using UnityEngine;

/// <summary>
/// Draws its effect toward targetPosition each frame.
/// </summary>
public class ParticleSeek : MonoBehaviour
{
    public Vector3 targetPosition;
    public float seekSpeed = 4f;

    private void Update()
    {
        transform.position = Vector3.Lerp(transform.position, targetPosition, seekSpeed * Time.deltaTime);
    }
}
