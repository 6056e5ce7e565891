using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Panel de fabricación (/Canvas/CraftGUI), abierto en la casa con cualquier herramienta salvo el
/// martillo y el cubo. Lista las recetas con "&lt;key&gt;_enabled" a 1 (MainActivity.enableCraftRecipe)
/// y craft(key) fabrica una: una herramienta sube un nivel "&lt;key&gt;_level", cualquier otra receta
/// suma un objeto. También guarda el catálogo que usa ShopGUI: claves, precios y existencias de los
/// cuatro comerciantes.
///
/// The game's own item data is not in the scripts, so the prices, stocks and recipe materials in
/// DATA are made up here: materials follow what the names and the code tie to each item (Bread from
/// Wheat, Cheese from Milk, Thread/Fabric from Cotton, potions from Crystal_bottle plus enemy drops,
/// Gold/Silver from their stones, Jelly and Sushi from Alga...), the rest are small round numbers.
/// Tool levels stop where the code stops reading them (Hammer 2 for crystals, Axe 3, Hoe 4 and
/// Fishing_Rod 4 by the wishes and FishingGUI, Torch and Staff 2, Sword 1). The first game's stock
/// (Wood 6, Metal 2, Stone 5) makes the Hoe, the Axe and the Hammer.
/// </summary>
public class CraftGUI : Gui {

	public Text Title;
	public Text recipes_text;
	public Text message_text;

