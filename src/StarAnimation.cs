using UnityEngine;

/// <summary>
/// Pulses the star between 1.2 and 0.6 scale while it is active.
/// </summary>
public class StarAnimation : MonoBehaviour {

    Vector3 orig_scale;
    int id_tween;

	// Use this for initialization
	void Awake () {
        orig_scale = transform.localScale;
	}

    void OnEnable()
    {
        gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        id_tween = LeanTween.scale(gameObject, new Vector3(0.6f, 0.6f, 0.6f), 0.5f).setEase(LeanTweenType.easeInOutQuad).setLoopPingPong(-1).id;
    }

    void OnDisable()
    {
        // Cancels this star's pulse only; other tweens run on.
        LeanTween.cancel(id_tween);
    }


}
