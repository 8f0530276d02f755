/*
 * Deforms a two-sided page mesh from a transition value that Book writes each frame. Near 0 the
 * page lies as authored; toward ±1 its vertices swing over along one of three curves chosen by
 * transitionStyle. The back mesh mirrors those positions with flipped normals and winding. A
 * flippable page becomes flipMeNow after timerToFlip seconds, and a page whose transition leaves
 * the update window is hidden after a short real-time delay.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;



public class Page : MonoBehaviour {

    public static Material[] PAGE_MATERIALS = new Material[0];
    
	public enum State {
		offView, inView, flippable, flipMeNow
	}
    
    public enum TransitionStyle
    {
        
        book, calendar, comicStrip
        
    }
    
    
    
    /// <summary>
    /// Book sets this each frame to the book transition minus this page's index: 0 means lying
    /// open, a negative value means still to come, and a positive value means turned.
    /// </summary>
    public float transition;

    
    public float width;
    [Header("References")]
    public MeshFilter meshFilterFront;
    public MeshFilter meshFilterBack;
    
    private Material _pageMaterial;
    private MeshRenderer _meshRenderer;
    
    public bool isFrontPage;
    public Book.State initialBookState;
    public float timerToFlip;
    public TransitionStyle transitionStyle;
    [Header("Comic turn animation parameters")]
    public float moveToLeftAmount = 5;
    public float cornerBending = 0.01f;
    public float pageBending = 0.1f;
    public float transitionMultiplier = 1f;
    /// <summary>
    /// Outside [updateWindowMin, updateWindowMax] the page stops deforming and hides itself.
    /// </summary>
    public float updateWindowMin;
    public float updateWindowMax;
    private float _stateTime;
    private State _state;
    private bool _isLeavingView;
    private Mesh _mesh;
    private Vector3[] _orgVertices;
    private Mesh _meshBack;
    private Vector3[] _vs;
    private Vector3[] _vsB;
    private Vector3[] _nsB;
    
    public State state {
        get { return _state; }
    }

    void Awake()
    {
        // Reading .mesh gives each page its own mesh copy, and MarkDynamic hints at per-frame
        // vertex writes; _orgVertices stays untouched as the base for every deformation.
        _mesh = meshFilterFront.mesh;
        _mesh.MarkDynamic();
        _orgVertices = _mesh.vertices;
        _meshBack = meshFilterBack.mesh;
        _meshBack.MarkDynamic();
        _vs = _mesh.vertices;
        _vsB = _meshBack.vertices;
        _nsB = _meshBack.normals;
        _meshRenderer = GetComponentInChildren<MeshRenderer>();
    }

    public void Init(ComicFrameSO comicFrame)
    {
        _meshRenderer.material.SetTexture("_MainTex", comicFrame.texture);
    }

    void Start()
    {
        ReverseNormalsOfBack();
    }

    void Update()
    {
        _stateTime += Time.deltaTime;
        UpdateState();
        UpdateFlip();
    }

    /// <summary>
    /// Inverts the back mesh's normals and swaps two indices per triangle to reverse the winding,
    /// so the back faces away from the front.
    /// </summary>
    private void ReverseNormalsOfBack()
    {
        for (int i = 0; i < _nsB.Length; i++)
            _nsB[i] = _nsB[i] * -1;
        _meshBack.normals = _nsB;

        for (int m = 0; m < _meshBack.subMeshCount; m++)
        {
            int[] triangles = _meshBack.GetTriangles(m);

            for (int i = 0; i < triangles.Length; i += 3)
            {
                var t = triangles[i];
                triangles[i] = triangles[i + 1];
                triangles[i + 1] = t;
            }

            _meshBack.SetTriangles(triangles, m);
        }
    }

    private void UpdateState()
    {
        // Checks run in order: the flip timer first; then leaving the window starts a single hide
        // coroutine; returning inside cancels it; and an offView page with transition between 0
        // and 1 has its meshes re-enabled.
        if (state == State.flippable && _stateTime > timerToFlip)
        {
			SetState (State.flipMeNow);
        }
        else if (_state != State.offView && (transition > updateWindowMax || transition < updateWindowMin))
        {
            if (!_isLeavingView)
                StartCoroutine(OutOfViewCr());
            _isLeavingView = true;
        }
        else if (_isLeavingView)
        {
            StopAllCoroutines();
            _isLeavingView = false;
        }
        else if (_state == State.offView && transition < 1 && transition > 0)
        {
            ReadyPage(true);
        }
    }

    private void UpdateFlip()
    {
        if (transition > updateWindowMax || transition < updateWindowMin)
        {
            return;
        }

        // left grows while the page is still ahead (negative transition) and right grows as it is
        // turned; each is capped at 1.
        var left = Mathf.Clamp01(-transition);
        var right = Mathf.Clamp01(transition);
        
        for (int i = 0; i < _vs.Length; i++)
        {
            float xOrg;
            Vector3 pos = _vs[i];
            
            
            switch (transitionStyle)
            {
                case TransitionStyle.book:
                    xOrg = _orgVertices[i].x;
                    // Book style hinges on x = 0: a vertex at xOrg swings to -xOrg on a half
                    // circle of radius |xOrg|. With xOrg 2 and left 0.5, x is 0 and the height is
                    // 2.
                    if (xOrg > 0) // x > 0
                    {
                        float x = Mathf.Lerp(xOrg, -xOrg, left);
                        pos = new Vector3(0, _orgVertices[i].y, _orgVertices[i].z)
                                   + new Vector3(x,
                                       Mathf.Sqrt(Mathf.Abs(xOrg * xOrg - x * x)),
                                       0);
                        // A front page hides its right half by collapsing those front vertices to
                        // the origin, while the back copy still gets pos.
                        _vs[i] = isFrontPage ? Vector3.zero : pos;
                    }
                    else if (xOrg < 0) // x < 0
                    {
                        float x = Mathf.Lerp(xOrg, -xOrg, right);
                        pos = new Vector3(0, _orgVertices[i].y, _orgVertices[i].z)
                                   + new Vector3(x,
                                       Mathf.Sqrt(Mathf.Abs(xOrg * xOrg - x * x)),
                                       0);
                        _vs[i] = pos;
                    }
                    break;
                
                case TransitionStyle.calendar:
                    xOrg = _orgVertices[i].z + 5;
                    float progress = right * xOrg * 0.1f;
                    progress -= (_orgVertices[i].x + 5) * 0.01f;
                    progress *= 2;
                    // Mathf.Lerp clamps progress to 0..1, so vertices whose corner term outweighs
                    // the bend stay put; the shift below then moves the whole page by -right along
                    // z.
                    float z = Mathf.Lerp(_orgVertices[i].z, -_orgVertices[i].z - 10, progress);
                    float y = Mathf.Sqrt(Mathf.Abs(xOrg * xOrg - (z + 5) * (z + 5)));
                    pos = new Vector3(_orgVertices[i].x, _orgVertices[i].y, 0)
                                     + new Vector3(0, y, z);

                    pos += Vector3.forward * right * -1;
                    _vs[i] = pos;
                    break;
                 
                case TransitionStyle.comicStrip:
                    xOrg = -_orgVertices[i].x + 5;
                    
                    
                    
                    progress = right;
                    progress *= xOrg * pageBending;
                    // A larger pageBending makes vertices with smaller x lift sooner, and
                    // cornerBending delays vertices with smaller z, so the page peels from one
                    // corner.
                    progress -= (-_orgVertices[i].z + 5) * cornerBending;
                    progress *= transitionMultiplier;
                    
                    float xPos = Mathf.Lerp(_orgVertices[i].x, -_orgVertices[i].x + 5, progress);
                    
                    float yPos = Mathf.Sqrt(Mathf.Abs(xOrg * xOrg - (xPos - 5) * (xPos - 5)));

                    
                    if(transition > 0)
                    {
                        // Turned pages also slide along x by transition squared times
                        // moveToLeftAmount; a transition of 0.5 with the default 5 adds 1.25.
                        xPos += transition * transition * moveToLeftAmount;
                    }
                    
                    pos = new Vector3(0, _orgVertices[i].y, _orgVertices[i].z)
                          + new Vector3(xPos, yPos, 0);
                    _vs[i] = pos;
                    break;
                    
                    

            }
            
			// The back mesh always takes pos, even where the front vertex was collapsed.
			_vsB[i] = pos;
        }
        
        _mesh.vertices = _vs;
        _meshBack.vertices = _vsB;
    }


	public void SetState(State s) {
		_state = s;
		_stateTime = 0;
	}

    public void SetView(bool inView)
	{
		if (inView)
		{
			MyInView();
			switch (initialBookState) {
			case Book.State.inactive:
				SetState (State.inView);
                    break;
			case Book.State.flippable:
				SetState (State.flippable);
                    break;
			case Book.State.flipMeNow:
				SetState (State.flipMeNow);
                    break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}
		else
		{
			StartCoroutine(OutOfViewCr());
		}
    }

	IEnumerator OutOfViewCr()
	{
		// Waits in real time, so hiding proceeds even when timeScale is zero.
		yield return new WaitForSecondsRealtime(0.1f);
		SetState(State.offView);
		ReadyPage(false);
        meshFilterFront.gameObject.SetActive(false);
        meshFilterBack.gameObject.SetActive(false);
	}

	void MyInView()
	{
        meshFilterFront.gameObject.SetActive(true);
        meshFilterBack.gameObject.SetActive(true);
	}

    public void ReadyPage(bool doLoad = true, bool inViewAfterLoad = false)
    {
        meshFilterFront.gameObject.SetActive(doLoad);
        meshFilterBack.gameObject.SetActive(doLoad);

        if (inViewAfterLoad)
        {
            SetView(true);
        }
    }
}
