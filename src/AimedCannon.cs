/*
 * Fires a pooled projectile at the player whenever the cooldown has passed. The aim snaps to a
 * straight axis when it is close to horizontal or vertical.
 */
using UnityEngine;

public class AimedCannon : MonoBehaviour
{
    public GameObject projectilePrefab;
    public float coolDown;
    public float force;

    private float _lastShootTime;

    void Update()
    {
        // The last shot time starts at zero, so the first shot comes once game time exceeds the
        // cooldown.
        if (Time.time - _lastShootTime > coolDown)
        {
            var p = SimplePool.Spawn(projectilePrefab, transform.position, Quaternion.identity, false)
                .GetComponent<Projectile>();
            var forceVec = ((Vector2)(Bubble.instance.transform.position - transform.position)).normalized;
            // Snap threshold: aim (0.99, 0.14) gives 0.85, which is above 0.8, so it fires
            // straight right. Aim (0.7, 0.7) gives 0 and stays diagonal.
            if (Mathf.Abs(forceVec.x) - Mathf.Abs(forceVec.y) > .8f)
            {
                forceVec = (Vector2)(Vector2Int.right * (int)Mathf.Sign(forceVec.x));
            }
            else if (Mathf.Abs(forceVec.x) - Mathf.Abs(forceVec.y) < -.8f)
            {
                forceVec = (Vector2)(Vector2Int.up * (int)Mathf.Sign(forceVec.y));
            }
            
            p.GetComponent<Rigidbody2D>().AddForce(force * forceVec, ForceMode2D.Impulse);
            p.Fire();
            _lastShootTime = Time.time;
        }
    }
}
