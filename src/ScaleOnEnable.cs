/*
 * On every enable, snaps the object to zero scale and tweens it back to its Awake scale in 0.5 s.
 */
using UnityEngine;

public class ScaleOnEnable : MonoBehaviour
{
    Vector3 orig_scale;
    // Use this for initialization
    void Awake()
    {
        orig_scale = transform.localScale;
    }

    void OnEnable()
    {
        gameObject.transform.localScale = new Vector3(0, 0, 0);
        LeanTween.scale(gameObject, orig_scale, 0.5f).setEase(LeanTweenType.easeInOutQuad);
    }
}
