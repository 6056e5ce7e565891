/*
 * Floating UI for one enemy, created and destroyed by EnemyController, which also sets its life
 * bar width. Each frame after movement it follows the enemy's screen position. Damage shows a "-N"
 * label that springs upward and hides after one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyStatusController : MonoBehaviour {
    public EnemyController enemy_controller;
    public RectTransform lifeBar;
    public Text damage_text;

	void Start () {
        damage_text.gameObject.SetActive(false);
	}

    void LateUpdate () {
        // Runs after Update so the label follows the enemy's position after this frame's movement.
        if(enemy_controller != null)
            this.transform.position = Camera.main.WorldToScreenPoint(enemy_controller.gameObject.transform.position);
    }

    public void Damage(int damage) {
        damage_text.text = "-" + damage.ToString();

        StartCoroutine (DamageCoroutine());
    }

    IEnumerator DamageCoroutine() {
        // Resets the start point each time, so repeated hits restart the rise from (30, 10).
        damage_text.GetComponent<RectTransform>().localPosition = new Vector2(30, 10);
        damage_text.gameObject.SetActive(true);
        LeanTween.move(damage_text.GetComponent<RectTransform>(), new Vector2(30, 35), 1f).setEase(LeanTweenType.easeSpring);
        yield return new WaitForSeconds(1f);
        damage_text.gameObject.SetActive(false);
    }
}
