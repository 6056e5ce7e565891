using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Main HUD. Selecting the character shows the tool, status-bar and wishes controls, and updateTool
/// shows the plant, build or spell button that matches tool_selected. LockCharacter runs a
/// countdown overlay during timed actions; BreakAction and EndAction cut it short by forcing the
/// shared ini_time to -100, which also makes the countdown select the character again.
/// TypeTextMessage types a message letter by letter into a dialog that slides in and fades, and
/// holds back a different message until the current one is done. showCounter queues item pop-ups
/// through element_counter.
/// </summary>
public class MainGUI : Gui {
	
	public GameObject Tool_btn;
	public GameObject Character_btn;
	public GameObject TreeSeed_btn;
	public GameObject Build_btn;
	public GameObject Magic_btn;
	public GameObject Character_dialog;
	public GameObject character_icon_dialog;
	public GameObject character_state;
	public GameObject status_bars;
	public GameObject break_action_Btn;
	public GameObject end_action_Btn;
	public GameObject wishes_Btn;
	public GameObject lock_character;
	public GameObject wish_star;
	public GameObject tuto_wish_hand;
	public GameObject tuto_plant_hand;
	public GameObject star_level;
	
	public Image tool;
	public Image PV_bar;
	public Image PM_bar;
	public Image Exp_bar;
	public Image Arco_emotion_icon;
	public Image spell_icon;
	public Image reward_advice_icon;
	
	public Text reward_advice_quantity;
	public Text Dialog_text;
	public Text Level_counter;
	public Text character_lock_counter;
	public Text text_magic_btn;
	public Text text_plant_btn;
	public Text text_build_btn;
	public Text text_wishes_btn;
	
	public CanvasGroup box_dialog;
	
	public Sprite[] Arco_emotions = new Sprite[3];
	public Sprite[] tool_sprites = new Sprite[4];
	public Sprite[] spell_sprites = new Sprite[4];
	
	public ElementCounterAnim element_counter;
	
	private float ini_time;
	
	public Sprite[] Merchant_sprites;
	public Sprite[] icon_sprites = new Sprite[0];
	public Sprite[] book_sprites = new Sprite[0];
	
	private string text_for_type = string.Empty;
	
	private bool b_typing_text;
	
	public void show() {
		base.show ();
		
		hideCharacterGUI();
		TreeSeed_btn. SetActive(false);
		Build_btn.SetActive(false);
		Magic_btn.SetActive(false);
		break_action_Btn.SetActive(false);
		end_action_Btn.SetActive(false);
		Character_dialog.SetActive(false);
		status_bars.SetActive(false);
		lock_character.SetActive(false);
		wish_star.SetActive(false);
		tuto_wish_hand.SetActive(false);
		tuto_plant_hand.SetActive(false);
		
		LocalizateTexts();
		updateCharacterStatus();
	}
	
	public void LocalizateTexts() {
		text_wishes_btn.text = Language.Get("Wishes", "General").ToUpper();
	}
	
	public void hide() {
		base.hide();
	}
	
	void Awake() {
		// Calling show here starts the HUD visible with the character controls collapsed.
		show();
	}
	
	public void showCharacterGUI() {
		Tool_btn.SetActive(true);
		Character_btn.SetActive(false);
		character_state.transform.localScale = new Vector3(1,1,1);
		status_bars.SetActive(true);
		wishes_Btn.SetActive(true);
		updateTool();
	}
	
	public void hideCharacterGUI() {
		Tool_btn.SetActive(false);
		status_bars.SetActive(false);
		Character_btn.SetActive(false);
		TreeSeed_btn. SetActive(false);
		Build_btn.SetActive(false);
		Magic_btn.SetActive(false);
		wishes_Btn.SetActive(false);
		character_state.transform.localScale = new Vector3(0.9f,0.9f,0.9f);
	}
	
	public void LockCharacter( float lock_time ) {
		// Calls made while the overlay is already up are ignored, so only one countdown runs at a
		// time.
		if(!lock_character.activeSelf){
			lock_character.SetActive(true);
			// The interrupt and end buttons appear only for locks longer than 3 seconds. End also
			// needs at least one Crystal, because EndAction spends one.
			if(lock_time > 3) {
				break_action_Btn.SetActive(true);
				if(MainActivity.getInstance().getNumObject("Crystal")>0) {
					end_action_Btn.SetActive(true);
				}
				break_action_Btn.transform.GetChild(0).GetComponent<Text>().text = Language.Get( "interrupt" , "General" ).ToUpper();
				end_action_Btn.transform.GetChild(0).GetComponent<Text>().text = Language.Get( "end" , "General" ).ToUpper();
			}
			StartCoroutine( WaitLockcharacter(lock_time) );
		}
	}
	
