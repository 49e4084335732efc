/*
 * Builds and drives an in-game shop screen where the player can buy goods, hire pirates, sell
 * items or dismiss crew, shown as a scrollable column of rows. OpenShop reads a '<'-separated list
 * whose first token names the kind of shop and stores it in TAG. OpenShopSell lists the ship's own
 * inventory, or its crew when TAG is the tavern. Both first destroy the previous rows. The text of
 * the INFO label ("BUY", "HIRE", "SELL" or "KICK") doubles as the current mode, which ShopBuyLogic
 * reads every frame to send a click on a row's BUY object to TryToBuy, TryToSell or TryToKick.
 * Each row's GameObject name holds the crew or inventory index that those methods act on.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShopSystem : MonoBehaviour
{
    /// <summary>
    /// Set in Start to the ShopSystem that started last, so other code can reach the shop without a
    /// reference.
    /// </summary>
    public static ShopSystem instance;
    /// <summary>
    /// Rewritten every frame by ShopBuyLogic with the ship's gold, and pulsed with its TweenScale
    /// after each transaction.
    /// </summary>
    public UILabel OWN_GOLD;
    /// <summary>
    /// Rows currently on screen. A row's position in this list is the slot number TryToBuy uses for
    /// its button animations.
    /// </summary>
    public List<ShopItem> ShopItems = new List<ShopItem>();
    /// <summary>
    /// ShopBuyLogic treats a raycast hit whose position equals this object's position as a drag on
    /// the background.
    /// </summary>
    public GameObject BACK;
    /// <summary>
    /// Row prefab for goods offered in buy mode. The row must carry ShopItem and TweenPosition
    /// components.
    /// </summary>
    public GameObject ShopItemPrefab;
    /// <summary>
    /// Row prefab for the ship's own inventory in sell mode.
    /// </summary>
    public GameObject ShopOwnItemPrefab;
    /// <summary>
    /// Row prefab for pirates offered for hire.
    /// </summary>
    public GameObject PiratePrefab;
    /// <summary>
    /// Row prefab for the ship's own crew in kick mode.
    /// </summary>
    public GameObject OwnPiratePrefab;
    /// <summary>
    /// The text set here is also the mode that ShopBuyLogic compares against to pick which action a
    /// click performs.
    /// </summary>
    public UILabel INFO;
    /// <summary>
    /// Kind of shop from the last OpenShop call. ShopOwnList and TryToBuy branch on it, so OpenShop
    /// must run before OpenShopSell if the tavern's kick list is wanted.
    /// </summary>
    internal string TAG;

    /// <summary>
    /// Pointer hit point from the previous frame. Scrolling moves rows by the change from this
    /// value.
    /// </summary>
    Vector3 first;
    /// <summary>
    /// True once first has been seeded during the current press on the background.
    /// </summary>
    bool firsted;
    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Items is a shop kind followed by ids, for example "food_shop&lt;3&lt;7" lists Tiles 3 and 7
    /// for purchase.
    /// </summary>
    public void OpenShop(string Items)
    {
        // Old rows are removed first so the new list starts at slot 0 and does not overlap earlier
        // rows.
        ClearCurrentItems();
        ShopBuyList(Items);
    }

    /// <summary>
    /// Uses TAG from the previous OpenShop to choose between the crew list and the inventory list.
    /// </summary>
    public void OpenShopSell()
    {
        ClearCurrentItems();
        ShopOwnList();
    }

    void ClearCurrentItems()
    {
        for (int i = 0; i < ShopItems.Count; i++)
        {
            // Each row's GameObject is destroyed. Unity completes the removal at the end of the
            // frame, but the list is emptied right away.
            Destroy(ShopItems[i].gameObject);
        }
        ShopItems.Clear();
    }

    void ShopBuyList(string Items)
    {
        // Empty tokens are dropped, so "tavern_shop<" yields the single entry "tavern_shop". The
        // string must contain at least one non-empty token, because entry 0 is read
        // unconditionally.
        string[] new_item_array = Items.Split(new char[] { '<' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (new_item_array[0] == "weapon_shop" || new_item_array[0] == "food_shop" || new_item_array[0] == "goods_shop" || new_item_array[0] == "ships_shop")
        {
            INFO.text = "BUY";
        }
        if (new_item_array[0] == "tavern_shop")
        {
            INFO.text = "HIRE";
        }
        // Kept for ShopOwnList and TryToBuy, which run later and no longer have the string.
        TAG = new_item_array[0];
        // For the tavern, the tokens after the kind are not used. Candidates come from the ship's
        // Crew entries whose TEAM is 3.
        if (TAG == "tavern_shop")
        {
            // ll counts the rows placed so far, so rows stack without gaps even though the crew
            // indices i skip members who are not for hire.
            int ll = 0;
            for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
            {
                if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 3)
                {
                    GameObject FSS = Instantiate(PiratePrefab) as GameObject;
                    FSS.transform.parent = transform;
                    FSS.transform.localPosition = Vector3.zero;
                    FSS.transform.localScale = new Vector3(1, 1, 1);

                    ShopItem SHIT = FSS.GetComponent<ShopItem>();

                    // The row name stores the crew index. ShopBuyLogic parses it and passes it to
                    // TryToBuy as data1.
                    SHIT.name = i.ToString();

                    TweenPosition PUSSY = FSS.GetComponent<TweenPosition>();
                    // Each row tweens to 2 units below the one before it. The third row (ll = 2)
                    // goes to local y = -4.
                    PUSSY.to = Vector3.zero + new Vector3(0, -2 * ll, 0);
                    PUSSY.Play(true);

                    SHIT.INFO.text = Engine.instance.OurShipDATA.Crew[i].name;
                    // The displayed price is the salary truncated to an int, while TryToBuy
                    // compares the untruncated salary against gold.
                    SHIT.PRICE.text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.SALARY).ToString();
                    // The first line shows AGE after the "LV" prefix. The second line is the class
                    // name, looked up in ClassNames by BASE_GROUP.
                    SHIT.DESC1.text = "LV " + Engine.instance.OurShipDATA.Crew[i].STATS.AGE.ToString() + "\n" +
                    Engine.instance.ClassNames[Engine.instance.OurShipDATA.Crew[i].STATS.BASE_GROUP];

                    SHIT.DESC2.text = Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY1 + "\n" +
                    Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY2;

                    ll++;
                    ShopItems.Add(SHIT);
                }
            }
        }
        else
        {
            // Tokens from index 1 are item ids. Token i becomes row i-1, so the first item sits at
            // local y = 0.
            for (int i = 1; i < new_item_array.Length; i++)
            {
                GameObject FSS = Instantiate(ShopItemPrefab) as GameObject;
                FSS.transform.parent = transform;
                FSS.transform.localPosition = Vector3.zero;
                FSS.transform.localScale = new Vector3(1, 1, 1);
                ShopItem SHIT = FSS.GetComponent<ShopItem>();

                TweenPosition PUSSY = FSS.GetComponent<TweenPosition>();
                PUSSY.to = Vector3.zero + new Vector3(0, -2 * (i - 1), 0);
                PUSSY.Play(true);

                // Weapon ids of 1000 or more select a ranged weapon at id-1000. For example,
                // "1005" reads RangedWeapons[5] and "7" reads Weapons[7].
                if (new_item_array[0] == "weapon_shop")
                {
                    if (int.Parse(new_item_array[i]) >= 1000)
                    {
                        // The displayed speed is (35 - DELAY*3)/10. A DELAY of 5 gives (35 -
                        // 15)/10 = 2.00.
                        float speed = (35 - Engine.instance.Equips.RangedWeapons[int.Parse(new_item_array[i]) - 1000].DELAY * 3) / 10f;
                        // TryToBuy identifies the weapon by comparing translated tags with this
                        // label text, so the label must stay exactly the translated tag.
                        SHIT.INFO.text = Language.GetTranslation(Engine.instance.Equips.RangedWeapons[int.Parse(new_item_array[i]) - 1000].TAG);
                        SHIT.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[int.Parse(new_item_array[i]) - 1000].COST).ToString();
                        // RANGE and KNOK are shown divided by 100 with two decimals, so 250
                        // displays as "2.50". The bracketed hex codes are NGUI label colour tags.
                        SHIT.DESC1.text = "DMG " + "[FFFF35]" + Engine.instance.Equips.RangedWeapons[int.Parse(new_item_array[i]) - 1000].DAMAGE.ToString() + "[-]" + "\nRANGE " + "[FFFF35]" + string.Format("{0:0.00}", Engine.instance.Equips.RangedWeapons[int.Parse(new_item_array[i]) - 1000].RANGE / 100f) + "[-]";
                        SHIT.DESC2.text = "SPEED " + "[FFFF35]" + string.Format("{0:0.00}", speed) + "[-]" + "\nKNOK " + "[FFFF35]" + string.Format("{0:0.00}", Engine.instance.Equips.RangedWeapons[int.Parse(new_item_array[i]) - 1000].KNOK / 100f) + "[-]";
                    }
                    else
                    {
                        // Melee branch, with the same layout and formulas as the ranged branch,
                        // indexing Weapons directly by the id.
                        float speed = (35 - Engine.instance.Equips.Weapons[int.Parse(new_item_array[i])].DELAY * 3) / 10f;
                        SHIT.INFO.text = Language.GetTranslation(Engine.instance.Equips.Weapons[int.Parse(new_item_array[i])].TAG);
                        SHIT.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[int.Parse(new_item_array[i])].COST).ToString();
                        SHIT.DESC1.text = "DMG " + "[FFFF35]" + Engine.instance.Equips.Weapons[int.Parse(new_item_array[i])].DAMAGE.ToString() + "[-]" + "\nRANGE " + "[FFFF35]" + string.Format("{0:0.00}", Engine.instance.Equips.Weapons[int.Parse(new_item_array[i])].RANGE / 100f) + "[-]";
                        SHIT.DESC2.text = "SPEED " + "[FFFF35]" + string.Format("{0:0.00}", speed) + "[-]" + "\nKNOK " + "[FFFF35]" + string.Format("{0:0.00}", Engine.instance.Equips.Weapons[int.Parse(new_item_array[i])].KNOK / 100f) + "[-]";
                    }
                }
                else if (new_item_array[0] == "food_shop")
                {
                    // Food, goods and ship rows all index Engine.instance.Tiles. TryToBuy later
                    // finds the tile again by this NAME.
                    SHIT.INFO.text = Engine.instance.Tiles[int.Parse(new_item_array[i])].NAME;
                    SHIT.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[int.Parse(new_item_array[i])].COST).ToString();
                    SHIT.DESC2.text = string.Empty;
                }
                else if (new_item_array[0] == "goods_shop")
                {
                    SHIT.INFO.text = Engine.instance.Tiles[int.Parse(new_item_array[i])].NAME;
                    SHIT.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[int.Parse(new_item_array[i])].COST).ToString();
                    SHIT.DESC1.text = string.Empty;
                    SHIT.DESC2.text = string.Empty;
                }
                else if (new_item_array[0] == "ships_shop")
                {
                    SHIT.INFO.text = Engine.instance.Tiles[int.Parse(new_item_array[i])].NAME;
                    SHIT.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[int.Parse(new_item_array[i])].COST).ToString();
                    SHIT.DESC1.text = string.Empty;
                    SHIT.DESC2.text = string.Empty;
                }
                // Rows are appended in display order, so list index and slot number match.
                ShopItems.Add(SHIT);
            }
        }
    }

    void ShopOwnList()
    {
        // The default mode is selling. The tavern switches to dismissing crew instead.
        INFO.text = "SELL";
        if (TAG == "tavern_shop")
        {
            INFO.text = "KICK";
        }
        if (TAG == "tavern_shop")
        {
            int ll = 0;
            // The crew list appears only when Pirates(0) exceeds 1. The AMOUNT > ll+1 test caps it
            // at AMOUNT-1 rows, so with AMOUNT 3 at most 2 rows appear.
            int AMOUNT = Engine.instance.OurShipDATA.Pirates(0);
            if (AMOUNT > 1)
            {
                for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
                {
                    // Only crew on TEAM 0 are listed, and the member whose name matches the
                    // captain's is excluded.
                    if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 && AMOUNT > (ll + 1) && STATE.instance.captain_name != Engine.instance.OurShipDATA.Crew[i].name)
                    {
                        GameObject FSS = Instantiate(OwnPiratePrefab) as GameObject;
                        FSS.transform.parent = transform;
                        // The row name carries the crew index, which ShopBuyLogic parses and
                        // passes to TryToKick.
                        FSS.transform.name = i.ToString();
                        FSS.transform.localPosition = Vector3.zero;
                        FSS.transform.localScale = new Vector3(1, 1, 1);

                        ShopItem SHIT = FSS.GetComponent<ShopItem>();

                        SHIT.name = i.ToString();

                        TweenPosition PUSSY = FSS.GetComponent<TweenPosition>();
                        PUSSY.to = Vector3.zero + new Vector3(0, -2 * ll, 0);
                        PUSSY.Play(true);

                        SHIT.INFO.text = Engine.instance.OurShipDATA.Crew[i].name;
                        SHIT.PRICE.text = ((int)Engine.instance.OurShipDATA.Crew[i].STATS.SALARY).ToString();
                        // EXP is shown truncated to an int.
                        SHIT.DESC1.text = "AGE " + Engine.instance.OurShipDATA.Crew[i].STATS.AGE.ToString() + "\nEXP " + ((int)Engine.instance.OurShipDATA.Crew[i].STATS.EXP()).ToString();

                        SHIT.DESC2.text = Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY1 + "\n" +
                        Engine.instance.OurShipDATA.Crew[i].STATS.ABILITY2;
                        ll++;
                        ShopItems.Add(SHIT);
                    }
                }
            }
        }
        else
        {
            // One row per inventory entry. The row name is the entry's position in
            // OurShipDATA.ITEMS, which TryToSell uses directly.
            for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
                GameObject FSS = Instantiate(ShopOwnItemPrefab) as GameObject;
                FSS.transform.parent = transform;
                FSS.transform.localPosition = Vector3.zero;
                FSS.transform.localScale = new Vector3(1, 1, 1);
                ShopItem SHIT = FSS.GetComponent<ShopItem>();
                SHIT.name = i.ToString();
                TweenPosition PUSSY = FSS.GetComponent<TweenPosition>();
                PUSSY.to = Vector3.zero + new Vector3(0, -2 * i, 0);
                PUSSY.Play(true);

                // The meaning of index depends on category: it points into Equips.ITEMS for
                // weapons, Tiles for tiles and PassiveItems for passive items.
                int SH_ID = Engine.instance.OurShipDATA.ITEMS[i].index;

                // Melee ("wep") and ranged ("r wep") entries both point into Equips.ITEMS, so they
                // share one display.
                if (Engine.instance.OurShipDATA.ITEMS[i].category == "wep" || Engine.instance.OurShipDATA.ITEMS[i].category == "r wep")
                {
                    SHIT.INFO.text = "[FF8888]" + Engine.instance.Equips.ITEMS[SH_ID].WEAPON_NAME + "[-]";
                    // Sells against the PRICE stored on the weapon instance, which TryToBuy sets
                    // to the price paid.
                    SHIT.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice((int)Engine.instance.Equips.ITEMS[SH_ID].PRICE).ToString();
                    SHIT.DESC1.text = "DMG " + "[FFFF35]" + ((int)Engine.instance.Equips.ITEMS[SH_ID].DAMAGE).ToString() + "[-]" + "\nRANGE " + "[FFFF35]" + string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[SH_ID].RANGE / 100f).ToString() + "[-]";
                    float speed = (35 - Engine.instance.Equips.ITEMS[SH_ID].DELAY * 3) / 10f;
                    SHIT.DESC2.text = "SPEED " + "[FFFF35]" + string.Format("{0:0.00}", speed).ToString() + "[-]" + "\nKNOK " + "[FFFF35]" + string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[SH_ID].KNOK / 100f).ToString() + "[-]";
                }
                else if (Engine.instance.OurShipDATA.ITEMS[i].category == "tiles")
                {
                    SHIT.INFO.text = "[88FF88]" + Engine.instance.Tiles[SH_ID].NAME + "[-]";
                    SHIT.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Tiles[SH_ID].COST).ToString();
                    // Tiles and passive items stack, so the row shows how many the ship holds.
                    SHIT.DESC1.text = "Amount: " + Engine.instance.OurShipDATA.ITEMS[i].amount;
                    SHIT.DESC2.text = string.Empty;
                }
                else if (Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
                {
                    SHIT.INFO.text = "[8888FF]" + Language.GetTranslation(Engine.instance.Equips.PassiveItems[SH_ID].TAG) + "[-]";
                    SHIT.PRICE.text = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Equips.PassiveItems[SH_ID].price).ToString();
                    SHIT.DESC1.text = "Amount: " + Engine.instance.OurShipDATA.ITEMS[i].amount;
                    SHIT.DESC2.text = string.Empty;
                }
                ShopItems.Add(SHIT);
            }
        }
    }

    void Update()
    {
        // Shop input is handled only when a main camera exists, at least one shop activator is
        // open and the simulation is not paused.
        if (Camera.main == null || Opens() == 0 || Simulation.instance.pause)
            return;
        ShopBuyLogic();
    }

    /// <summary>
    /// item is a position in OurShipDATA.ITEMS. The sell price is credited, then the stack is
    /// reduced by one.
    /// </summary>
    public void TryToSell(int item)
    {
        if (Engine.instance.OurShipDATA.ITEMS[item].category != "tiles")
        {
            if (Engine.instance.OurShipDATA.ITEMS[item].category == "passive")
            {
                // Passive items are priced from PassiveItems. All other non-tile categories are
                // priced from the Equips.ITEMS entry.
                Engine.instance.OurShipDATA.GOLD += Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Equips.PassiveItems[Engine.instance.OurShipDATA.ITEMS[item].index].price);
            }
            else
            {
                Engine.instance.OurShipDATA.GOLD += Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice((int)Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.ITEMS[item].index].PRICE);
            }

            // A stack of 1 or less is removed entirely. A stack of 3 drops to 2 and keeps its row.
            if (Engine.instance.OurShipDATA.ITEMS[item].amount <= 1)
            {
                Engine.instance.OurShipDATA.ITEMS.RemoveAt(item);
            }
            else
            {
                Engine.instance.OurShipDATA.ITEMS[item].amount -= 1;
            }
        }
        else
        {
            Engine.instance.OurShipDATA.GOLD += Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopSellPrice(Engine.instance.Tiles[Engine.instance.OurShipDATA.ITEMS[item].index].COST);

            if (Engine.instance.OurShipDATA.ITEMS[item].amount <= 1)
            {
                Engine.instance.OurShipDATA.ITEMS.RemoveAt(item);
            }
            else
            {
                Engine.instance.OurShipDATA.ITEMS[item].amount -= 1;
            }
        }

        SFX.instance.PlaySound("click", false, Vector3.zero);
        OWN_GOLD.GetComponent<TweenScale>().Reset();
        OWN_GOLD.GetComponent<TweenScale>().Play(true);
        // The list is rebuilt because RemoveAt shifts the positions that the remaining row names
        // refer to.
        OpenShopSell();
    }

    /// <summary>
    /// index is a crew index taken from a row name.
    /// </summary>
    public void TryToKick(int index)
    {
        // TEAM 3 is the value the tavern hire list selects, so a dismissed member shows up there
        // afterwards.
        Engine.instance.OurShipDATA.Crew[index].STATS.TEAM = 3;
        // The emblem sprite and GROUP are set to 9, and ApplyOffset refreshes the emblem. Hiring
        // later restores both from BASE_GROUP.
        Engine.instance.OurShipDATA.Crew[index].emblemtile._sprite = 9;
        Engine.instance.OurShipDATA.Crew[index].STATS.GROUP = 9;
        Engine.instance.OurShipDATA.Crew[index].emblemtile.ApplyOffset();
        Engine.instance.OurShipDATA.ourmaxhp = 0.1f;

        SFX.instance.PlaySound("click", false, Vector3.zero);
        OWN_GOLD.GetComponent<TweenScale>().Reset();
        OWN_GOLD.GetComponent<TweenScale>().Play(true);
        OpenShopSell();
    }

    /// <summary>
    /// item is the clicked row's label text, and shop_item_slot is that row's position in ShopItems
    /// for the feedback animations. data1 is used only by the tavern, as a crew index.
    /// </summary>
    public void TryToBuy(string item, int shop_item_slot, int data1)
    {
        if (TAG == "weapon_shop")
        {
            // Weapons are matched by translated tag, first among melee weapons and then among
            // ranged ones. The loops do not stop at a match, so every weapon whose translated tag
            // equals item is processed.
            for (int i = 0; i < Engine.instance.Equips.Weapons.Count; i++)
            {
                if (Language.GetTranslation(Engine.instance.Equips.Weapons[i].TAG) == item)
                {
                    if (Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[i].COST) <= Engine.instance.OurShipDATA.GOLD)
                    {
                        // The next lines treat the last entry of Equips.ITEMS as the weapon just
                        // generated. They record the price paid there, which selling later reads.
                        Engine.instance.Equips.GenerateWeapon(true, 1, 0, i);
                        Engine.instance.Equips.ITEMS[Engine.instance.Equips.ITEMS.Count - 1].PRICE = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[i].COST);
                        Item new_item = new Item();
                        // The inventory entry points at that Equips.ITEMS position rather than at
                        // the Weapons catalogue index.
                        new_item.index = Engine.instance.Equips.ITEMS.Count - 1;
                        new_item.category = "wep";
                        new_item.amount = 1;
                        Engine.instance.OurShipDATA.ITEMS.Add(new_item);
                        // The same final price used in the affordability check is deducted.
                        Engine.instance.OurShipDATA.GOLD -= Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.Weapons[i].COST);

                        OWN_GOLD.GetComponent<TweenScale>().Reset();
                        OWN_GOLD.GetComponent<TweenScale>().Play(true);
                        // Feedback: the TweenColor under the BUY button's parent and the button's
                        // own TweenScale are restarted.
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Reset();
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Play(true);
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Reset();
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Play(true);
                        SFX.instance.PlaySound("click", false, Vector3.zero);
                    }
                }
            }

            for (int i = 0; i < Engine.instance.Equips.RangedWeapons.Count; i++)
            {
                if (Language.GetTranslation(Engine.instance.Equips.RangedWeapons[i].TAG) == item)
                {
                    if (Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[i].COST) <= Engine.instance.OurShipDATA.GOLD)
                    {
                        // Ranged counterpart of the melee purchase, tagged "r wep" so sell mode
                        // prices it from Equips.ITEMS in the same way.
                        Engine.instance.Equips.GenerateWeapon(false, 1, 0, i);
                        Engine.instance.Equips.ITEMS[Engine.instance.Equips.ITEMS.Count - 1].PRICE = Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[i].COST);
                        Item new_item = new Item();
                        new_item.index = Engine.instance.Equips.ITEMS.Count - 1;
                        new_item.category = "r wep";
                        new_item.amount = 1;
                        Engine.instance.OurShipDATA.ITEMS.Add(new_item);
                        Engine.instance.OurShipDATA.GOLD -= Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Equips.RangedWeapons[i].COST);

                        OWN_GOLD.GetComponent<TweenScale>().Reset();
                        OWN_GOLD.GetComponent<TweenScale>().Play(true);
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Reset();
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Play(true);
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Reset();
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Play(true);
                        SFX.instance.PlaySound("click", false, Vector3.zero);
                    }
                }
            }
        }
        else if (TAG == "food_shop" || TAG == "goods_shop" || TAG == "ships_shop")
        {
            // Food, goods and ships are all Tiles, found by NAME.
            for (int i = 0; i < Engine.instance.Tiles.Count; i++)
            {
                if (Engine.instance.Tiles[i].NAME == item)
                {
                    if (Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[i].COST) <= Engine.instance.OurShipDATA.GOLD)
                    {
                        // A tile already held in the "tiles" category increases that stack by one.
                        // Otherwise a new entry with amount 1 is added.
                        bool HAS = false;
                        for (int ii = 0; ii < Engine.instance.OurShipDATA.ITEMS.size; ii++)
                        {
                            if (Engine.instance.OurShipDATA.ITEMS[ii].index == i && Engine.instance.OurShipDATA.ITEMS[ii].category == "tiles")
                            {
                                Debug.Log(Engine.instance.OurShipDATA.ITEMS[ii].amount);
                                Debug.Log(Engine.instance.OurShipDATA.ITEMS[ii].category);

                                Engine.instance.OurShipDATA.ITEMS[ii].amount++;

                                HAS = true;
                                break;
                            }
                        }
                        if (!HAS)
                        {
                            Item new_item = new Item();
                            new_item.index = i;
                            new_item.category = "tiles";
                            new_item.amount = 1;
                            Engine.instance.OurShipDATA.ITEMS.Add(new_item);
                        }
                        Engine.instance.OurShipDATA.GOLD -= Engine.instance.OurShipDATA.SIM_LOGIC.GetFinalShopPrice(Engine.instance.Tiles[i].COST);
                        OWN_GOLD.GetComponent<TweenScale>().Reset();
                        OWN_GOLD.GetComponent<TweenScale>().Play(true);
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Reset();
                        ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Play(true);
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Reset();
                        ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Play(true);
                        SFX.instance.PlaySound("click", false, Vector3.zero);
                    }
                    // The search ends at the first name match, whether or not the purchase went
                    // through.
                    break;
                }
            }
        }
        else if (TAG == "tavern_shop")
        {
            // The pirate is hired only if still on TEAM 3. The row list could be stale between
            // frames.
            if (Engine.instance.OurShipDATA.Crew[data1].STATS.TEAM == 3)
            {
                // The untruncated salary is compared with gold, but the truncated amount is
                // deducted. A salary of 120.7 with 121 gold passes and costs 120.
                if (Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY <= Engine.instance.OurShipDATA.GOLD)
                {
                    Engine.instance.OurShipDATA.GOLD -= (int)Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY;
                    Engine.instance.OurShipDATA.Crew[data1].STATS.TEAM = 0;

                    // After hiring, the salary drops to half for crew with the "Greedy" ability,
                    // or to a third otherwise, so 90 becomes 45 or 30.
                    if (Engine.instance.OurShipDATA.Crew[data1].STATS.HasAbility("Greedy"))
                    {
                        Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY /= 2;
                    }
                    else
                    {
                        Engine.instance.OurShipDATA.Crew[data1].STATS.SALARY /= 3;
                    }

                    // The island binding is cleared. goingto is zeroed before GOTO and set to the
                    // island centre afterwards, and random pathing is blocked, so the new member
                    // walks to the ship's island.
                    Engine.instance.OurShipDATA.Crew[data1].STATS.BOUNDTO = Vector3.zero;
                    Engine.instance.OurShipDATA.Crew[data1].STATS.BOUNDTO_RANGE = 0;
                    Vector3 ISLAND = Engine.instance.OurShipDATA.IslandCenter();
                    Engine.instance.OurShipDATA.Crew[data1].goingto = Vector3.zero;

                    Engine.instance.OurShipDATA.Crew[data1].GOTO(ISLAND);
                    Engine.instance.OurShipDATA.Crew[data1].goingto = ISLAND;
                    Engine.instance.OurShipDATA.Crew[data1].block_randompath = true;

                    // GROUP and the emblem sprite are restored from BASE_GROUP, undoing the 9 set
                    // when crew is dismissed.
                    Engine.instance.OurShipDATA.Crew[data1].STATS.GROUP = Engine.instance.OurShipDATA.Crew[data1].STATS.BASE_GROUP;
                    Engine.instance.OurShipDATA.Crew[data1].emblemtile._sprite = Engine.instance.OurShipDATA.Crew[data1].STATS.GROUP;
                    Engine.instance.OurShipDATA.Crew[data1].emblemtile.ApplyOffset();
                    Engine.instance.OurShipDATA.ourmaxhp = 0.1f;
                    // The pirate is dropped from the island registry by name.
                    IslandGenerator.instance.RemovePirateFromIslandRegistery(Engine.instance.OurShipDATA.Crew[data1].name);

                    OWN_GOLD.GetComponent<TweenScale>().Reset();
                    OWN_GOLD.GetComponent<TweenScale>().Play(true);
                    ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Reset();
                    ShopItems[shop_item_slot].BUY.transform.parent.gameObject.GetComponentInChildren<TweenColor>().Play(true);
                    ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Reset();
                    ShopItems[shop_item_slot].BUY.GetComponent<TweenScale>().Play(true);
                    SFX.instance.PlaySound("click", false, Vector3.zero);
                    // Reopening the tavern rebuilds the hire list, so the hired pirate's row
                    // disappears and the remaining rows close up.
                    OpenShop("tavern_shop<");
                }
            }
        }
    }

    /// <summary>
    /// Runs every frame while a shop is open. It refreshes the gold label, casts a ray up to 1000
    /// units from the pointer, handles clicks on BUY buttons and scrolls the rows while the button
    /// is held.
    /// </summary>
    public void ShopBuyLogic()
    {
        OWN_GOLD.text = "[FFFF00]" + Engine.instance.OurShipDATA.GOLD.ToString() + "[-] [FFFFFF]GOLD[-]";
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000))
        {
            if (Input.GetMouseButtonDown(0))
            {
                for (int i = 0; i < ShopItems.Count; i++)
                {
                    if (hit.collider.gameObject == ShopItems[i].BUY.gameObject)
                    {
                        // The mode comes from the INFO text. In SELL, KICK and HIRE modes the row
                        // name is parsed as an index. Plain buying passes 0 as data1, which the
                        // buy branches ignore.
                        if (INFO.text == "SELL")
                        {
                            TryToSell(int.Parse(ShopItems[i].name));
                        }
                        else if (INFO.text == "KICK")
                        {
                            TryToKick(int.Parse(ShopItems[i].name));
                        }
                        else if (INFO.text == "HIRE")
                        {
                            TryToBuy(ShopItems[i].INFO.text, i, int.Parse(ShopItems[i].name));
                        }
                        else
                        {
                            TryToBuy(ShopItems[i].INFO.text, i, 0);
                        }
                        // Returns right after one action, because TryToSell, TryToKick and a hire
                        // rebuild ShopItems, and continuing the loop would read destroyed rows.
                        return;
                    }
                }
            }
            // A hit counts as the background only if its position equals BACK's position exactly.
            if (hit.collider.gameObject.transform.position == BACK.transform.position)
            {
                if (Input.GetMouseButton(0))
                {
                    // On the first frame of a press, first is seeded with the current point so the
                    // first delta is zero and rows do not jump.
                    if (!firsted)
                    {
                        first = hit.point;
                        firsted = true;
                    }
                    for (int i = 0; i < ShopItems.Count; i++)
                    {
                        // Rows move by 1.5 times the vertical pointer movement. A pointer rise of
                        // 0.2 moves them up 0.3.
                        ShopItems[i].transform.position += new Vector3(0, (hit.point.y - first.y) * 1.5f, 0);
                    }
                    // Reset every frame, so each frame moves the rows only by that frame's change.
                    first = hit.point;
                }
                else
                {
                    firsted = false;
                }
            }
            else
            {
                // While the button is held over any other collider, such as a row, scrolling
                // continues using the last point. first is updated whether or not the button is
                // down.
                if (Input.GetMouseButton(0))
                {
                    for (int i = 0; i < ShopItems.Count; i++)
                    {
                        ShopItems[i].transform.position += new Vector3(0, (hit.point.y - first.y) * 1.5f, 0);
                    }
                }
                first = hit.point;
            }
        }
    }

    /// <summary>
    /// Counts the open shop activators. Update only checks whether the result is zero.
    /// </summary>
    public int Opens()
    {
        int ak = 0;

        for (int i = 0; i < Engine.instance.shop_activators.Count; i++)
        {
            if (Engine.instance.shop_activators[i].open)
            {
                ak++;
            }
        }

        return ak;
    }
}
