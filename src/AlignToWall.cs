/*
 * Turns this block to sit against an adjacent ground cell. It re-aligns when enabled and when its
 * section becomes ready or resets.
 */
using UnityEngine;

public class AlignToWall : MonoBehaviour
{
    public LayerMask groundLayer;
    public LayerMask otherAlignedLayer;

    private void Awake()
    {
        GetComponent<SBlock>().OnSectionReady += Align;
        GetComponent<SBlock>().OnSectionReset += Align;
    }

    private void OnEnable()
    {
        Align();
    }

    private void Align()
    {
        var checkDir = Vector2.up;
        var backupDir = Vector2.up;
        // Checks one unit away in each direction in turn, rotating 90 degrees each step: up, left,
        // down, right.
        for (int i = 0; i < 4; i++)
        {
            var groundCheck = Physics2D.OverlapPoint(
                (Vector2) transform.position + checkDir, groundLayer);
            if (groundCheck)
            {
                var alignedCheck = Physics2D.OverlapPoint(
                    (Vector2) transform.position - checkDir, otherAlignedLayer);
                if (!alignedCheck)
                {
                    // Takes the first ground side whose opposite side has no other aligned object,
                    // pointing the block's up away from the ground.
                    transform.up = -checkDir;
                    return;
                }
                else
                {
                    // Records the ground side whose opposite is taken, used if no free side is
                    // found. With no ground at all, up stays world up.
                    backupDir = -checkDir;
                }
            }
            
            checkDir = Quaternion.AngleAxis(90, Vector3.forward) * checkDir;
        }

        transform.up = backupDir;
    }
}
