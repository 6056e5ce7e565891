using UnityEngine;

/// <summary>
/// Slides a tutorial hand 10 units left of its starting x and back in a ping-pong loop. The "Hoe"
/// hand turns itself off on enable once the stored hoe level is not "0". The "Wish 1" hand uses a
/// longer tween duration.
/// </summary>
public class HandAnimation : MonoBehaviour {
	
	private float ini_pos_x;
	public string key;
	private float anim_speed = 0.003f;
	private int id_tween;
	
	void Awake() {
		ini_pos_x = GetComponent<RectTransform>().anchoredPosition.x;
		if(key=="Hoe"){
			anim_speed = 0.003f;
		}else if(key=="Wish 1"){
			anim_speed = 0.3f;
		}
	}
	
	void Start() {
		LeanTween.cancel(id_tween);
		id_tween = LeanTween.moveX(GetComponent<RectTransform>(), ini_pos_x - 10, anim_speed).setLoopPingPong().id;
	}
	
	void OnEnable() {
		if(key=="Hoe"){
			if(AppPlayerPrefs.getValue("Hoe_level", AppPlayerPrefs.PARAM_TYPE.INT)!="0"){
				gameObject.SetActive(false);
			}
		}
		
		// Only the wish hand restarts its tween when re-enabled, in place of the one it had.
		if(key=="Wish 1"){
			LeanTween.cancel(id_tween);
			id_tween = LeanTween.moveX(GetComponent<RectTransform>(), ini_pos_x - 10, anim_speed).setLoopPingPong().id;
		}
	}
	
	void Update() {
	
	}
}
