using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level-up dialog. It stops game time while open, shows the four current stat values and the level
/// with localized titles, and lets the player raise one stat by a point. improveHability adds the
/// point, logs it, advances a bonus wish condition tied to that stat, and closes through hide,
/// which sets game time running again. showHelp shows the description of a stat key.
/// </summary>
public class LevelUpGUI : Gui {

	public Text hability1_txt;
	public Text hability2_txt;
	public Text hability3_txt;
	public Text hability4_txt;
	public Text Level_txt;
	
	public Text hability1_title;
	public Text hability2_title;
	public Text hability3_title;
	public Text hability4_title;
	public Text level_up_text;
	public Text help_text;
	
	
	public void show() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.alert,0f,false,0.2f);
		// With timeScale 0, coroutines waiting on WaitForSeconds stall until hide sets the scale
		// back to 1.
		Time.timeScale = 0;
		
		hability1_txt.text = MainActivity.getInstance().getNumObject("FORCE").ToString();
		hability2_txt.text = MainActivity.getInstance().getNumObject("INTELLIGENCE").ToString();
		hability3_txt.text = MainActivity.getInstance().getNumObject("AGILITY").ToString();
		hability4_txt.text = MainActivity.getInstance().getNumObject("RESISTENCE").ToString();
		Level_txt.text = MainActivity.getInstance().getNumObject("LEVEL").ToString();
		
		hability1_title.text = Language.Get( "Strong" , "General" );
		hability2_title.text = Language.Get( "Intelligence" , "General" );
		hability3_title.text = Language.Get( "Agility" , "General" );
		hability4_title.text = Language.Get( "Resistence" , "General" );
		level_up_text.text = Language.Get( "level_up" , "General" ).ToUpper();
		
		Analytics.GetInstance().SendScreen("Level Up "+Level_txt.text);
		
		// Clears any description left over from the last time the dialog was shown.
		help_text.text = string.Empty;
		base.show ();
	}
	
	public void hide() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		Time.timeScale = 1;
		base.hide ();
	}
	
	void Awake() {
		// base.hide is used so there is no click sound at load and timeScale is not touched.
		base.hide();
	}

	/// <summary>
	/// An id outside 1 to 4 adds nothing but still closes the dialog.
	/// </summary>
	public void improveHability(int id_hability) {
		if(id_hability==1) {
			MainActivity.getInstance().addNumObject("FORCE",1,false);
			
			Analytics.GetInstance().SendEvent( "Improve hability" , "FORCE" );
			
			WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,5,1);
			
		}else if(id_hability==2) {
			MainActivity.getInstance().addNumObject("INTELLIGENCE",1,false);
			
			Analytics.GetInstance().SendEvent( "Improve hability" , "INTELLIGENCE" );
			
			WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,10,1);
			
		}else if(id_hability==3) {
			MainActivity.getInstance().addNumObject("AGILITY",1,false);
			// Max speed is worked out from the new AGILITY value after the increment: 4 points
			// give 3.1 + 0.2 = 3.3.
			MainActivity.getInstance().actions_manager.character_movement.MAX_SPEED=3.1f+MainActivity.getInstance().getNumObject("AGILITY")*0.05f;
			
			Analytics.GetInstance().SendEvent( "Improve hability" , "AGILITY" );
			
			WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,22,1);
			
		}else if(id_hability==4) {
			MainActivity.getInstance().addNumObject("RESISTENCE",1,false);
			
			Analytics.GetInstance().SendEvent( "Improve hability" , "RESISTENCE" );
			
			WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus,17,1);
		}
		hide();
	}
	
	public void showHelp( string key_hability ) {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		help_text.text = Language.Get( key_hability+"_descrip" , "General" );
	}
}