	IEnumerator WaitLockcharacter( float lock_time ) {
		// ini_time is shared with BreakAction and waitForEndAction. With lock_time 10 the label
		// counts 10, 9 and so on, once a second. Setting ini_time to -100 makes Time.time + 100
		// larger than any lock under 100 seconds, so the loop exits at its next check, up to a
		// second later.
		ini_time = Time.time;
		float seconds=0;
		while( Time.time-ini_time < lock_time ) {
			character_lock_counter.text = Params.getTime(lock_time-seconds);
			yield return new WaitForSeconds(1);
			seconds++;
		}
		
		lock_character.SetActive(false);
		break_action_Btn.SetActive(false);
		end_action_Btn.SetActive(false);
		
		// This is true after an early stop forced ini_time to -100, so the character is selected
		// again when an action is cut short.
		if(ini_time<=0){
			MainActivity.getInstance().actions_manager.character_movement.SelectCharacter();
		}
	}
	
	public void BreakAction() {
		ini_time = -100;
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
	}
	
	public void EndAction() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		MainActivity.getInstance().actions_manager.character_movement.endActions();
		MainActivity.getInstance().removeNumObject("Crystal",1,true);
		// ini_time is forced only half a second after endActions and the Crystal spend, so the
		// overlay closes after that.
		StartCoroutine( waitForEndAction() );
	}
	
	IEnumerator waitForEndAction() {
		yield return new WaitForSeconds(0.5f);
		ini_time = -100;
	}
	
	public void updateSpell() {
		// spell_selected and tool_selected are 1-based, so 1 maps to sprite 0.
		spell_icon.sprite = spell_sprites[MainActivity.getInstance().spell_selected-1];
	}
	
	public void updateTool() {
		tool.sprite = tool_sprites[MainActivity.getInstance().tool_selected-1];
		if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_HOE){
			TreeSeed_btn.SetActive(true);
			text_plant_btn.text = Language.Get( "Plant" , "General" ).ToUpper();
		}else {
			TreeSeed_btn.SetActive(false);
		}
		if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_HAMMER){
			Build_btn.SetActive(true);
			text_build_btn.text = Language.Get( "Build" , "General" ).ToUpper();
		}else {
			Build_btn.SetActive(false);
		}
		if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_STAFF){
			Magic_btn.SetActive(true);
			text_magic_btn.text = Language.Get( "Spells" , "General" ).ToUpper();
		}else {
			Magic_btn.SetActive(false);
		}
		if(MainActivity.getInstance().tool_selected==(int)ToolsGUI.TOOLS.TOOL_BUCKET){
			// The tool button stays disabled while the bucket is selected.
			Tool_btn.GetComponent<Button>().interactable = false;
		}else {
			Tool_btn.GetComponent<Button>().interactable = true;
		}
	}
	
	public void selectCharacter() {
		// A character busy with a locked action gets a "don't disturb" dialog instead; a dead
		// character gets no response.
		if( !MainActivity.getInstance().actions_manager.character_movement.is_doingLockAction() ) {
			if( !MainActivity.getInstance().actions_manager.character_movement.b_died ) {
				MainActivity.getInstance().actions_manager.character_movement.SelectCharacter();
				SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.bell,0f,false,0.2f);
				showCharacterGUI();
			}
		} else {
			MainActivity.getInstance().TypeTextMessage( Language.Get( "dont_disturb" , "Arco_dialog" ) , 0 , 0 );
		}
	}
	
	public void unSelectCharacter() {
		MainActivity.getInstance().actions_manager.character_movement.UnSelectCharacter();
		hideCharacterGUI();
	}
	
	public void touchCharacterButton() {
		// Visible status bars mean the character is selected, so this works as a toggle.
		if(status_bars.activeSelf){
			unSelectCharacter();
			SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		}else{
			selectCharacter();
		}
	}
	
	public void showCounter( string key , int quantity , int quantity_to_add) {
		StartCoroutine(showCounterWait( key , quantity , quantity_to_add));
	}
	IEnumerator showCounterWait( string key , int quantity , int quantity_to_add) {
		// Each pending counter waits until element_counter is idle, so pop-ups show one after
		// another.
		while(element_counter.b_showing){
			yield return new WaitForEndOfFrame();
		}
		element_counter.showCounter( key , quantity , quantity_to_add , getIcon(key) );
	}
	
	public Sprite getIcon(string key) {
		for(int i=0;i<icon_sprites.Length;i++){
			// Icons are matched by sprite asset name equal to the key; null means none matched.
			if(icon_sprites[i].name == key){
				return icon_sprites[i];
			}
		}
		return null;
	}
	
	public Sprite getBookIcon(string key) {
		for(int i=0;i<book_sprites.Length;i++){
			if(book_sprites[i].name == key){
				return book_sprites[i];
			}
		}
		return null;
	}
	
	public void TypeTextMessage(string message, int emotion=0, int character=0) {
		// While a message is typing, a repeat of that same text is dropped and any other text
		// waits in WaitForTypingText.
		if(!b_typing_text){
			Arco_emotion_icon.sprite = Arco_emotions[emotion];
			text_for_type=message;
			// The icon starts 180 units lower and slides up over 0.5 s while the box fades in over
			// 0.3 s.
			character_icon_dialog.GetComponent<RectTransform>().anchoredPosition = new Vector2(78, -200);
			LeanTween.move(character_icon_dialog.GetComponent<RectTransform>(), new Vector2(78,-20), 0.5f).setEase(LeanTweenType.easeInOutSine);
			LeanTween.value( gameObject, setAlpha, 0, 1, 0.3f );
			Character_dialog.SetActive(true);
			Dialog_text.text = string.Empty;
			// A nonzero character replaces the emotion sprite with Merchant_sprites[character-1].
			if(character!=0) {
				Arco_emotion_icon.sprite = Merchant_sprites[character-1];
			}
			StartCoroutine( TypeText( message ) );
		}else{
			if(message != text_for_type) {
				StartCoroutine( WaitForTypingText(message, emotion, character) );
			}
		}
		
	}
	
	IEnumerator WaitForTypingText(string message, int emotion=0, int character=0) {
		while(b_typing_text){
			yield return new WaitForEndOfFrame();
		}
		// The check is repeated because another waiting call may have shown this same text first.
		if(message != text_for_type) {
			TypeTextMessage(message, emotion, character);
		}
	}
	
	/// <summary>
	/// Timing is a 0.5 s pause, at least 0.03 s per letter, a 2.5 s hold and a 0.5 s exit, so 100
	/// letters take about 6.5 s.
	/// </summary>
	IEnumerator TypeText( string message ) {
		b_typing_text=true;
		int count = 0;
		yield return new WaitForSeconds(0.5f);
		foreach (char letter in message.ToCharArray()) {
			Dialog_text.text+=letter;
			
			float letter_start = Time. time;
			while(Time. time-letter_start < 0.03f){
				yield return new WaitForEndOfFrame ();
			}
			
			count++;
		}
		yield return new WaitForSeconds(2.5f);
		LeanTween.value( gameObject, setAlpha, 1, 0, 0.3f );
		LeanTween.move(character_icon_dialog.GetComponent<RectTransform>(), new Vector2(78,-200), 0.5f).setEase(LeanTweenType.easeOutSine);
		yield return new WaitForSeconds(0.5f);
		
		// The flag is cleared only after the slide-out, so a queued message can't start on top of
		// the one leaving.
		b_typing_text = false;
		Character_dialog.SetActive(false);
	}
	
	private void setAlpha( float val ) {
		box_dialog.alpha = val;
	}
	
	public void updateCharacterStatus() {
		// Bar widths are percentages: 40 PV out of a MAX_PV of 80 gives a bar 50 units wide.
		float bar_PV = 100f*MainActivity.getInstance().getNumObject("Arco_PV")/MainActivity.getInstance().actions_manager.character_movement.MAX_PV;
		// MP capacity is altar level times PM_PER_ALTAR_LV; at altar level 0 it holds no crystal,
		// and the divisor is kept at 1 or more so the bar is empty.
		float bar_PM = 100f*MainActivity.getInstance().getNumObject("Crystal")/Mathf.Max(1,int.Parse(AppPlayerPrefs.getValue("build_4_level",AppPlayerPrefs.PARAM_TYPE.INT))*Params.PM_PER_ALTAR_LV);
		
		PV_bar.GetComponent<RectTransform>().sizeDelta = new Vector2(bar_PV, 5);
		PM_bar.GetComponent<RectTransform>().sizeDelta = new Vector2(bar_PM, 5);
		
		updateExp();
		Level_counter.text = MainActivity.getInstance().getNumObject("LEVEL").ToString();
		
		// From level 30 a star replaces the experience bar.
		if(MainActivity.getInstance().getNumObject("LEVEL")>=30){
			star_level.SetActive(true);
			Exp_bar.transform.parent.gameObject.SetActive(false);
		}else {
			star_level.SetActive(false);
		}
	}
	
	public void updateExp() {
		int level_bar = Params.calculateExp(MainActivity.getInstance().getNumObject("LEVEL"));
		int exp_bar = MainActivity.getInstance().getNumObject("EXP_POINTS")-level_bar;
		int next_bar = (Params.calculateExp(MainActivity.getInstance().getNumObject("LEVEL")+1))-level_bar;
		// The division is done on ints before the float conversion. With 33 of 100 points toward
		// the next level, the bar is 1980 / 100 = 19 units of 60.
		float bar = (60*exp_bar)/next_bar;
		
		Exp_bar.GetComponent<RectTransform>().sizeDelta = new Vector2(bar, 2);
	}
	
	public void getRewardAdvice() {
		// The argument 1 is passed to ShowRewardedAd unchanged.
		MainActivity.getInstance().ShowRewardedAd(1);
	}
}