	/*
	 * Una línea por objeto:
	 *   clave | precio en monedas (-1: herramienta, no es objeto) | existencias de los comerciantes 1-4
	 *   (0: no lo trata) | materiales por nivel, "/" entre niveles | deseos de la cadena 0 que acredita
	 *   ("id" o "id@nivel" para herramientas, como comprueba WishActivity.checkPreviousWishes)
	 * Comerciante 1 comida, 2 materiales, 3 el Curadero (botín y magia), 4 el Jardinero (semillas).
	 */
	static string[] DATA = {
		"Hoe                 |  -1 |  0  0  0  0 | Wood 2, Stone 1 / Wood 10, Metal 3 / Wood 20, Metal 8 / Metal 15, Silver 3 | 6@2 26@4",
		"Axe                 |  -1 |  0  0  0  0 | Wood 2, Metal 1 / Wood 10, Metal 5 / Metal 15, Gold 2 | 2 11@2 23@3",
		"Hammer              |  -1 |  0  0  0  0 | Wood 2, Stone 2, Metal 1 / Wood 15, Metal 10 | 0 8@2",
		"Torch               |  -1 |  0  0  0  0 | Wood 5, Stone 2 / Wood 10, Oil 2 | 1 13@2",
		"Staff               |  -1 |  0  0  0  0 | Wood 10, Crystal 5 / Gold 3, Crystal 20 | 10 17@2",
		"Sword               |  -1 |  0  0  0  0 | Metal 20, Silver 5 |",
		"Fishing_Rod         |  -1 |  0  0  0  0 | Wood 5, Thread 1 / Wood 10, Thread 3 / Metal 5, Thread 5 / Metal 10, Silver 3, Fabric 1 | 5 15@2 32@3",
		"Wood                |   2 |  0 20  0  0 | |",
		"Stone               |   2 |  0 20  0  0 | |",
		"Metal               |   5 |  0 10  0  0 | |",
		"Gold_Stone          |  10 |  0  5  0  0 | |",
		"Silver_Stone        |   8 |  0  5  0  0 | |",
		"Gold                |  25 |  0  2  0  0 | Gold_Stone 3 | 35",
		"Silver              |  20 |  0  2  0  0 | Silver_Stone 3 | 29",
		"Crystal             |  10 |  0  0  5  0 | |",
		"Thread              |  10 |  0  5  0  0 | Cotton 2 |",
		"Fabric              |  25 |  0  3  0  0 | Thread 3 | 20",
		"Straw               |   5 |  0  3  0  5 | Wheat 3 |",
		"Pot                 |  15 |  0  0  0  3 | Stone 5 |",
		"Wheat               |   3 | 10  0  0 10 | |",
		"Gabbage             |   4 |  5  0  0  5 | |",
		"Carrot              |   3 | 10  0  0  5 | |",
		"Watermelon          |   8 |  3  0  0  3 | |",
		"Corn                |   5 |  5  0  0  5 | |",
		"Pumpkin             |   8 |  3  0  0  3 | |",
		"Sunflower           |   6 |  0  0  0  5 | |",
		"Cotton              |   6 |  0  3  0  5 | |",
		"Pinion              |   2 |  0  0  0 10 | |",
		"Acorn               |   3 |  0  0  0 10 | |",
		"Berry               |   3 |  5  0  0  5 | |",
		"Cherry              |   5 |  3  0  0  5 | |",
		"Daisy               |   5 |  0  0  0  3 | |",
		"Rose                |   8 |  0  0  0  3 | |",
		"Blue_tear           |  10 |  0  0  0  2 | |",
		"Daisy_seed          |   4 |  0  0  0  5 | |",
		"Rose_seed           |   6 |  0  0  0  5 | |",
		"Blue_tear_seed      |   8 |  0  0  0  3 | |",
		"Water_lily          |  10 |  0  0  0  2 | |",
		"Water_lily_seed     |   8 |  0  0  0  3 | |",
		"Alga                |   4 |  2  0  0  0 | |",
		"Milk                |   5 |  5  0  0  0 | |",
		"Fish                |   8 |  5  0  0  0 | |",
		"Larva               |   2 |  5  0  5  0 | |",
		"Sheep               | 100 |  0  0  0  1 | |",
		"Champignon          |   4 |  3  0  0  0 | |",
		"Mushroom            |   4 |  0  0  3  0 | |",
		"Limucus             |   4 |  0  0  5  0 | |",
		"Bat_wings           |   6 |  0  0  5  0 | |",
		"Poisonous_liquid    |   8 |  0  0  3  0 | |",
		"Toadstool           |   5 |  0  0  3  0 | |",
		"Insect_wings        |   6 |  0  0  3  0 | |",
		"Crystal_bottle      |  15 |  0  0  3  0 | Crystal 3 | 16",
		"Alcohol             |  20 |  0  0  2  0 | Crystal_bottle 1, Limucus 2 |",
		"Cheese              |  15 |  3  0  0  0 | Milk 3 | 22",
		"Oil                 |  15 |  2  0  0  0 | Sunflower 3 | 18",
		"Bread               |  10 |  3  0  0  0 | Wheat 3 | 19",
		"Soup                |  20 |  0  0  0  0 | Carrot 2, Gabbage 2 | 28",
		"Marmalade           |  20 |  0  0  0  0 | Berry 4, Cherry 1 |",
		"Lollypop            |  15 |  0  0  0  0 | Watermelon 1, Berry 2 |",
		"Croissant           |  20 |  0  0  0  0 | Wheat 3, Milk 1 |",
		"Stew                |  30 |  0  0  0  0 | Carrot 2, Pumpkin 1, Corn 1 |",
		"Jelly               |  20 |  0  0  0  0 | Alga 2, Cherry 1 |",
		"Pie                 |  30 |  0  0  0  0 | Cherry 3, Wheat 2 |",
		"Tuck                |  40 |  0  0  0  0 | Croissant 1, Marmalade 1 |",
		"Thigh               |  40 |  0  0  0  0 | Corn 3, Oil 1 |",
		"Sushi               |  40 |  0  0  0  0 | Fish 2, Alga 1, Wheat 1 |",
		"Cake                |  50 |  0  0  0  0 | Wheat 2, Milk 2, Cherry 1 | 33",
		"Dessert             |  40 |  0  0  0  0 | Milk 2, Berry 3 | 24",
		"Sandwitch           |  40 |  0  0  0  0 | Bread 1, Cheese 1 | 30",
		"Dish                |  60 |  0  0  0  0 | Fish 1, Soup 1, Bread 1 | 36",
		"Health_potion       |  60 |  0  0  0  0 | Crystal_bottle 1, Limucus 3 | 27",
		"Poisonous_potion    |  80 |  0  0  0  0 | Crystal_bottle 1, Poisonous_liquid 3 | 31",
		"Gulliver_potion     | 100 |  0  0  0  0 | Crystal_bottle 1, Toadstool 2, Insect_wings 2 | 37",
		"Invisibility_potion | 100 |  0  0  0  0 | Crystal_bottle 1, Bat_wings 3, Alcohol 1 | 34"
	};

