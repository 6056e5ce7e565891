/*
 * Each enable zeroes the scale, then LeanTween grows it to full size over 0.3 seconds, easing out.
 */
using UnityEngine;

public class ScaleAnimation : MonoBehaviour
{
    public ScaleAnimation()
    { 

    }

    void OnEnable()
    {

        gameObject.transform.localScale = new Vector3(0f, 0f, 0f);

        LeanTween.scale(gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeOutCubic);

    }
}
