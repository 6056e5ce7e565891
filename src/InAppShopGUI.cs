using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Store screen. On show it localizes the item names and hides the sword item if it is already
/// unlocked and the periapt item if one is owned. It fills six price labels with the localized
/// prices of their product ids. buyItem logs the attempt, hands the id to the purchaser, refreshes
/// the craft inventory and closes.
/// </summary>
public class InAppShopGUI : Gui {
	
	public Text inapp1_text;
	public Text inapp2_text;
	public Text inapp3_text;
	public Text inapp4_text;
	public Text inapp5_text;
	public Text inapp6_text;
	public Text inapp6_descrip_text;
	public Text title_text;
	
	public Text price_text1;
	public Text price_text2;
	public Text price_text3;
	public Text price_text4;
	public Text price_text5;
	public Text price_text6;
	
	public Text waiting_text;
	
	public GameObject sword_item;
	public GameObject coin_treasure_item;
	public GameObject periapt_item;
	public GameObject waiting_panel;
	
	public RectTransform inAppsPanel;
	
	public CraftGUI Craft_GUI;
	
	
	public Purchaser purchaser;
	
	public void show() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		base.show ();
		Analytics.GetInstance().SendScreen("Monetization screen");
		updateTexts();
		// The width is reset to 1200 on each show so the 200-unit cuts don't pile up over repeated
		// opens; with both items hidden it is 800.
		inAppsPanel.sizeDelta=new Vector2(1200,445);
		if(AppPlayerPrefs.getValue("Sword_enabled", AppPlayerPrefs.PARAM_TYPE.INT)=="1") {
			sword_item.SetActive(false);
			inAppsPanel.sizeDelta=new Vector2(inAppsPanel.sizeDelta.x-200,445);
		}
		if(MainActivity.getInstance().getNumObject("Periapt")>0) {
			periapt_item.SetActive(false);
			inAppsPanel.sizeDelta=new Vector2(inAppsPanel.sizeDelta.x-200,445);
		}
		
		waiting_panel.SetActive(false);
		
		// These reads need Purchaser.m_StoreController to be set before the shop is opened.
		price_text1.text= Purchaser.m_StoreController.products.WithID("sword_recipe").metadata.localizedPriceString;
		price_text2.text= Purchaser.m_StoreController.products.WithID("builder_pack").metadata.localizedPriceString;
		price_text3.text= Purchaser.m_StoreController.products.WithID("crystal_treasure").metadata.localizedPriceString;
		price_text4.text= Purchaser.m_StoreController.products.WithID("coins_treasure").metadata.localizedPriceString;
		price_text5.text= Purchaser.m_StoreController.products.WithID("miner_pack").metadata.localizedPriceString;
		price_text6.text= Purchaser.m_StoreController.products.WithID("periapt").metadata.localizedPriceString;
	}
	
	public void hide() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		base.hide ();
	}
	
	void Awake() {
		// base.hide is used so no click sound plays at load.
		base.hide();
	}
	
	public void updateTexts(){
		title_text.text = Language.Get( "shop", "General" ).ToUpper();
		inapp1_text.text = Language.Get( "sword_recipe", "General" ).ToUpper();
		inapp2_text.text = Language.Get( "builder_pack", "General" ).ToUpper();
		inapp3_text.text = Language.Get( "crystal_treasure", "General" ).ToUpper();
		inapp4_text.text = Language.Get( "coins_treasure", "General" ).ToUpper();
		inapp5_text.text = Language.Get( "miner_pack", "General" ).ToUpper();
		inapp6_text.text = Language.Get( "Periapt", "Products" ).ToUpper();
		inapp6_descrip_text.text = Language.Get( "Periapt_descrip", "Products" );
	}
	
	public void buyItem(string item_for_buy) {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		Analytics.GetInstance().SendEvent ("Try Buy", item_for_buy);
		// UpdateInventory and hide run straight after BuyProduct returns, in the same call.
		purchaser.BuyProduct(item_for_buy);
		
		Craft_GUI.UpdateInventory();
		hide();
	}
	
	private void showWaitingPanel(){
		// show turns this overlay off again on the next open.
		waiting_panel.SetActive(true);
		waiting_text.text = Language.Get( "waiting", "General" );
	}
}
