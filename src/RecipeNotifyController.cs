/*
 * Slides a "recipe unlocked" panel in from x 300 to (57,100), holds it two seconds and slides it
 * back. The b_notify flag queues requests: each waitForNotify polls every frame until the flag is
 * clear, then hideNotify sets it for the whole show.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class RecipeNotifyController : MonoBehaviour
{
	public Image icon;
	public Text notify_text;
	public RectTransform notify_panel;

	private Vector2 orig_position;
	private Vector2 dest_position = new Vector2(57,100);
	private bool b_notify;	//para evitar q se muestren al mismo tiempo varios

	// Use this for initialization
	void Awake ()
	{
		orig_position = new Vector2 (300, 100);
		notify_panel.anchoredPosition = orig_position;
		
	}
	
	public void showNotify(string key) {
		StartCoroutine (waitForNotify (key));
		// The text is set at once, even while an earlier notice is still on screen.
		notify_text.text = Language.Get("unlocked_recipe", "General");
	}

	IEnumerator waitForNotify(string key) {
			
		while (b_notify) {
						yield return new WaitForEndOfFrame ();
				}
				StartCoroutine (hideNotify (key));
				
		}

	IEnumerator hideNotify(string key)
	{
		b_notify = true;

		icon.sprite = MainActivity.getInstance ().main_GUI.getIcon (key);
		notify_panel.anchoredPosition = orig_position;
		LeanTween.move(notify_panel, dest_position, 0.7f).setEase(LeanTweenType.easeInOutQuad);
		
		yield return new WaitForSeconds (2);
		
		LeanTween.move(notify_panel, orig_position, 0.5f).setEase(LeanTweenType.easeInOutQuad);
		// The extra second lets the 0.5 s slide-out finish before the next notice may start.
		yield return new WaitForSeconds (1);
		b_notify = false;
		
	}
	
}