	// DATA por columnas, en el orden de sus filas.
	static string[] names;
	static int[] prices;
	static int[][] stocks;
	static Recipe[] recipes;
	static string[] wishes;

	static CraftGUI() {
		names = new string[DATA.Length];
		prices = new int[DATA.Length];
		stocks = new int[DATA.Length][];
		recipes = new Recipe[DATA.Length];
		wishes = new string[DATA.Length];
		for(int i=0;i<DATA.Length;i++){
			string[] cols = DATA[i].Split('|');
			names[i] = cols[0].Trim();
			prices[i] = int.Parse(cols[1]);
			stocks[i] = new int[4];
			string[] stock = split(cols[2], ' ');
			for(int m=0;m<4;m++){
				stocks[i][m] = int.Parse(stock[m]);
			}
			if(cols[3].Trim() != string.Empty){
				string[] levels = cols[3].Split('/');
				List<Mat>[] materials = new List<Mat>[levels.Length];
				for(int l=0;l<levels.Length;l++){
					materials[l] = new List<Mat>();
					foreach(string mat in split(levels[l], ',')){
						string[] parts = split(mat, ' ');
						materials[l].Add(new Mat(parts[0], int.Parse(parts[1])));
					}
				}
				recipes[i] = new Recipe(names[i], materials);
			}
			wishes[i] = cols[4];
		}
	}

	static string[] split(string text, char separator) {
		string[] parts = text.Split(new char[]{separator}, System.StringSplitOptions.RemoveEmptyEntries);
		for(int i=0;i<parts.Length;i++){
			parts[i] = parts[i].Trim();
		}
		return parts;
	}

	/// <summary>
	/// Every item that is traded or crafted (the tools are not items), in DATA order. Set here
	/// because ShopGUI.Awake reads it, whatever the Awake order.
	/// </summary>
	[System.NonSerialized]
	public string[] keys = itemKeys();

	/// <summary>
	/// [id_merchant-1][i]: what merchant id_merchant has left of keys[i]; 0 when it does not trade
	/// it. ShopGUI lowers it on each purchase and updateMerchantFilters restocks it.
	/// </summary>
	[System.NonSerialized]
	public int[][] merchant_filters = fullStock();

	static string[] itemKeys() {
		List<string> items = new List<string>();
		for(int i=0;i<names.Length;i++){
			if(prices[i] >= 0){
				items.Add(names[i]);
			}
		}
		return items.ToArray();
	}

	// Every merchant's stock as DATA gives it, one column per key.
	static int[][] fullStock() {
		string[] items = itemKeys();
		int[][] filters = new int[4][];
		for(int m=0;m<filters.Length;m++){
			filters[m] = new int[items.Length];
			for(int i=0;i<items.Length;i++){
				filters[m][i] = stocks[System.Array.IndexOf(names, items[i])][m];
			}
		}
		return filters;
	}

	void Awake() {
		base.hide();
	}

