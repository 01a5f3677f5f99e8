/*
 * A player shot that climbs speed pixels per frame, scaled by timeScale, and removes itself with
 * DestroyShot once its bottom edge passes y 3 or when something it hits calls DestroyShot.
 */
using UnityEngine;

public class ShotController : MonoBehaviour
{
    public event System.Action OnDeath;
    public ParticleSystem hitPrefab;    
    public float speed = 10f;
    
    private SpriteRenderer p_SpriteRenderer;
    private Vector3 halfSize;
    private float p_PixelsPerUnit;
    
    private void Start()
    {
        p_SpriteRenderer = GetComponent<SpriteRenderer>();
        halfSize = p_SpriteRenderer.bounds.extents;
        p_PixelsPerUnit = p_SpriteRenderer.sprite.pixelsPerUnit;
    }

    private void Update()
    {
        Vector3 move = Vector3.up * speed / p_PixelsPerUnit;
        transform.position = transform.position + move * Time.timeScale;
        if (transform.position.y - halfSize.y > 3f)
        {
            DestroyShot();
        }
    }

    /// <summary>
    /// Fires OnDeath first so Player's shot count drops, then leaves a hit effect that is removed
    /// after 0.5 s, even when the shot has only left the top of the screen.
    /// </summary>
    public void DestroyShot()
    {
        if (OnDeath != null)
        {
            OnDeath();
        }

        GameObject hitObj = Instantiate(hitPrefab, transform.position, transform.rotation).gameObject;
        Destroy(hitObj, 0.5f);
        Destroy(gameObject);
    }
}
