/*
 * Runs a timing minigame. On show it reads the stored rod level to set the hook's sweep time and
 * the width of a target zone, then puts the zone at a random point on a 300-unit bar. After one
 * frame it tweens the hook back and forth across the bar, and Update lights a border while the
 * hook overlaps the zone, with 10 units of slack on each side. A press cancels the tween and shows
 * the capture panel on a hit; a miss, or a tween that runs out, goes through EndFish to the lake
 * controller. World events stay locked while the screen is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FishingGUI : Gui {
	
	public RectTransform fish_hook;
	public RectTransform fish_zone;
	
	public GameObject border;
	public GameObject capture_panel;
	
	public LakeController lake_controller;
	
	public FishController Fish;
	
	public Button fish_btn;
	
	public Text capture_text;
	public Text fish_counter;
	
	private float fish_time = 2;
	
	private int id_tween;
	
	public void show() {
		base.show ();
		// Stops a pending fishBarStart or endFishAnim from an earlier round, so an old round can't
		// report to the lake controller after this one starts.
		StopAllCoroutines();
		StartFish ();
		capture_panel.SetActive(false);
		fish_btn.interactable = true;
		MainActivity.getInstance().b_events_locked=true;
		
		Analytics.GetInstance().SendScreen("Fishing");
	}
	
	public void hide() {
			MainActivity.getInstance().b_events_locked=false;
			base.hide ();
	}
	
	void Awake() {
		hide();
	}
	
	public void StartFish() {
		// A rod level outside 1 to 4 leaves fish_time and the zone width as they were from the
		// last round or from the defaults.
		if(int.Parse(AppPlayerPrefs.getValue( "Fishing_Rod_level" , AppPlayerPrefs.PARAM_TYPE.INT))==1){
			fish_time = 1;
			fish_zone.sizeDelta = new Vector2(40, 20);
		}else if(int.Parse(AppPlayerPrefs.getValue( "Fishing_Rod_level" , AppPlayerPrefs.PARAM_TYPE.INT))==2){
			fish_time = 1.5f;
			fish_zone.sizeDelta = new Vector2(50, 20);
		}else if(int.Parse(AppPlayerPrefs.getValue( "Fishing_Rod_level" , AppPlayerPrefs.PARAM_TYPE.INT))==3){
			fish_time = 2;
			fish_zone.sizeDelta = new Vector2(60, 20);
		}else if(int.Parse(AppPlayerPrefs.getValue( "Fishing_Rod_level" , AppPlayerPrefs.PARAM_TYPE.INT))==4){
			fish_time = 2;
			fish_zone.sizeDelta = new Vector2(80, 20);
		}
		// Random.Range with ints gives 1 to 99. At rod level 3 the zone is 60 wide, so r = 50 puts
		// its left edge at 0.5 * 240 = 120, and the zone always stays inside the bar.
		fish_zone.anchoredPosition = new Vector2((Random.Range(1,100)/100f)*(300-fish_zone.sizeDelta.x),0);
		fish_hook.anchoredPosition = new Vector2(0,0);
		StartCoroutine( fishBarStart() );
	}
	
	IEnumerator fishBarStart() {
		yield return new WaitForEndOfFrame ();
		// The id is kept so onFishAction can cancel this tween. If the loops finish without a
		// press, EndFish runs while the capture panel is still hidden, which counts as a miss.
		id_tween = LeanTween.move(fish_hook, new Vector2(300,0), fish_time).setEase(LeanTweenType.easeOutSine).setLoopPingPong(5).setOnComplete( EndFish ).uniqueId;
	}
	
	public void EndFish() {
		// The capture panel is active only after a hit in onFishAction, so it serves as the catch
		// flag.
		if(capture_panel.activeSelf){
			lake_controller.EndFishing(true);
		}else{
			StartCoroutine( endFishAnim() );
		}
	}
	
	IEnumerator endFishAnim() {
		Fish.continueAnim();
		yield return new WaitForSeconds(2);
		lake_controller.EndFishing(false);
	}
	
	void Update() {
		if(is_visible){
			// For a zone at x 120 and 60 wide, the border lights while the hook is between 110 and
			// 190. onFishAction uses the same test.
			if( fish_hook.anchoredPosition.x+10 >= fish_zone.anchoredPosition.x ) {
				if( fish_hook.anchoredPosition.x-10 <= fish_zone.anchoredPosition.x+fish_zone.sizeDelta.x ) {
					border.SetActive(true);
					return;
				}
			}
			border.SetActive(false);
		}
	}
	
	public void onFishAction() {
		LeanTween.pause(id_tween);
		LeanTween.cancel(id_tween);
		fish_btn.interactable = false;
		
		SoundManagerActivity.getInstance().StopSound(SoundManagerActivity.fishing,true);
		if( fish_hook.anchoredPosition.x+10 >= fish_zone.anchoredPosition.x ) {
			if( fish_hook.anchoredPosition.x-10 <= fish_zone.anchoredPosition.x+fish_zone.sizeDelta.x ) {
				capture_panel.SetActive(true);
				
				WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,12,1);
				
				// Only a level 4 rod gives two fish.
				if(int.Parse(AppPlayerPrefs.getValue( "Fishing_Rod_level" , AppPlayerPrefs.PARAM_TYPE.INT))==4){
					fish_counter.text = "2";
					capture_text.text = Language.Get( "fishing_result2" , "Actions" );
				}else{
					fish_counter.text = "1";
					capture_text.text = Language.Get( "fishing_result1" , "Actions" );
				}
				
				
				SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert,0f,false,0.3f);
				return;
			}
		}
		EndFish();
	}
	
}