	public void show() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		base.show();
		Title.text = Language.Get("craft", "General").ToUpper();
		message_text.text = string.Empty;
		UpdateInventory();
	}

	public void hide() {
		SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click,0f,false,1f);
		base.hide();
	}

	/// <summary>
	/// Restocks every merchant from DATA; called each time the merchant ship comes.
	/// </summary>
	public void updateMerchantFilters() {
		merchant_filters = fullStock();
	}

	/// <summary>
	/// Coin price of an item; -1 for anything that is not an item (books, tools, unknown keys).
	/// </summary>
	public int getValueByName(string key) {
		int row = getRow(key);
		return row == -1 ? -1 : prices[row];
	}

	public int getMerchantNumberByName(int id_merchant, string key) {
		int i = getMerchantFilterId(id_merchant, key);
		return i == -1 ? 0 : merchant_filters[id_merchant-1][i];
	}

	/// <summary>
	/// Column of key in merchant_filters (its index in keys, the same for every merchant); -1 if it
	/// is not an item.
	/// </summary>
	public int getMerchantFilterId(int id_merchant, string key) {
		return System.Array.IndexOf(keys, key);
	}

	/// <summary>
	/// Any item, coins or the periapt, held or not: enemy loot (ActionsGUI) skips what is not held,
	/// swaps the periapt for stone and stops at coins.
	/// </summary>
	public string getRandomInventoryObject() {
		int i = Random.Range(0, keys.Length + 2);
		if(i == keys.Length) return "Coin";
		if(i == keys.Length + 1) return "Periapt";
		return keys[i];
	}

	/// <summary>
	/// Rewrites the recipe list: one line per enabled recipe with its name, the level it would make
	/// (tools) and each material as held/needed.
	/// </summary>
	public void UpdateInventory() {
		string list = string.Empty;
		for(int i=0;i<names.Length;i++){
			if(recipes[i] == null || !MainActivity.getInstance().checkCraftRecipe(names[i])){
				continue;
			}
			string line = Language.Get(names[i], "Products");
			int level = getLevel(i);
			if(prices[i] == -1){
				line += " " + Mathf.Min(level + 1, recipes[i].n_levels);
			}
			line += ": ";
			if(level >= recipes[i].n_levels){
				line += Language.Get("max_level", "General");
			}else{
				List<Mat> materials = recipes[i].materials[level];
				for(int m=0;m<materials.Count;m++){
					line += (m > 0 ? ", " : string.Empty) + Language.Get(materials[m].key, "Products") + " "
						+ MainActivity.getInstance().getNumObject(materials[m].key) + "/" + materials[m].number;
				}
			}
			list += line + "\n";
		}
		recipes_text.text = list;
	}

	/// <summary>
	/// Makes one of an enabled recipe (button argument: its key). A short material refuses it and
	/// takes nothing; otherwise the materials go, a tool goes up a level or the item is added, and
	/// the chain-0 wish for it is credited.
	/// </summary>
	public void craft(string key) {
		int row = getRow(key);
		if(row == -1 || recipes[row] == null || !MainActivity.getInstance().checkCraftRecipe(key)){
			return;
		}
		int level = getLevel(row);
		if(level >= recipes[row].n_levels){
			message_text.text = Language.Get("max_level", "General");
			return;
		}
		List<Mat> materials = recipes[row].materials[level];
		for(int m=0;m<materials.Count;m++){
			if(MainActivity.getInstance().getNumObject(materials[m].key) < materials[m].number){
				message_text.text = Language.Get("not_enough", "General") + ": " + Language.Get(materials[m].key, "Products");
				return;
			}
		}
		for(int m=0;m<materials.Count;m++){
			MainActivity.getInstance().removeNumObject(materials[m].key, materials[m].number);
		}

		if(prices[row] == -1){
			AppPlayerPrefs.recordValue(key + "_level", (level + 1).ToString(), AppPlayerPrefs.PARAM_TYPE.INT);
			SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.create_tool,0f,false,1f);
			message_text.text = Language.Get(key, "Products") + " " + (level + 1);
		}else{
			MainActivity.getInstance().addNumObject(key, 1);
			SoundManagerActivity.getInstance().PlaySound(key.Contains("potion") ? SoundManagerActivity.create_potion : SoundManagerActivity.create_material,0f,false,1f);
			message_text.text = Language.Get(key, "Products") + " +1";
		}

		// Only the chain's active wish takes the credit (WishActivity.updateCondition); a tool wish
		// counts once the tool has its level.
		foreach(string wish in split(wishes[row], ' ')){
			string[] id_level = wish.Split('@');
			if(id_level.Length == 1 || level + 1 >= int.Parse(id_level[1])){
				WishActivity.getInstance().updateCondition(0, int.Parse(id_level[0]), 1);
			}
		}
		Params.increaseExp(Params.CRAFTING_ACTION_EXP);
		UpdateInventory();
	}

	int getRow(string key) {
		return System.Array.IndexOf(names, key);
	}

	// Tool rows: the saved "<key>_level"; item rows always make their only level.
	int getLevel(int row) {
		if(prices[row] != -1){
			return 0;
		}
		return int.Parse(AppPlayerPrefs.getValue(names[row] + "_level", AppPlayerPrefs.PARAM_TYPE.INT));
	}
}
