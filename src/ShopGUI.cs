/*
 * Runs a merchant trading screen with two modes: in "Buyer" mode the player spends coins on a
 * merchant's stock and recipe books, and in "Seller" mode the player sells inventory for coins.
 * Awake clones one slot per Craft_GUI key. setRandomMerchant picks id_merchant, ShowDialog offers
 * the mode choice, and StartMerchantMode stores merchant_mode before show rebuilds both sides.
 * Clicking a seller slot moves one unit into products_to_sell, clicking a buyer slot moves it
 * back, and each move recomputes Coins. Sell then settles coins and items, updates wish conditions
 * and closes the screen. Items are identified throughout by their icon sprite's name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ShopGUI : Gui {

    public OrdersGUI orders_GUI;

    public Image buyer_icon;
    public Image seller_icon;
    public Sprite Arco_sprite;
    public Sprite[] Merchant_sprite;
    public Sprite[] Client_sprite;
    public Text buyer_name;
    public Text seller_name;
    public Text transaction_btn_text;
    public Text coins_text;
    public Text user_coins_buyer;
    public Text user_coins_seller;
    public Text dialog_btn1_text;
    public Text dialog_btn2_text;
    /// <summary>
    /// Eight cart slots; AddProductToSell caps products_to_sell at the same count of 8 distinct
    /// keys.
    /// </summary>
    public GameObject[] buyer_slots = new GameObject[8];
    public GameObject[] seller_inventory_slots;
    public Transform Seller_slots_parent;
    public GameObject seller_slot1;
    public GameObject Dialog;
    public GameObject order_btn;

    public Button transaction_btn;
    public CraftGUI Craft_GUI;
    public Image dialog_merchant1;
    public Image dialog_merchant2;
    public Image client_icon;

    /// <summary>
    /// The cart: one Mat per distinct key, holding its key and the number of units chosen.
    /// </summary>
    private List<Mat> products_to_sell = new List<Mat>();
    /// <summary>
    /// One-based merchant number; Merchant_sprite and Craft_GUI.merchant_filters are indexed with
    /// id_merchant - 1, so a merchant must be chosen before show or ShowDialog run.
    /// </summary>
    private int id_merchant;
    /// <summary>
    /// Total price of the cart, rebuilt by UpdateCoins after every cart change and settled by Sell.
    /// </summary>
    private int Coins;
    /// <summary>
    /// Set to true when merchant 1 creates a new order; ShowDialog shows the order button only
    /// while this is true.
    /// </summary>
    public bool b_order_first = true;
    /// <summary>
    /// Only "Buyer" and "Seller" are handled; any other value skips both branches in show,
    /// UpdateSellerInventory and Sell.
    /// </summary>
    private string merchant_mode = "Buyer";

    /// <summary>
    /// Parallel to magic_books_value: a book's price sits at the same index, e.g. "Gulliver" costs
    /// 700.
    /// </summary>
    string[] magic_books = new string[] {
        "Health",
        "Poisonous",
        "Gulliver",
        "Invisibility"
    };

    int[] magic_books_value = new int[] {
        250,
        500,
        700,
        700
    };

    /// <summary>
    /// Parallel to cooking_books_value, e.g. "Dishes" costs 500.
    /// </summary>
    string[] cooking_books = new string[] {
        "Desserts",
        "Dishes"
    };

    int[] cooking_books_value = new int[] {
        250,
        500
    };

    /// <summary>
    /// Returns -1 when the key is not a magic book; UpdateCoins and Sell treat -1 as "not this kind
    /// of book".
    /// </summary>
    int getMagicBookValue(string key)
    {
        for (int i=0; i< magic_books.Length; i++)
        {
            if (magic_books[i] == key) return magic_books_value[i];
        }

        return -1;
    }

    int getCookingBookValue(string key)
    {
        for (int i = 0; i < cooking_books.Length; i++)
        {
            if (cooking_books[i] == key) return cooking_books_value[i];
        }

        return -1;
    }



    public void show()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);
        base.show();
        // The cart is emptied on every show, so reopening the screen drops any selection that was
        // not completed.
        products_to_sell.Clear();
        UpdateBuyerInventory();
        UpdateSellerInventory();
        UpdateCoins();
        transaction_btn.interactable = true;
        coins_text.color = Params.color_enable;
        // In Buyer mode the player is on the buying side and sees their own coins there; Seller
        // mode swaps icons, names and coin display.
        if(merchant_mode == "Buyer")
        {
            user_coins_buyer.gameObject.SetActive(true);
            user_coins_seller.gameObject.SetActive(false);
            buyer_icon.sprite = Arco_sprite;
            seller_icon.sprite = Merchant_sprite[id_merchant-1];
            buyer_name.text = "ARCO";
            seller_name.text = Language.Get("Merchant"+ id_merchant + "_name", "Arco_dialog").ToUpper();
            transaction_btn_text.text = Language.Get("buy", "General").ToUpper();
        }else if(merchant_mode == "Seller")
        {
            user_coins_buyer.gameObject.SetActive(false);
            user_coins_seller.gameObject.SetActive(true);
            buyer_icon.sprite = Merchant_sprite[id_merchant - 1];
            seller_icon.sprite = Arco_sprite;
            buyer_name.text = Language.Get("Merchant" + id_merchant + "_name", "Arco_dialog").ToUpper();
            seller_name.text = "ARCO";
            transaction_btn_text.text = Language.Get("sell", "General").ToUpper();
        }

        Analytics.GetInstance().SendScreen("Shop");
    }

    public void hide()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);
        base.hide();
    }



    /*
     * Los comerciantes 1 y 2 están activos por defecto
     * El comerciante 3 es el Curadero debe jugar el nivel dos para crearlo
     * El comerciante 4 es el Jardinero nivel 10 
     */
    public void setRandomMerchant()
    {
        // Keeps the current merchant so the reroll below never picks the same one twice in a row.
        int merchant_past = id_merchant;

        // Random.Range with ints excludes the upper bound. The garden check runs last and
        // overrides the level check: below level 10 without the garden pref the range is 1-3, and
        // with it 1-2. From level 10 it is 1-3 without the pref and 1-4 with it.
        int max_merchant = 5;
        if(MainActivity.getInstance().getNumObject("LEVEL") < 10)
        {
            max_merchant = 3;
        }
        if (AppPlayerPrefs.getValue("Garden_enabled", AppPlayerPrefs.PARAM_TYPE.INT) !="1")
        {
            max_merchant = 4;
        }

        id_merchant = Random.Range(1, max_merchant);
       

        
        // The smallest range is 1-2, so there is always another merchant to reroll to. On the
        // first call merchant_past is 0, so any result is kept.
        while (id_merchant == merchant_past)
        {
            id_merchant = Random.Range(1, max_merchant);
        }

        // Arriving at merchant 1 starts a new order when capsules are enabled and no order is
        // active.
        if (id_merchant == 1 && AppPlayerPrefs.getValue("Capsule_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1"
           && !orders_GUI.order_enabled)
        {
            b_order_first = true;
            orders_GUI.newOrder();
        }

    }

    private void Awake()
    {

        // Slot i belongs to Craft_GUI.keys[i], and UpdateSellerInventory relies on that index
        // match. The template is destroyed after cloning.
        seller_inventory_slots = new GameObject[Craft_GUI.keys.Length];
        for (int i = 0; i < Craft_GUI.keys.Length; i++ )
        {
            GameObject GO = Instantiate(seller_slot1);
            GO.transform.SetParent(Seller_slots_parent);
            // SetParent keeps the world transform by default, which can change the local scale
            // under a scaled canvas, so the scale is reset to 1.
            GO.transform.localScale = new Vector3(1,1,1);
            GO.GetComponent<ShopSlot>().gameobject_slot = GO;
            seller_inventory_slots[i] = GO;
        }
        Destroy(seller_slot1);

        /*Es necesario enviar una referencia al gameobject porque despues de hacer un movimiento
        en el GUI el objeto pierde su referencia*/
        for (int i = 0; i < buyer_slots.Length; i++)
        {
            buyer_slots[i].GetComponent<ShopSlot>().gameobject_slot = buyer_slots[i];
        }

        
        // base.hide skips the click sound that the public hide plays.
        base.hide();

    }

    public void UpdateSellerInventory()
    {
        // Resets the scroll position to the top each time the list is rebuilt.
        Seller_slots_parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        int counter = 0;
        for (int i=0; i < Craft_GUI.keys.Length; i++)
        {
            // In Seller mode a slot shows the player's owned count. The price is halved and
            // rounded up when this merchant's filter entry for the item is 0, e.g. value 7 gives
            // "4 c".
            if(merchant_mode == "Seller")
            {
                if (MainActivity.getInstance().getNumObject(Craft_GUI.keys[i]) > 0)
                {
                    seller_inventory_slots[i].SetActive(true);
                    if (Craft_GUI.merchant_filters[id_merchant - 1][i] == 0)
                    {
                        seller_inventory_slots[i].transform.GetChild(0).GetChild(0).GetComponent<Text>().text = (Mathf.Ceil(Craft_GUI.getValueByName(Craft_GUI.keys[i]) / 2f)).ToString() + " c";
                    }
                    else
                    {
                        seller_inventory_slots[i].transform.GetChild(0).GetChild(0).GetComponent<Text>().text = Craft_GUI.getValueByName(Craft_GUI.keys[i]).ToString() + " c";
                    }

                    seller_inventory_slots[i].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(Craft_GUI.keys[i]);
                    seller_inventory_slots[i].transform.GetChild(2).GetChild(0).GetComponent<Text>().text = MainActivity.getInstance().getNumObject(Craft_GUI.keys[i]).ToString();
                    seller_inventory_slots[i].GetComponent<Button>().interactable = true;
                    counter++;
                }
                else
                {
                    seller_inventory_slots[i].SetActive(false);
                }
            }else if(merchant_mode == "Buyer")
            {
                // In Buyer mode the merchant_filters entry is the merchant's remaining stock. An
                // entry of 0 hides the slot, and any other value is shown as the available count.
                if (Craft_GUI.merchant_filters[id_merchant - 1][i] != 0)
                {
                    seller_inventory_slots[i].SetActive(true);
                    seller_inventory_slots[i].transform.GetChild(0).GetChild(0).GetComponent<Text>().text = Craft_GUI.getValueByName(Craft_GUI.keys[i]).ToString() + " c";
                    seller_inventory_slots[i].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(Craft_GUI.keys[i]);
                    seller_inventory_slots[i].transform.GetChild(2).GetChild(0).GetComponent<Text>().text = Craft_GUI.merchant_filters[id_merchant - 1][i].ToString(); 
                    seller_inventory_slots[i].GetComponent<Button>().interactable = true;
                    counter++;
                }
                else
                {
                    seller_inventory_slots[i].SetActive(false);
                }
            }
            

        }
        /*items adicionales que se van a vender*/

        /*
        Condiciones para la visualizacion del emblema 
            1. Que cooking books no esten habilitados
            2. Que el nivel minimo para la visualizacion del emblema este activo
        */
        if (id_merchant == 1 && merchant_mode == "Buyer" && int.Parse(AppPlayerPrefs.getValue("build_0_level", AppPlayerPrefs.PARAM_TYPE.INT)) >= 3)
        {
            for (int i = 0; i < cooking_books.Length; i++)
            {
                if (AppPlayerPrefs.getValue(cooking_books[i]+"_enabled", AppPlayerPrefs.PARAM_TYPE.INT) != "1")
                {
                    for (int j = 0; j < seller_inventory_slots.Length; j++)
                    {
                        if (!seller_inventory_slots[j].activeSelf)
                        {
                            seller_inventory_slots[j].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getBookIcon(cooking_books[i]);
                            seller_inventory_slots[j].transform.GetChild(0).GetChild(0).GetComponent<Text>().text = cooking_books_value[i].ToString() + " c";
                            seller_inventory_slots[j].transform.GetChild(2).GetChild(0).GetComponent<Text>().text = "1";
                            seller_inventory_slots[j].SetActive(true);
                            seller_inventory_slots[j].GetComponent<Button>().interactable = true;
                            counter++;
                            break;
                        }
                    }
                }
            }
        }
        /*items adicionales que se compran a traves del curador*/
        if (id_merchant == 3 && merchant_mode == "Buyer" && int.Parse(AppPlayerPrefs.getValue("build_0_level", AppPlayerPrefs.PARAM_TYPE.INT)) >= 4)
        {
            for (int i = 0; i < magic_books.Length; i++)
            {
                if (AppPlayerPrefs.getValue(magic_books[i]+"_potion_enabled", AppPlayerPrefs.PARAM_TYPE.INT) != "1")
                {
                    for (int j = 0; j < seller_inventory_slots.Length; j++)
                    {
                        if (!seller_inventory_slots[j].activeSelf)
                        {
                            seller_inventory_slots[j].transform.GetChild(1).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getBookIcon(magic_books[i]);
                            seller_inventory_slots[j].transform.GetChild(0).GetChild(0).GetComponent<Text>().text = magic_books_value[i].ToString() + " c";
                            seller_inventory_slots[j].transform.GetChild(2).GetChild(0).GetComponent<Text>().text = "1";
                            seller_inventory_slots[j].SetActive(true);
                            seller_inventory_slots[j].GetComponent<Button>().interactable = true;
                            counter++;
                            break;
                        }
                    }
                }
            }
        }

        // Shows the player's coin total without a sign.
        if (merchant_mode == "Buyer")
        {
            user_coins_buyer.text = formatCoins(MainActivity.getInstance().getNumObject("Coin"),false);
        }
        else
        {
            user_coins_seller.text = formatCoins(MainActivity.getInstance().getNumObject("Coin"), false);
        }
        



        // Four slots per row, 70 units tall, books included; the extra row covers the remainder,
        // e.g. 9 slots give 3 rows, 8 also give 3.
        Seller_slots_parent.GetComponent<RectTransform>().sizeDelta = new Vector2(321, (counter / 4 + 1)*70);

    }

    public void UpdateBuyerInventory()
    {

        for(int i=0; i< buyer_slots.Length; i++)
        {
            // Slots past the cart's length are hidden. Because a removal shifts later entries
            // down, all slots are redrawn on each call.
            if (i < products_to_sell.Count)
            {
                buyer_slots[i].SetActive(true);
                buyer_slots[i].transform.GetChild(0).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getIcon(products_to_sell[i].key);
                // When getIcon returns null, the cart entry is treated as a book and its book icon
                // is used.
                if(buyer_slots[i].transform.GetChild(0).GetComponent<Image>().sprite == null)
                {
                    buyer_slots[i].transform.GetChild(0).GetComponent<Image>().sprite = MainActivity.getInstance().main_GUI.getBookIcon(products_to_sell[i].key);
                }
                buyer_slots[i].transform.GetChild(1).GetChild(0).GetComponent<Text>().text = products_to_sell[i].number.ToString();
            }
            else
            {
                buyer_slots[i].SetActive(false);
            }
        }
    }

    public void AddProductToSell(GameObject slot)
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);
        // The item key is taken from the seller slot's icon sprite name (second child).
        string key = slot.transform.GetChild(1).GetComponent<Image>().sprite.name;
        // checkSlot returns Count when the key is not yet in the cart, which marks a new entry.
        int id = checkSlot(key);
        if (id == products_to_sell.Count)
        {
            // A ninth distinct key is ignored, and the return comes before the slot's count is
            // lowered, so that slot stays unchanged.
            if (products_to_sell.Count < 8)
            {
                products_to_sell.Add(new Mat(key, 1));
            }
            else
            {
                return;
            }
        }
        else
        {
            // Writes back a new Mat with the count raised by one.
            products_to_sell[id] = new Mat(key, products_to_sell[id].number + 1);
        }
        /*Es necesario desactivar los objetos del inventario del vendedor despues de que se arraste*/
        int count = int.Parse(slot.transform.GetChild(2).GetChild(0).GetComponent<Text>().text) - 1;
        slot.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = count.ToString();
        if (count == 0)
        {
            slot.GetComponent<Button>().interactable = false;
        }

        UpdateBuyerInventory();

        UpdateCoins();
    }

    public void RemoveSellProduct(GameObject slot)
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);
        // Cart slots keep the icon on the first child, while seller slots keep it on the second.
        string key = slot.transform.GetChild(0).GetComponent<Image>().sprite.name;
        int id = checkSlot(key);

        // The key is in the cart, because only cart entries have a visible buyer slot.
        products_to_sell[id] = new Mat(key, products_to_sell[id].number - 1);

        if (products_to_sell[id].number < 1)
        {
            // An entry that reaches zero is removed; later entries shift down one index.
            products_to_sell.Remove(products_to_sell[id]);
        }

        // Finds the first seller slot whose icon sprite has this key and gives it back one unit,
        // re-enabling its button.
        GameObject sell_slot = getSellerSlot(key);
        /*Es necesario activar los objetos del inventario del vendedor despues de que se retire*/
        int count = int.Parse(sell_slot.transform.GetChild(2).GetChild(0).GetComponent<Text>().text) + 1;
        sell_slot.transform.GetChild(2).GetChild(0).GetComponent<Text>().text = count.ToString();
        sell_slot.GetComponent<Button>().interactable = true;

        UpdateBuyerInventory();

        UpdateCoins();
    }

    GameObject getSellerSlot(string key)
    {
        for (int i = 0; i < seller_inventory_slots.Length; i++)
        {
            if (seller_inventory_slots[i].transform.GetChild(1).GetComponent<Image>().sprite.name == key)
            {
                return seller_inventory_slots[i];
            }
        }

        return null;
    }

    void UpdateCoins()
    {
        // A Craft_GUI value of -1 means the key is not a craft item, and the book tables are tried
        // next. Books add their price once, since their slot only offers 1. In Seller mode an item
        // this merchant does not stock pays half, rounded up, e.g. 3 units of value 5 give 3 × 3 =
        // 9.
        Coins = 0;
        for(int i=0; i< products_to_sell.Count; i++)
        {
            if(Craft_GUI.getValueByName(products_to_sell[i].key) != -1)
            {
                if (Craft_GUI.getMerchantNumberByName(id_merchant, products_to_sell[i].key) == 0 && merchant_mode == "Seller")
                {
                    Coins += products_to_sell[i].number * (int)Mathf.Ceil(Craft_GUI.getValueByName(products_to_sell[i].key) / 2f);
                }
                else
                {
                    Coins += products_to_sell[i].number * Craft_GUI.getValueByName(products_to_sell[i].key);
                }
            }else if(getMagicBookValue(products_to_sell[i].key) != -1)
            {
                Coins += getMagicBookValue(products_to_sell[i].key);
            }else if (getCookingBookValue(products_to_sell[i].key) != -1)
            {
                Coins += getCookingBookValue(products_to_sell[i].key);
            }
        }
        coins_text.text = formatCoins(Coins);
        // Buying is blocked, and the total is greyed out, while the cart costs more than the coins
        // held; Seller mode never blocks.
        if (merchant_mode == "Buyer") {
            if (Coins > MainActivity.getInstance().getNumObject("Coin")) {
                transaction_btn.interactable = false;
                coins_text.color = Params.color_disable;
            }
            else {
                transaction_btn.interactable = true;
                coins_text.color = Params.color_enable;
            }
        }
        

    }

    /// <summary>
    /// Adds one thousands comma with zero padding, e.g. 12005 gives "12,005" and 1050 gives
    /// "1,050". A "+ " or "- " prefix is added for Seller or Buyer when sign is true and the amount
    /// is not 0.
    /// </summary>
    string formatCoins(int number_coins, bool sign = true)
    {
        string coins = string.Empty;
        if (number_coins >= 1000)
        {
            coins = (number_coins / 1000).ToString() + ",";
            int remainder = number_coins % 1000;
            if (remainder < 10)
            {
                coins = coins + "00" + remainder.ToString();
            }
            else if (remainder < 100)
            {
                coins = coins + "0" + remainder.ToString();
            }
            else
            {
                coins += remainder.ToString();
            }
        }
        else
        {
            coins = number_coins.ToString();
        }

        if(merchant_mode == "Seller" && number_coins != 0 && sign)
        {
            coins = "+ " + coins;
        }else if (merchant_mode == "Buyer" && number_coins != 0 && sign)
        {
            coins = "- " + coins;
        }

        return coins;
    }

    /// <summary>
    /// Linear search for the key's cart index; Count means not found.
    /// </summary>
    int checkSlot(string key)
    {
        for (int i = 0; i < products_to_sell.Count; i++)
        {
            if (products_to_sell[i].key == key)
            {
                return i;
            }
        }
        return products_to_sell.Count;
    }

    public void Sell()
    {
        SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.click);
        // With an empty or zero-value cart nothing is exchanged, but the merchant wish below still
        // counts and the screen closes.
        if (Coins != 0)
        {
            if (merchant_mode == "Seller")
            {
                MainActivity.getInstance().addNumObject("Coin", Coins);
                
                for (int i = 0; i < products_to_sell.Count; i++)
                {
                    // With one product the default third argument is used; with several, false is
                    // passed for each.
                    if (products_to_sell.Count == 1)
                    {
                        MainActivity.getInstance().removeNumObject(products_to_sell[i].key, products_to_sell[i].number);
                    }
                    else
                    {
                        MainActivity.getInstance().removeNumObject(products_to_sell[i].key, products_to_sell[i].number, false);
                    }



                    // Selling Stone feeds bonus condition 23 with the number of units sold.
                    if (products_to_sell[i].key == "Stone")
                    {
                        /*enviar wish de vender stone */
                        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 23, products_to_sell[i].number);
                    }
                }
                // Selling a full cart of 8 distinct products counts toward bonus 32.
                if(products_to_sell.Count == 8)
                {
                    WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 32, 1);
                }
                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.coin_increase);
            }else if(merchant_mode == "Buyer")
            {
                MainActivity.getInstance().removeNumObject("Coin", Coins);
                for (int i = 0; i < products_to_sell.Count; i++)
                {
                    // Ordinary goods go into the inventory and are subtracted from this merchant's
                    // stock in merchant_filters, so the next rebuild shows fewer.
                    if (getMagicBookValue(products_to_sell[i].key) == -1 && getCookingBookValue(products_to_sell[i].key) == -1)
                    { 

                        if (products_to_sell.Count == 1)
                        {
                            MainActivity.getInstance().addNumObject(products_to_sell[i].key, products_to_sell[i].number);
                        }
                        else
                        {
                            MainActivity.getInstance().addNumObject(products_to_sell[i].key, products_to_sell[i].number, false);
                        }



                        Craft_GUI.merchant_filters[id_merchant-1][ Craft_GUI.getMerchantFilterId(id_merchant, products_to_sell[i].key) ] -= products_to_sell[i].number;
                    }else if(getMagicBookValue(products_to_sell[i].key) != -1){
                        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 33, 1);
                        if (products_to_sell[i].key == magic_books[0])
                        {
                            MainActivity.getInstance().enableCraftRecipe("Health_potion");

                        }
                        else if (products_to_sell[i].key == magic_books[1])
                        {
                            MainActivity.getInstance().enableCraftRecipe("Poisonous_potion");
                        }
                        else if (products_to_sell[i].key == magic_books[2])
                        {
                            MainActivity.getInstance().enableCraftRecipe("Gulliver_potion");
                        }
                        else if (products_to_sell[i].key == magic_books[3])
                        {
                            MainActivity.getInstance().enableCraftRecipe("Invisibility_potion");
                        }
                    }
                    else if (getCookingBookValue(products_to_sell[i].key) != -1)
                    {

                        // A cooking book unlocks two recipes and records "<name>_enabled", which
                        // stops UpdateSellerInventory from offering it again.
                        WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 25, 1);
                        if (products_to_sell[i].key == cooking_books[0])
                        {
                            MainActivity.getInstance().enableCraftRecipe("Cake");
                            MainActivity.getInstance().enableCraftRecipe("Dessert");
                            AppPlayerPrefs.recordValue(cooking_books[0]+ "_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);

                        }
                        else if (products_to_sell[i].key == cooking_books[1])
                        {
                            MainActivity.getInstance().enableCraftRecipe("Sandwitch");
                            MainActivity.getInstance().enableCraftRecipe("Dish");
                            AppPlayerPrefs.recordValue(cooking_books[1] + "_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);
                        }


                    }


                }

                SoundManagerActivity.getInstance().PlaySound(SoundManagerActivity.coin_decrease);

            }

        }
        // Counts a visit to merchants 1 to 3 on every Sell call, including empty ones.
        if (id_merchant == 1)
        {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 27, 1);
        }
        else if (id_merchant == 2)
        {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 16, 1);
        }
        else if (id_merchant == 3)
        {
            WishActivity.getInstance().updateCondition(Wish.CONDITION_TYPE.Bonus, 20, 1);
        }
        hide();
    }

    public void ShowDialog()
    {



        // On the first meeting the presentation plays first; the coroutine then marks the merchant
        // as met and calls this method again.
        if (int.Parse(AppPlayerPrefs.getValue("Merchant" + id_merchant + "_enabled", AppPlayerPrefs.PARAM_TYPE.INT)) == 0)
        {
            StartCoroutine(MerchantPresentation());
        }
        else
        {
            is_visible = true;
            Dialog.SetActive(true);
            // The true argument also returns inactive children and Dialog's own Transform, so
            // every part of the dialog is switched on before the order button is set.
            Transform[] childs = Dialog.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in childs)
            {
                child.gameObject.SetActive(true);
            }

            dialog_merchant1.sprite = Merchant_sprite[id_merchant - 1];
            dialog_merchant2.sprite = Merchant_sprite[id_merchant - 1];
            dialog_btn1_text.text = Language.Get("buy", "General").ToUpper();
            dialog_btn2_text.text = Language.Get("sell", "General").ToUpper();
            // The order button appears only at merchant 1, with capsules enabled, no active order
            // and b_order_first set; the client icon uses the one-based id_client.
            if (AppPlayerPrefs.getValue("Capsule_enabled", AppPlayerPrefs.PARAM_TYPE.INT) == "1"
                && !orders_GUI.order_enabled && id_merchant == 1 && b_order_first)

            {

                order_btn.SetActive(true);
                client_icon.sprite = Client_sprite[orders_GUI.id_client-1];
            }
            else
            {
                order_btn.SetActive(false);
            }


        }

    }

    IEnumerator MerchantPresentation()
    {
        MainActivity.getInstance().TypeTextMessage(Language.Get("Merchant" + id_merchant + "_presentation", "Arco_dialog"),0, id_merchant);

        // Waits 12 seconds while the presentation text is shown before the buy/sell dialog opens.
        yield return new WaitForSeconds(12);
        AppPlayerPrefs.recordValue("Merchant" + id_merchant + "_enabled", "1", AppPlayerPrefs.PARAM_TYPE.INT);
        ShowDialog();

    }


    public void HideDialog()
    {
        is_visible = false;
        Dialog.SetActive(false);
    }

    /// <summary>
    /// The mode must be stored before show, which reads it. HideDialog clears is_visible, so it is
    /// set again afterwards to keep the screen counted as visible.
    /// </summary>
    public void StartMerchantMode(string _mode)
    {
        merchant_mode = _mode;
        show();
        HideDialog();
        is_visible = true;
    }

    /// <summary>
    /// Opens the orders screen and closes the shop.
    /// </summary>
    public void showOrdersGUI()
    {
        orders_GUI.show();
        hide();
    }

}
