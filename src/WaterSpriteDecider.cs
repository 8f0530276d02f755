/*
 * When the SBlock's late section-ready event fires, probes for colliders on `checkLayer` one step
 * along the object's own up, right, down and left axes, and stores which neighbours are present.
 */
using UnityEngine;

public class WaterSpriteDecider : MonoBehaviour
{
	public LayerMask checkLayer;
	public float checkLengthSides = 1;
	
	[Header("Assets")]
	public Sprite regularSprite;
	public Sprite cornerSprite;
	public Sprite uSprite;
	public Sprite singleSprite;

	[Header("References")]
	public SpriteRenderer fullSpriteRenderer;

	private bool _up;
	private bool _right;
	private bool _down;
	private bool _left;

	private SBlock _sBlock;

	private void Awake()
	{
		// The SBlock is taken from this object if present, otherwise from a parent.
		_sBlock = GetComponent<SBlock>();
		if(!_sBlock)
		{
			_sBlock = GetComponentInParent<SBlock>();
		}

		_sBlock.OnSectionReadyLate += OnReadyLate;
	}

	private void OnReadyLate()
	{
		// The probes follow the object's rotated axes, so "up" means its local up and not world
		// up.
		Collider2D up = Physics2D.OverlapPoint(transform.position + transform.up * checkLengthSides, checkLayer);
		Collider2D right = Physics2D.OverlapPoint(transform.position + transform.right * checkLengthSides, checkLayer);
		Collider2D down = Physics2D.OverlapPoint(transform.position - transform.up * checkLengthSides, checkLayer);
		Collider2D left = Physics2D.OverlapPoint(transform.position - transform.right * checkLengthSides, checkLayer);

		// The Unity object-to-bool conversion makes each flag true only when a collider was found.
		_up = up;
		_right = right;
		_down = down;
		_left = left;
	}

	private void SetFull(bool isFullTile)
	{
	}
}
