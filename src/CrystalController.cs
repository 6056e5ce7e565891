/*
 * Shows a crystal model sized by a stored Crystal amount and periodically restarts its effect
 * object. Start reads the saved value once; UpdateCrystal can be called again later with a new
 * amount.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrystalController : MonoBehaviour
{
    public GameObject crystal_model;
    public GameObject effect;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(AutoEffect());
        UpdateCrystal(int.Parse(AppPlayerPrefs.getValue("Crystal",AppPlayerPrefs.PARAM_TYPE.INT)));
    }

    /// <summary>
    /// Runs for the object's lifetime: while the model is visible, the effect is switched off for
    /// one frame and back on, every 30 to 119 seconds since integer Range excludes 120.
    /// </summary>
    IEnumerator AutoEffect()
    {
        while(true)
        {
            if (crystal_model.activeSelf)
            {
                effect.SetActive(false);
                yield return new WaitForEndOfFrame();
                effect.SetActive(true);
            }
            yield return new WaitForSeconds(Random.Range(30,120));
        }
    }

    public void UpdateCrystal(int crystal_value)
    {
        // Only exactly 0 hides the model; any other value, negatives included, shows it at least
        // at the minimum size.
        if (crystal_value == 0)
        {
            crystal_model.SetActive(false);
        }
        else
        {
            crystal_model.SetActive(true);
            // The value is clamped to 20..100, so scale runs from 0.2 to 1; for example 50 gives
            // 0.5.
            float scale = (float)Mathf.Clamp(crystal_value, 20, 100) / 100f;
            crystal_model.transform.localScale = new Vector3(scale,scale,scale);
            // Height rises with scale: 0.4 + 0.6 × 0.5 = 0.7 for a value of 50, and 1.0 at full
            // size.
            crystal_model.transform.localPosition = new Vector3(0f,0.4f + 0.6f * scale, 0f);
        }
    }
}
