using UnityEngine;
using UnityEngine.SceneManagement;
using UI = UnityEngine.UI;

public class EndCreditsStickyImage : MonoBehaviour {
    private UI.CanvasScaler _rootScaler;

    private float _rootHalfHeight;

    // Start is called before the first frame update
    void Start() {
        _rootScaler = GetComponentInParent<UI.CanvasScaler>();
        _rootHalfHeight = _rootScaler.referenceResolution.y / 2 * _rootScaler.transform.localScale.y;
    }

    // Update is called once per frame
    void Update() {
        if (transform.position.y > _rootHalfHeight) {
            transform.position = new Vector2(transform.position.x, _rootHalfHeight);
        }
    }
}
