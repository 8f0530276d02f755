/*
 * Makes a jump-refresh pickup. When the bubble enters its trigger, it resets the shot manager's
 * jumps, hands itself to the bubble and vanishes for respawnTime seconds. It then comes back with
 * a white highlight flash that fades out.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PowerItem : MonoBehaviour
{
    public float respawnTime;
    public Color particleColor;
    public float gravityScale;

    [Header("References")]
    public SpriteRenderer highlightRenderer;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Bubble"))
        {
            Audio.Event("bub_hit_refresh");
            HapticsManager.instance.Haptic(MyHapticTypes.LightImpact);
            ShotManager.instance.ResetJumps();
            StartCoroutine(DisappearSomeTime());
            Bubble.instance.Pickup(this);
        }
    }

    IEnumerator DisappearSomeTime()
    {
        ParticleManager.instance.Emit(10, transform.position, particleColor);
        // Moves the pickup 100 units aside rather than deactivating it. Deactivating the
        // GameObject would stop this coroutine before the respawn.
        transform.Translate(100f, 0f, 0f);
        yield return new WaitForSeconds(respawnTime);
        // The respawn point is the parent's origin.
        transform.localPosition = Vector3.zero;
        Audio.Event("refresh_respawn");
        highlightRenderer.enabled = true;
        highlightRenderer.color = Color.white;
        var fade = highlightRenderer.DOFade(0f, 0.6f);
        // The highlight is turned off again only once the fade finishes.
        fade.OnComplete(() => highlightRenderer.enabled = false);
    }
}
