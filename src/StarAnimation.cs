using UnityEngine;

/// <summary>
/// Pulses the star between 1.2 and 0.6 scale while it is active.
/// </summary>
public class StarAnimation : MonoBehaviour {

    Vector3 orig_scale;

	// Use this for initialization
	void Awake () {
        orig_scale = transform.localScale;
	}

    void OnEnable()
    {
        gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        LeanTween.scale(gameObject, new Vector3(0.6f, 0.6f, 0.6f), 0.5f).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong(-1);
    }

    void OnDisable()
    {
        // This cancels every LeanTween tween in the scene, not only this star's.
        LeanTween.cancelAll();
    }


}
