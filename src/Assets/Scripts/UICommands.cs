/*
 * Turns NGUI button presses into game actions for the pause menu, crew cards, equipment picker,
 * ship builder and deck commands. Most methods take the pressed control's Transform and read their
 * arguments from its GameObject name, often as underscore-separated fields such as a crew index or
 * an item index. ShowInfo fills one of four PauseMenu tooltip panels, and HideInfo collapses all
 * of them. The Enable* methods store the pirate and slot kind being edited in equip_pi_index and
 * equip_wep; ShowEquipsToEquip then lists matching inventory items, and FinalEquip swaps the
 * chosen item in, calling PassiveEffect to apply passive items. Game state lives in singletons
 * such as Engine, STATE, PauseMenu and Simulation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Scene component reached through the static instance. Most public methods decode the pressed
/// control's name, so renaming a button or its parent in the scene changes which branch it reaches,
/// or makes a parse throw.
/// </summary>
public class UICommands : MonoBehaviour
{
    /// <summary>
    /// Singleton handle assigned in Start. It stays null until this component's Start has run.
    /// Methods here also call back through it, for example instance.ShowEquipsToEquip and
    /// instance.HideInfo.
    /// </summary>
    public static UICommands instance;
    /// <summary>
    /// Crew index of the pirate whose equipment is being changed. EnableEquipMelee,
    /// EnableEquipRanged, EnableEquipPassive and PaySalary write it from the first name field.
    /// ShowEquipsToEquip, FinalEquip, PassiveEffect and ShowInfo's equip_ branch read it, so an
    /// Enable call has to come before any of those.
    /// </summary>
    internal int equip_pi_index;
    /// <summary>
    /// Slot kind being edited: wep, r wep or passive. It has to equal an inventory Item.category
    /// exactly, because ShowEquipsToEquip filters on it and FinalEquip chooses its swap rules by
    /// it. It is also uppercased into the picker header, which gives for example GIVE R WEP TO.
    /// </summary>
    internal string equip_wep = "wep";
    public List<UILabel> Commands = new List<UILabel>();
    /// <summary>
    /// Time.time value before which the sail button is ignored. PirateAction moves it 2 seconds
    /// ahead on every press that passes the first checks, and 10 seconds ahead when sailing starts.
    /// </summary>
    internal float sail_delay;
    /// <summary>
    /// Menu button pressed while a different menu was open. Clicking the separator makes MenuSet
    /// replay it, so after one menu is closed by pressing another menu's button, the separator
    /// opens that second menu. It is null when there is nothing to reopen.
    /// </summary>
    private Transform oldcaller;

    /// <summary>
    /// Registers the singleton. Start runs after the Awake calls of objects that are active at
    /// scene load, so the field is still null during those Awake calls.
    /// </summary>
    void Start () 
    {
        instance = this;
    }

    void Update()
    {
    
    }

    /// <summary>
    /// Moves the selected pirate (Engine.selected_pirate) into the group whose number is the
    /// button's name; a button named 3 sets STATS.GROUP to 3. The same number becomes the emblem
    /// sprite index, and ApplyOffset redraws that tile. An effect then plays at the pirate, and the
    /// full character card is rebuilt so the new group shows.
    /// </summary>
    public void SetNewUnitCategory(Transform caller)
    {
        SFX.instance.PlaySound("category", false, Vector3.zero);
        Pirate piratePlayer = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate];
        // short.Parse throws FormatException for a name that is not a plain integer, and
        // OverflowException outside the short range. In both cases the category sound has already
        // played but no stat has changed.
        piratePlayer.STATS.GROUP = short.Parse(caller.name);
        piratePlayer.emblemtile._sprite = piratePlayer.STATS.GROUP;
        piratePlayer.emblemtile.ApplyOffset();
        Engine.instance.OtherEffect(piratePlayer.prefab.transform.position + new Vector3(0, 0, -10), 4);
        Engine.instance.OurShipDATA.ShowFullCharCard(Engine.instance.selected_pirate);
    }

    /// <summary>
    /// Cycles the difficulty stored in STATE.HOST_ADRESS by comparing the button label to
    /// translated mode names. Sailor Mode (easy) moves to Captain Mode (normal). Legendary Mode
    /// (hard) moves to Sailor Mode. Any other text, Captain Mode included, moves to Legendary Mode.
    /// The cycle is therefore easy, normal, hard, easy, and ShowInfo's online branch reads the same
    /// three strings back.
    /// </summary>
    public void SetOnline(Transform caller)
    {
        UILabel lb = caller.transform.FindChild("Label").GetComponent<UILabel>();
        // The label is compared with translations in the current language. A label written in
        // another language matches neither test and falls through to the hard setting.
        if (lb.text == Language.GetTranslation("Sailor Mode"))
        {
            STATE.instance.HOST_ADRESS = "normal";
            lb.text = Language.GetTranslation("Captain Mode");
            lb.color = Color.cyan;
        }
        else
            if (lb.text == Language.GetTranslation("Legendary Mode"))
            {
                STATE.instance.HOST_ADRESS = "easy";
                lb.text = Language.GetTranslation("Sailor Mode");
                lb.color = new Color(0.5f, 1.0f, 0.5f);
            }
            else
            {
                STATE.instance.HOST_ADRESS = "hard";
                lb.text = Language.GetTranslation("Legendary Mode");
                lb.color = Color.yellow;
            }
    }

    /// <summary>
    /// Fills and shows a tooltip for the hovered control. The name is tested against a chain of
    /// substrings and the first match wins, so order matters when a name could contain two keys.
    /// Each branch picks a PauseMenu panel, writes its _name label and its GameObject/info label,
    /// places it at a fixed offset from the control and makes it visible through localScale, which
    /// HideInfo later shrinks back to 0.001.
    /// </summary>
    public void ShowInfo(Transform caller)
    {
        // Returns before touching any panel while a notification message is on screen, so hovering
        // behind a dialog shows nothing.
        if (NotificationSystem.instance.IsShowingMessage)
            return;

        // The underscore fields are read by later branches. buy_wep_3 gives template index 3 in
        // split[2], command_move gives the key in split[1], and 2_1 gives crew 2 in split[0] and
        // slot 1 in split[1].
        char[] delimiter = new char[1]{'_'};
        string[] split = caller.name.Split(delimiter);

        // Crew index and item index, used only by the final equipment branch. Both stay 0 when
        // none of its slot rules match.
        int index = 0;
        int _index = 0;

        // Show a popup telling us about a ship crew group (Gunners, Crew, Training, etc).
        GameObject g = PauseMenu.instance.ShowEquipInfo;
        // The six group branches write fixed English text and share the same offset and scale.
        // Each returns at once, so no test further down runs for these names.
        if (caller.name.Contains("gunner"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = "Gunner Group";
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = "Gunners use Ship Cannons and try stay out of melee range to inflict ranged damage.";
            // Places the panel slightly left of and below the control. Every branch that positions
            // a panel adds -51 to the control's own z.
            g.transform.position = caller.transform.position + new Vector3(-0.031f, -0.23f, -51);
            // Full scale makes the panel visible. A z scale of 0.01 is used on every shown panel
            // except the online tooltip, which uses 0.1.
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }
        if (caller.name.Contains("boarder"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = "Boarder Group";
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = "Boarder group is used primarily for the offensive pirates who do all the dirty work.";
            g.transform.position = caller.transform.position + new Vector3(-0.031f, -0.23f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }
        if (caller.name.Contains("crew"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = "Ship Crew Group";
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = "This group does all the cooking, cleaning and maintenance of the ship.";
            g.transform.position = caller.transform.position + new Vector3(-0.031f, -0.23f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }
        if (caller.name.Contains("training"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = "Training Group";
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = "Training group focuses on improving pirates abilities during the sailing period.";
            g.transform.position = caller.transform.position + new Vector3(-0.031f, -0.23f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }
        // custom1 and custom2 are separate keys; custom2 is the group the text describes as
        // holding pets.
        if (caller.name.Contains("custom1"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = "Custom Group";
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = "Custom Group for your special needs.";
            g.transform.position = caller.transform.position + new Vector3(-0.031f, -0.23f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }
        if (caller.name.Contains("custom2"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = "Pets Group";
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = "All your pets are located in this group.";
            g.transform.position = caller.transform.position + new Vector3(-0.031f, -0.23f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }

        // Show a popup telling us to double-click to quit.
        if (caller.name.Contains("Button_Exit"))
        {
            // Exit tooltip. The heading pairs a white-tagged verb with the action, for example
            // [ffffff]DOUBLE CLICK[-] TO QUIT, where NGUI's [-] ends the colour run. The body is a
            // yellow first line followed by two dash-prefixed warnings.
            g = PauseMenu.instance.ShowStatsInfo;
            
            string _a = Language.GetTranslation("DOUBLE CLICK");
            string _b = Language.GetTranslation("TO QUIT");
            string _c = Language.GetTranslation("MAKE SURE TO SAVE GAME BEFORE...");
            string _d = Language.GetTranslation("...YOU ARE SAILING");
            string _e = Language.GetTranslation("...THERE IS A SHIP ENCOUNTER");

            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = string.Format("[ffffff]{0}[-] {1}", _a, _b);
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = string.Format("[FFFF66]{0}[-]\n- {1}\n- {2}", _c, _d, _e);
            // The menu-button tooltips from here through Button_Load use an offset to the right of
            // the control, unlike the group tooltips above.
            g.transform.position = caller.transform.position + new Vector3(0.35f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }

        // Show a popup without telling us to double-click to open a settings screen for music, volume, etc.
        if (caller.name.Contains("SETTINGS"))
        {
            // Same heading pattern with CLICK in place of DOUBLE CLICK. The body is a single
            // translated line with a yellow opening tag.
            g = PauseMenu.instance.ShowStatsInfo;

            string _a = Language.GetTranslation("CLICK");
            string _b = Language.GetTranslation("TO OPEN");
            string _c = Language.GetTranslation("TWEAK SETTINGS LIKE BLOOM AND MUSIC VOLUME");

            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = string.Format("[ffffff]{0}[-] {1}", _a, _b);
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = string.Format("[FFFF66]{0}", _c);
            g.transform.position = caller.transform.position + new Vector3(0.35f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }

        // Show a popup telling us how to open the parrot select screen.
        if (caller.name.Contains("PARROTS"))
        {
            g = PauseMenu.instance.ShowStatsInfo;

            string _a = Language.GetTranslation("CLICK");
            string _b = Language.GetTranslation("TO OPEN");
            string _c = Language.GetTranslation("ANIMALS ARE YOUR PETS...");

            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = string.Format("[ffffff]{0}[-] {1}", _a, _b);
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = string.Format("[FFFF66]{0}", _c);
            g.transform.position = caller.transform.position + new Vector3(0.35f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }

        // Show a popup telling us how to open the world map screen.
        if (caller.name.Contains("WORLD MAP"))
        {
            g = PauseMenu.instance.ShowStatsInfo;

            string _a = Language.GetTranslation("CLICK");
            string _b = Language.GetTranslation("TO OPEN");
            string _c = Language.GetTranslation("SELECT DESTINATION TO SAIL...");

            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            _n.text = string.Format("[ffffff]{0}[-] {1}", _a, _b);
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = string.Format("[FFFF66]{0}", _c);
            g.transform.position = caller.transform.position + new Vector3(0.35f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }

        // Show a popup telling us how to open the ship builder screen.
        if (caller.name.Contains("SHIP SYSTEM"))
        {
            g = PauseMenu.instance.ShowStatsInfo;

            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            string _a = Language.GetTranslation("CLICK");
            string _b = Language.GetTranslation("TO OPEN");
            string _c = Language.GetTranslation("LET'S BUILD A RAFT...");
            _n.text = string.Format("[ffffff]{0}[-] {1}", _a, _b);
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = string.Format("[FFFF66]{0}", _c);
            g.transform.position = caller.transform.position + new Vector3(0.35f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }

        // Show a popup telling us how to open the crew summary screen.
        if (caller.name.Contains("PIRATE CREW"))
        {
            g = PauseMenu.instance.ShowStatsInfo;

            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            string _a = Language.GetTranslation("CLICK");
            string _b = Language.GetTranslation("TO OPEN");
            string _c = Language.GetTranslation("SUMMARY OF YOUR CREW...");
            _n.text = string.Format("[ffffff]{0}[-] {1}", _a, _b);
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = string.Format("[FFFF66]{0}", _c);
            g.transform.position = caller.transform.position + new Vector3(0.35f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }

        // Show a popup telling us how to load a game.
        if (caller.name.Contains("Button_Load"))
        {
            // Load tooltip, using the DOUBLE CLICK wording like the exit tooltip.
            g = PauseMenu.instance.ShowStatsInfo;

            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            string _a = Language.GetTranslation("DOUBLE CLICK");
            string _b = Language.GetTranslation("TO LOAD");
            string _c = Language.GetTranslation("IF YOU NEED TO REVERT...");
            _n.text = string.Format("[ffffff]{0}[-] {1}", _a, _b);
            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            _n.text = string.Format("[FFFF66]{0}", _c);
            g.transform.position = caller.transform.position + new Vector3(0.35f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
            return;
        }

        // Show a popup telling us how to buy a new item (and displaying various statistics).
        if (caller.name.Contains("buy_wep_"))
        {
            // Shop melee weapon tooltip, read from the template Equips.Weapons[split[2]]. Speed
            // score is (35 - 3 × DELAY) / 10, so DELAY 5 gives 2.0 and DELAY 7 gives 1.4. The
            // score stays positive only while DELAY is below 35/3.
            float _speed = (35 - Engine.instance.Equips.Weapons[int.Parse(split[2])].DELAY * 3) / 10f;

            UILabel l = g.transform.FindChild("atk_text").GetComponent<UILabel>();
            // Attack score is DAMAGE divided by the speed score. DAMAGE 10 at speed 1.4 gives
            // 7.142857, which the next step shortens to four characters.
            l.text = "" + (((float)(Engine.instance.Equips.Weapons[int.Parse(split[2])].DAMAGE) / _speed)).ToString();
            // Cuts the text to four characters rather than rounding it, so 7.142857 shows as 7.14
            // and 123.45 shows as 123.
            if (l.text.Length > 4)
                l.text = l.text.Substring(0, 4);
            l = g.transform.FindChild("equip_name").GetComponent<UILabel>();
            l.text = "" + Language.GetTranslation(Engine.instance.Equips.Weapons[int.Parse(split[2])].TAG) + "";

            string __spd = string.Format("{0:0.00}", _speed);
            l = g.transform.FindChild("spd_text").GetComponent<UILabel>();
            l.text = "" + __spd;

            // Knockback and melee range are stored scaled by 100 and shown with two decimals, so
            // KNOK 150 shows as 1.50.
            string __knock = string.Format("{0:0.00}", (Engine.instance.Equips.Weapons[int.Parse(split[2])].KNOK / 100.0f));
            l = g.transform.FindChild("knokback_text").GetComponent<UILabel>();
            l.text = "" + __knock;
            string __range = string.Format("{0:0.00}", (Engine.instance.Equips.Weapons[int.Parse(split[2])].RANGE / 100.0f));
            l = g.transform.FindChild("range_text").GetComponent<UILabel>();
            l.text = "" + __range;
            l = g.transform.FindChild("rank_text").GetComponent<UILabel>();
            // A shop item always shows rank 1 out of the template's max_rank.
            l.text = "" + 1 + " / " + Engine.instance.Equips.Weapons[int.Parse(split[2])].max_rank;
            // The first entry of the template's textures list indexes Equips.WeaponSkins for the
            // preview picture.
            int _tex = Engine.instance.Equips.Weapons[int.Parse(split[2])].textures[0];

            g.transform.FindChild("item").gameObject.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[_tex]);
            l = g.transform.FindChild("equip_boost").GetComponent<UILabel>();
            // The dash remains as the boost text when the template has none, because
            // WeaponBoostInfo overwrites the label only when at least one boost exists.
            l.text = "-";
            WeaponBoostInfo(l, int.Parse(split[2]), true, false);
            g.transform.position = caller.transform.position + new Vector3(-0.13f, -0.25f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("buy_rwep_"))
        {
            // Shop ranged weapon tooltip. It uses the same speed and attack formulas as the melee
            // branch, but reads Equips.RangedWeapons and shows range unscaled (RANGE / 1), so
            // RANGE 4 shows as 4.00.
            float _speed = (35 - Engine.instance.Equips.RangedWeapons[int.Parse(split[2])].DELAY * 3) / 10f;
            UILabel l = g.transform.FindChild("atk_text").GetComponent<UILabel>();
            l.text = "" + (((float)(Engine.instance.Equips.RangedWeapons[int.Parse(split[2])].DAMAGE) / _speed)).ToString();
            if (l.text.Length > 4)
                l.text = l.text.Substring(0, 4);
            l = g.transform.FindChild("equip_name").GetComponent<UILabel>();
            l.text = "" + Language.GetTranslation(Engine.instance.Equips.RangedWeapons[int.Parse(split[2])].TAG) + "";

            string __spd = string.Format("{0:0.00}", _speed);
            l = g.transform.FindChild("spd_text").GetComponent<UILabel>();
            l.text = "" + __spd;

            string __knock = string.Format("{0:0.00}", (Engine.instance.Equips.RangedWeapons[int.Parse(split[2])].KNOK / 100.0f));
            l = g.transform.FindChild("knokback_text").GetComponent<UILabel>();
            l.text = "" + __knock;
            string __range = string.Format("{0:0.00}", (Engine.instance.Equips.RangedWeapons[int.Parse(split[2])].RANGE / 1.0f));
            l = g.transform.FindChild("range_text").GetComponent<UILabel>();
            l.text = "" + __range;

            int _tex = Engine.instance.Equips.RangedWeapons[int.Parse(split[2])].textures[0];
            g.transform.FindChild("item").gameObject.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[_tex]);

            l = g.transform.FindChild("rank_text").GetComponent<UILabel>();
            l.text = "" + 1 + " / " + Engine.instance.Equips.RangedWeapons[int.Parse(split[2])].max_rank;

            l = g.transform.FindChild("equip_boost").GetComponent<UILabel>();
            l.text = "-";
            // The last flag tells WeaponBoostInfo to read the ranged template array.
            WeaponBoostInfo(l, int.Parse(split[2]), true, true);
            g.transform.position = caller.transform.position + new Vector3(-0.13f, -0.25f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("command_"))
        {
            // Deck-command tooltip for names like command_move. split[1] is both the key tested
            // below and the text translated for the yellow headline. DRAG ACTION heads move and
            // attack; CLICK ACTION heads the others. A key that matches no test leaves both labels
            // holding the previous tooltip's text, while the panel is still moved and shown.
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
            string _t1 = Language.GetTranslation("DRAG ACTION:");
            string _t2 = Language.GetTranslation("ORDER CREW TO LOCATION");
            string _t3 = Language.GetTranslation("EVERYONE GO THERE!");
            string _t4 = Language.GetTranslation("CHOOSE YOUR TARGET");
            string _t5 = Language.GetTranslation("WHO YOU WANT TO KILL?");
            string _t6 = Language.GetTranslation("CLICK ACTION:");
            string _t7 = Language.GetTranslation("INTERACT NEAR CAPTAIN");
            string _t8 = Language.GetTranslation("CHESTS,INTERACTABLES");
            string _t9 = Language.GetTranslation("PLUNDER ENEMY SHIP");
            string _t10 = Language.GetTranslation("DO IT FROM THE SAFE LOCATION");
            string _t11 = Language.GetTranslation("CAPTURE ENEMY SHIP");
            string _t12 = Language.GetTranslation("RELEASE");
            string _t13 = Language.GetTranslation("STOP CARRYING");
            string _t14 = Language.GetTranslation("CARRY");
            string _t15 = Language.GetTranslation("LIFT AND CARRY");
            string _t16 = Language.GetTranslation("WAY TO TRANSPORT ANIMALS");

            string _t17 = Language.GetTranslation("If you need help press F1");

            string _t18 = Language.GetTranslation("Dig");
            string _t19 = Language.GetTranslation("Click to dig using the shovel.");
            string _t20 = Language.GetTranslation("Results may vary.");
            string _t21 = Language.GetTranslation("Equip a shovel to dig!");

            string _v = split[1];
            // The translated key is uppercased wherever it appears as the headline word.
            string _t = Language.GetTranslation(_v);
            if (_v == "move")
            {
                _n.text = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}[-]", _t1, _t.ToUpper());
                _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                _n.text = string.Format("{0}\n[999999]({1})", _t2, _t3);
            }
            else
                if (_v == "attack")
                {
                    _n.text = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}[-]", _t1, _t.ToUpper());
                    _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                    _n.text = string.Format("{0}\n[999999]({1})", _t4, _t5);
                }
                else
                    if (_v == "interact")
                    {
                        _n.text = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}[-]", _t6, _t.ToUpper());
                        _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                        _n.text = string.Format("{0} \n[999999]({1})", _t7, _t8);
                    }
                    else
                        if (_v == "plunder")
                        {
                            _n.text = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}[-]", _t6, _t.ToUpper());
                            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                            _n.text = string.Format("{0}\n[999999]({1})", _t9, _t10);
                        }
                        else
                            if (_v == "capture")
                            {
                                _n.text = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}[-]", _t6, _t.ToUpper());
                                _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                                _n.text = string.Format("{0}\n[999999]({0})", _t11);
                            }
                            else
                                if (_v == "mount")
                                {
                                    // The carry button's text depends on whether the captain is
                                    // currently stuck to something. When IsStickiedTo is true it
                                    // shows Release and Stop carrying; otherwise it shows Carry
                                    // with its explanation.
                                    if (Engine.instance.OurShipDATA.Captain.IsStickiedTo)
                                    {
                                        string _d = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}", _t6, _t12);
                                        _n.text = _d;
                                        _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                                        _n.text = string.Format("{0}\n[999999]", _t13);
                                    }
                                    else
                                    {
                                        string _d = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}", _t6, _t14);
                                        _n.text = _d;
                                        _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                                        _n.text = string.Format("{0}\n[999999]({1})", _t15, _t16);
                                    }
                                }
                                else
                                    if (_v == "tutorial")
                                    {
                                        _n.text = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}[-]", _t6, _t.ToUpper());
                                        _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                                        _n.text = string.Format("{0}\n[999999]{1}", _t.ToUpper(), _t17);
                                    }
                                    else if (_v == "shovel")
                                    {
                                        // The EQUIP1 >= 0 test runs first, so an empty melee slot
                                        // (-1) never indexes Equips.ITEMS. The name is compared
                                        // with the untranslated WEAPON_NAME Shovel.
                                        bool _hasShovel = Engine.instance.OurShipDATA.Captain.STATS.EQUIP1 >= 0 && Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Captain.STATS.EQUIP1].WEAPON_NAME.Equals("Shovel");

                                        if (_hasShovel)
                                        {
                                            _n.text = string.Format("[FFFFFF]{0}[-] [FFFF55]{1}[-]", _t6, _t18);
                                            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                                            _n.text = string.Format("{0}\n[999999]{1} \n{2}", _t18.ToUpper(),_t19,_t20);
                                        }
                                        else
                                        {
                                            // Without a shovel only the heading is set, and the
                                            // info label is cleared.
                                            _n.text = string.Format("[FFFFFF]{0}[-]", _t21);
                                            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                                            _n.text = string.Empty;
                                        }
                                    }

            g.transform.position = caller.transform.position + new Vector3(0.02f, 0.02f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("stat"))
        {
            // Stat tooltip for names like stat_STR. The control's parent is named by the crew
            // index, which is parsed only for the three stats that show a number.
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = "" + split[1].ToString().ToUpper() + "";
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();

            if (split[1] == "STR")
            {
                // Shows the integer part of ACTUAL_STR / 10, so 57 shows as 5. DEX and LUCK below
                // divide by 20, so 57 shows as 2.
                l.text = "" + "EXTRA MELEE DAMAGE: [55FF55]" + ((int)(Engine.instance.OurShipDATA.Crew[int.Parse(caller.transform.parent.name)].STATS.ACTUAL_STR / 10f)) + "[-]" + "";
            }
            else
                if (split[1] == "DEX")
                {
                    l.text = "" + "EXTRA RANGED DAMAGE: [55FF55]" + ((int)(Engine.instance.OurShipDATA.Crew[int.Parse(caller.transform.parent.name)].STATS.ACTUAL_DEX / 20f)) + "[-]" + "";
                }
                else
                    if (split[1] == "VIT")
                    {
                        l.text = "" + "INCREASES LIFE GROWTH" + "";
                    }
                    else
                        if (split[1] == "AGI")
                        {
                            l.text = "" + "IMPROVES ATTACK SPEED" + "";
                        }
                        else
                            if (split[1] == "INT")
                            {
                                l.text = "" + "IMPROVES LEARNING SKILL" + "";
                            }
                            else
                                if (split[1] == "LUK")
                                {
                                    l.text = "" + "CRITICAL STRIKE CHANCE: [55FF55]" + ((int)(Engine.instance.OurShipDATA.Crew[int.Parse(caller.transform.parent.name)].STATS.ACTUAL_LUCK / 20f)) + "[-]" + "";
                                }
                                else
                                {
                                    // An unknown stat key clears the info label instead of keeping
                                    // old text.
                                    l.text = "";
                                }


            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("EMBLEM"))
        {
            // Emblem tooltip. The parent is named by the crew index. The heading is the pirate's
            // name, and the body is ClassNames at the pirate's GROUP with every WE substring
            // replaced by CAPTAIN.
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = "" + Engine.instance.OurShipDATA.Crew[int.Parse(caller.transform.parent.name)].name;
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = "" + Engine.instance.ClassNames[Engine.instance.OurShipDATA.Crew[int.Parse(caller.transform.parent.name)].STATS.GROUP].Replace("WE", "CAPTAIN") + "";
            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("attack_tactical"))
        {
            // The tactical tooltips use ShowTacticalInfo at ten times the scale, with a larger
            // offset than the stats panel.
            g = PauseMenu.instance.ShowTacticalInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Move and Attack");
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Drag Button to a location!");
            g.transform.position = caller.transform.position + new Vector3(1.45f, -1.1f, -51);
            g.transform.localScale = new Vector3(10, 10, 0.01f);
        }
        else if (caller.name.Contains("move_tactical"))
        {
            g = PauseMenu.instance.ShowTacticalInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = Language.GetTranslation("TACTICAL ACTION");
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Choose a custom location for this unit");
            g.transform.position = caller.transform.position + new Vector3(1.45f, -1.1f, -51);
            g.transform.localScale = new Vector3(10, 10, 0.01f);
        }
        else if (caller.name.Contains("GRAPPLE"))
        {
            // The GRAPPLE, GROUP, retreat and CANNON tooltips describe the settings that
            // ai_grapple changes for buttons with exactly those names.
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Grapple Behaviour");
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Can this pirate grapple off your ship during combat?");
            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("GROUP"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Group");
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = Language.GetTranslation("What group does this pirate belong to?");
            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("retreat"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Retreat Behaviour");
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Can this pirate escape to  your ship during combat when weak?");
            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("CANNON"))
        {
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Cannon Behaviour");
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Can this pirate use cannons during combat?");
            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("pay"))
        {
            // Static tooltip for any name containing pay.
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Salary Payment");
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = Language.GetTranslation("Restores MORALE");
            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("SPRITE"))
        {
            // Perks tooltip. The parent's name is the crew index, and the body joins ABILITY1 and
            // ABILITY2 with a green slash.
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = Language.GetTranslation("PERKS");
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = "" + Engine.instance.OurShipDATA.Crew[int.Parse(caller.transform.parent.name)].STATS.ABILITY1 + " [55FF55]/[-] " + Engine.instance.OurShipDATA.Crew[int.Parse(caller.transform.parent.name)].STATS.ABILITY2 + "";
            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("ability"))
        {
            // Ability tooltip for names like ability_<skill>. The heading is the translated key in
            // pale yellow. The body is the Info and tech text of the first SKILLS entry whose Name
            // equals the key; if none matches, the info label keeps its previous text.
            g = PauseMenu.instance.ShowStatsInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = "[FFFF99]" + Language.GetTranslation(split[1]) + "[-]";
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            for (int i = 0; i < Engine.instance.SKILLS.Count; i++)
            {
                if (Engine.instance.SKILLS[i].Name == split[1])
                {
                    l.text = Language.GetTranslation(Engine.instance.SKILLS[i].Info) + "\n" + "[aaaaaa]" + Language.GetTranslation(Engine.instance.SKILLS[i].tech) + "[-]";
                    break;
                }
            }
            g.transform.position = caller.transform.position + new Vector3(0.05f, -0.2f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.01f);
        }
        else if (caller.name.Contains("StatusEffectIcon"))
        {
            // Names follow StatusEffectIcon_<effect>_<crew>. The effect is looked up by name on
            // that crew member, its description becomes the body, and the raw effect name is the
            // heading.
            string[] istr = caller.name.Split('_');
            string name = istr[1];
            int index2 = int.Parse(istr[2]);
            Pirate piratePlayer = Engine.instance.OurShipDATA.Crew[index2];
            StatusEffect statusEffect = piratePlayer.GetStatusEffectByName(name);
            g = PauseMenu.instance.ShowTacticalInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = name;
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = statusEffect.GetDescription();
            g.transform.position = caller.transform.position + new Vector3(1.45f, -1.1f, -51);
            g.transform.localScale = new Vector3(10, 10, 0.01f);
        }
        else if( caller.name.Equals("online") )
        {
            // Difficulty tooltip, used only for a control named exactly online. HOST_ADRESS holds
            // the value SetOnline wrote. Any other value leaves both texts as the literal word
            // text.
            string _p1 = "text";
            string _p2 = "text";

            if( STATE.instance.HOST_ADRESS == "easy" )
            {
                _p1 = "Easy Difficulty";
                _p2 = "I haven't played Pixel Piracy before";
            }

            if( STATE.instance.HOST_ADRESS == "normal" )
            {
                _p1 = "Normal Difficulty";
                _p2 = "I am no stranger to sailing and plundering";
            }

            if( STATE.instance.HOST_ADRESS == "hard" )
            {
                _p1 = "Hard Difficulty";
                _p2 = "Arr, I be a professional pirate!";
            }

            g = PauseMenu.instance.ShowTacticalInfo;
            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
            l.text = _p1;
            l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
            l.text = _p2;
            g.transform.position = caller.transform.position + new Vector3(0.4f, -0.15f, -51);
            g.transform.localScale = new Vector3(1, 1, 0.1f);
        }
        else
        {
            // Equipment slot tooltips. Names from ShowEquipsToEquip look like equip_<itemIndex>
            // and refer to the pirate in equip_pi_index. Crew-card slots look like <crew>_<slot>
            // with slot 1, 2 or 3, and _index becomes that pirate's EQUIP1, EQUIP2 or EQUIP3. A
            // name reaching this point needs at least one underscore, because split[1] is read in
            // these tests.
            if (split[0] == "equip")
            {
                int eqindex = int.Parse(split[1]);
                index = equip_pi_index;
                _index = eqindex;
            }
            else
                if (split[1] == "1")
                {
                    _index = Engine.instance.OurShipDATA.Crew[int.Parse(split[0])].STATS.EQUIP1;
                    index = int.Parse(split[0]);
                }
                else
                    if (split[1] == "2")
                    {
                        _index = Engine.instance.OurShipDATA.Crew[int.Parse(split[0])].STATS.EQUIP2;
                        index = int.Parse(split[0]);
                    }
                    else
                        if (split[1] == "3")
                        {
                            _index = Engine.instance.OurShipDATA.Crew[int.Parse(split[0])].STATS.EQUIP3;
                            index = int.Parse(split[0]);
                        }
            // An empty slot holds -1, and then nothing is shown.
            if (_index != -1)
            {
                // The passive-item panel is used for inventory items while equip_wep is passive,
                // for slot 3 on a crew card, and for the pay and ai keys. Every other case shows a
                // weapon.
                if ((equip_wep == "passive" && split[0] == "equip") || (split[1] == "3" && split[0] != "equip") || split[1] == "pay" || split[1] == "ai")
                {
                    g = PauseMenu.instance.ShowPassiveItemInfo;

                    if (split[1] == "pay")
                    {
                        UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
                        _n.text = "PAY SALARY";
                        _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                        // Shows the full SALARY stat. PaySalary charges only the part of it scaled
                        // by missing morale.
                        _n.text = "\nTOTAL: " + "[FFFF55]" + Engine.instance.OurShipDATA.Crew[int.Parse(split[0])].STATS.SALARY + "[-]" + "\n\nRECOVERS ALL MORALE";
                    }
                    else
                        if (split[1] == "ai")
                        {
                            UILabel _n = g.transform.FindChild("_name").GetComponent<UILabel>();
                            _n.text = "[55FF55]CONFIGURE COMMANDS[-]";
                            _n = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                            _n.text = "Tactical behavior";
                        }
                        else
                        {
                            UILabel l = g.transform.FindChild("_name").GetComponent<UILabel>();
                            // Items with tp above zero are the ones PassiveEffect turns into a
                            // skill, so their heading is blue.
                            if (Engine.instance.Equips.PassiveItems[_index].tp > 0)
                            {
                                string _txt = Language.GetTranslation("TP NEEDED");
                                l.text = "" + "[6666FF]" + Language.GetTranslation(Engine.instance.Equips.PassiveItems[_index].TAG).ToUpper() + ""; ;
                                l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                                l.text = "" + "\n" +  Language.GetTranslation(Engine.instance.Equips.PassiveItems[_index].INFO).ToUpper() + "";
                            }
                            else
                            {
                                l.text = "" + Language.GetTranslation(Engine.instance.Equips.PassiveItems[_index].TAG).ToUpper() + "";
                                l = g.transform.FindChild("GameObject").transform.FindChild("info").GetComponent<UILabel>();
                                // Grindstone M shows the chance PassiveEffect uses for melee
                                // upgrades, 80 - (upgradelevel - 1) percent. Level 1 gives 80 and
                                // level 31 gives 50. Level 90 gives -9, which is clamped to 0.
                                if (Engine.instance.Equips.PassiveItems[_index].TAG == "Grindstone M")
                                {
                                    PirateEquip es = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[index].STATS.EQUIP1];
                                    int chance = 80 - (es.upgradelevel - 1);
                                    if (chance < 0)
                                        chance = 0;
                                    string _txt0 = Language.GetTranslation("Upgrade chance");
                                    l.text = string.Format("{0} ([ffff55]" + chance + " %[-])", _txt0);
                                }
                                else
                                    if (Engine.instance.Equips.PassiveItems[_index].TAG == "Grindstone R")
                                    {
                                        if (Engine.instance.OurShipDATA.Crew[index].STATS.EQUIP2 != -1)
                                        {
                                            PirateEquip es = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[index].STATS.EQUIP2];
                                            int chance = 80 - (es.upgradelevel - 1);
                                            if (chance < 0)
                                                chance = 0;
                                            string _txt0 = Language.GetTranslation("Upgrade chance");
                                            l.text = string.Format("{0} ([ffff55]" + chance + " %[-])", _txt0);
                                        }
                                        else
                                        {
                                            l.text = Language.GetTranslation("You dont have any ranged weapon.");
                                        }
                                    }
                                    else
                                    {
                                        l.text = "" + Language.GetTranslation(Engine.instance.Equips.PassiveItems[_index].INFO).ToUpper() + "";
                                    }

                                // The item's modifiers are merged into one StatModifier before
                                // formatting. The extra line shows the combined values joined by
                                // commas, using the two colour tags passed in.
                                if (Engine.instance.Equips.PassiveItems[_index].StatModifiers.Count > 0)
                                {
                                    StatModifier stat = StatModifier.CombineModifiers(Engine.instance.Equips.PassiveItems[_index].StatModifiers.ToArray());
                                    l.text += Environment.NewLine + StatModifier.GetDisplayString(stat, ", ", "[00ff00]", "[ff0000]");
                                }

                                // The vitamin count goes on its own line. For some item indexes
                                // PassiveEffect passes this same Vitamins value to
                                // OnAteVitaminFood.
                                if (Engine.instance.Equips.PassiveItems[_index].Vitamins > 0)
                                {
                                    l.text += string.Format("{0}Contains [5667FF]Vitamins ({1})[-]",Environment.NewLine, Engine.instance.Equips.PassiveItems[_index].Vitamins);
                                }
                            }
                        }
                }
                else
                {
                    // Weapon panel, where index is the pirate and _index is the Equips.ITEMS
                    // entry. Damage per attack delay comes from the pirate's stats through
                    // CalculateBaseRangedDamage or CalculateBaseMeleeDamage, divided by
                    // CalculateBaseAttackDelay.
                    Pirate piratePlayer = Engine.instance.OurShipDATA.Crew[index];
                    PirateEquip equipPlayer = Engine.instance.Equips.ITEMS[_index];

                    float _attackDelay = piratePlayer.STATS.CalculateBaseAttackDelay(equipPlayer);
                    UILabel l = g.transform.FindChild("atk_text").GetComponent<UILabel>();
                    // The ranged formula is used when the item is the pirate's current EQUIP2, or
                    // when the picker is in r wep mode.
                    if (Engine.instance.OurShipDATA.Crew[index].STATS.EQUIP2 == _index || equip_wep == "r wep")
                    {
                        float _damage = piratePlayer.STATS.CalculateBaseRangedDamage(equipPlayer) / _attackDelay;
                        l.text = string.Format("{0:0.00}", _damage);
                    }
                    else
                    {
                        float _damage = piratePlayer.STATS.CalculateBaseMeleeDamage(equipPlayer) / _attackDelay;
                        l.text = string.Format("{0:0.00}", _damage);
                    }

                    // The 0.00 format gives a finite number at least four characters, so 12.34
                    // becomes 12.3 and 5.00 stays as it is.
                    l.text = l.text.Substring(0, 4);
                    l = g.transform.FindChild("equip_name").GetComponent<UILabel>();
                    l.text = "" + Language.GetTranslation(Engine.instance.Equips.ITEMS[_index].WEAPON_NAME) + "";
                    string _knock = string.Format("{0:0.00}", (Engine.instance.Equips.ITEMS[_index].KNOK / 100.0f));
                    l = g.transform.FindChild("knokback_text").GetComponent<UILabel>();
                    l.text = "" + _knock;

                    // Inventory weapons show RANGE unscaled, so 4 shows as 4.00.
                    string _range = string.Format("{0:0.00}", Engine.instance.Equips.ITEMS[_index].RANGE / 1.0f);
                    l = g.transform.FindChild("range_text").GetComponent<UILabel>();
                    l.text = "" + _range;

                    int _tex = Engine.instance.Equips.ITEMS[_index].SKIN;
                    g.transform.FindChild("item").gameObject.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[_tex]);

                    l = g.transform.FindChild("rank_text").GetComponent<UILabel>();
                    // Rank is the item's upgradelevel over MaxRank, which finds the shop template
                    // by name.
                    l.text = "" + Engine.instance.Equips.ITEMS[_index].upgradelevel + " / " + MaxRank(_index);

                    l = g.transform.FindChild("equip_boost").GetComponent<UILabel>();
                    l.text = "-";
                    // Passing false, false makes WeaponBoostInfo read the boosts from the
                    // inventory item itself, not from a shop template.
                    WeaponBoostInfo(l, _index, false, false);
                }

                g.transform.localScale = new Vector3(1.2f, 1.2f, 0.01f);
            }
        }

    }

    /// <summary>
    /// Finds the rank cap of an inventory weapon. It matches Equips.ITEMS[eq].WEAPON_NAME against
    /// template TAGs, searching melee Weapons first and then RangedWeapons, and returns the first
    /// match's max_rank. An item whose name matches no template gets 1, so it shows as n / 1.
    /// </summary>
    public int MaxRank(int eq)
    {
        for (int c = 0; c < Engine.instance.Equips.Weapons.Count; c++)
        {
            if (Engine.instance.Equips.ITEMS[eq].WEAPON_NAME == Engine.instance.Equips.Weapons[c].TAG)
            {
                return Engine.instance.Equips.Weapons[c].max_rank;
            }
        }

        for (int c = 0; c < Engine.instance.Equips.RangedWeapons.Count; c++)
        {
            if (Engine.instance.Equips.ITEMS[eq].WEAPON_NAME == Engine.instance.Equips.RangedWeapons[c].TAG)
            {
                return Engine.instance.Equips.RangedWeapons[c].max_rank;
            }
        }

        return 1;
    }

    /// <summary>
    /// Turns one WeaponBoost into a line of tooltip text, chosen by the string in boost.index. Each
    /// case translates a template that still contains {0}/{1} placeholders and only then fills
    /// them, so a translation has to keep the placeholders. Most cases use boost.chance, plus
    /// boost.data where a second number appears. Every non-empty result ends in a newline so lines
    /// stack. An unknown key returns an empty string.
    /// </summary>
    string GetBoostDescription( WeaponBoost boost )
    {
        switch( boost.index )
        {
            case "parry":
            {
                // A parry boost with chance 10 gives 10% chance to parry attack, followed by a
                // newline.
                string part = string.Format( Language.GetTranslation( "{0}% chance to parry attack" ), boost.chance );
                return string.Format( "{0}\n", part );
            }
            
            case "power":
            {
                // Chance 20 with data 50 gives 20% chance to increase attack damage by 50%.
                string part = string.Format( Language.GetTranslation( "{0}% chance to increase attack damage by {1}%" ), boost.chance, boost.data );
                return string.Format( "{0}\n", part );
            }

            case "crit":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to deal a critical hit" ), boost.chance );
                return string.Format( "{0}\n", part );
            }

            case "bleed":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to apply bleed for {1}% of attack damage per second over 10 seconds" ), boost.chance, boost.data );
                return string.Format( "{0}\n", part );
            }

            case "steal":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to steal {1} gold" ), boost.chance, boost.data );
                return string.Format( "{0}\n", part );
            }

            case "fury":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to make next attack delay 0.1 seconds" ), boost.chance );
                return string.Format( "{0}\n", part );
            }

            case "animal":
            {
                // Fills in a fixed 15 instead of boost.chance.
                string part = string.Format( Language.GetTranslation( "{0}% chance to capture animals" ), 15 );
                return string.Format( "{0}\n", part );
            }

            case "bash":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to increase knockback by {1}%" ), boost.chance, boost.data );
                return string.Format( "{0}\n", part );
            }

            case "stars":
            {
                // The only case with no number filled in.
                string part = string.Format( Language.GetTranslation( "Stars will fly over the sky" ) );
                return string.Format( "{0}\n", part );
            }

            case "death":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to kill enemy with less than {1}% health" ), boost.chance, boost.data );
                return string.Format( "{0}\n", part );
            }

            case "stun":
            {
                // The duration is a fixed 5 seconds; only the chance comes from the boost. Burn
                // below works the same way.
                string part = string.Format( Language.GetTranslation( "{0}% chance to stun an enemy for {1} seconds" ), boost.chance, 5 );
                return string.Format( "{0}\n", part );
            }

            case "burn":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to burn the enemy, dealing 3% damage each second over {1} seconds" ), boost.chance, 5 );
                return string.Format( "{0}\n", part );
            }

            case "sweep":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to hit all the enemies in front of you" ), boost.chance );
                return string.Format( "{0}\n", part );
            }

            case "DoubleRange":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance for your next attack to have double the range" ), boost.chance );
                return string.Format( "{0}\n", part );
            }

            case "poison":
            {
                string part = string.Format( Language.GetTranslation( "{0}% chance to apply poison" ), boost.chance );
                return string.Format( "{0}\n", part );
            }

            default:
            {
                // Unknown keys add no text. A weapon whose boosts are all unknown therefore ends
                // with an empty label rather than the dash.
                return string.Empty;
            }
        }
    }

    /// <summary>
    /// Writes the boost lines for weapon e into lab. With _shop false, e indexes Equips.ITEMS and
    /// the item's own Boost list is used. With _shop true, e indexes the shop template array chosen
    /// by ranged. If there is at least one boost, the label is cleared, each description is
    /// appended and the whole text is uppercased. With none, the caller's placeholder text stays.
    /// </summary>
    public void WeaponBoostInfo(UILabel lab, int e, bool _shop, bool ranged)
    {
        WeaponBoost[] boosts = null;
        if (!_shop)
        {
            // Inventory items keep boosts in a list, while shop templates hold an array. ToArray
            // lets the single loop below handle both.
            boosts = Engine.instance.Equips.ITEMS[e].Boost.ToArray();
        }
        else
        {
            if (ranged)
                boosts = Engine.instance.Equips.RangedWeapons[e].Boost;
            else
                boosts = Engine.instance.Equips.Weapons[e].Boost;
        }

        if (boosts.Length > 0)
        {
            lab.text = string.Empty;
            for (int i = 0; i < boosts.Length; i++)
            {
                lab.text += GetBoostDescription(boosts[i]);
            }

            // Uppercasing runs after all lines are joined, so translated text is uppercased too.
            lab.text = lab.text.ToUpper();
        }
    }

    /// <summary>
    /// Hides every tooltip by shrinking all four PauseMenu panels to 0.001 scale instead of
    /// deactivating them. It also moves Engine.MapOverlay to (1000, 1000, 1000). The caller is
    /// never read, which is why this class calls it with null.
    /// </summary>
    public void HideInfo( Transform caller )
    {
        PauseMenu.instance.ShowEquipInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
        PauseMenu.instance.ShowPassiveItemInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
        PauseMenu.instance.ShowStatsInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
        PauseMenu.instance.ShowTacticalInfo.transform.localScale = new Vector3(0.001f, 0.001f, 0.01f);
        Engine.instance.MapOverlay.transform.position = new Vector3(1000, 1000, 1000);
    }

    /// <summary>
    /// Changes one behaviour setting of the pirate whose card was last opened
    /// (PauseMenu.lastindex), chosen by button name. GRAPPLE, CANNON and retreat switch between 0
    /// and 1, and any nonzero value goes to 0. GROUP steps AI_GROUP upward and wraps once it passes
    /// 4, so 4 becomes 0. Afterwards a sound plays, the crew list is rebuilt, tooltips are hidden
    /// and the same card is reopened to draw the new value.
    /// </summary>
    public void ai_grapple(Transform caller)
    {
        int i = PauseMenu.instance.lastindex;
        if (caller.name == "GRAPPLE")
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.AI_GRAPPLE == 0)
                Engine.instance.OurShipDATA.Crew[i].STATS.AI_GRAPPLE = 1;
            else
                Engine.instance.OurShipDATA.Crew[i].STATS.AI_GRAPPLE = 0;
        }

        if (caller.name == "CANNON")
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.AI_CANNON == 0)
                Engine.instance.OurShipDATA.Crew[i].STATS.AI_CANNON = 1;
            else
                Engine.instance.OurShipDATA.Crew[i].STATS.AI_CANNON = 0;
        }

        if (caller.name == "GROUP")
        {
            Engine.instance.OurShipDATA.Crew[i].STATS.AI_GROUP++;
            if (Engine.instance.OurShipDATA.Crew[i].STATS.AI_GROUP > 4)
            {
                Engine.instance.OurShipDATA.Crew[i].STATS.AI_GROUP = 0;
            }
        }

        if (caller.name == "retreat")
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.AI_RETREAT == 0)
                Engine.instance.OurShipDATA.Crew[i].STATS.AI_RETREAT = 1;
            else
                Engine.instance.OurShipDATA.Crew[i].STATS.AI_RETREAT = 0;
        }
        // Volume is 0.4 times the options_sfx preference, which PlayerPrefs.GetFloat returns as 0
        // if it was never saved. Both ends of the pitch range are 3.5, so the pitch is fixed.
        NGUITools.PlaySound(upgrade_clip, (0.4f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(3.5f, 3.5f));
        PauseMenu.instance.ShowCrew();
        HideInfo(null);
        PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
    }

    /// <summary>
    /// Handles the passive slot button. Both paths first record the crew index from the first name
    /// field and set passive mode, because ShowEquipsToEquip and FinalEquip read them. A
    /// right-button release unequips the passive item and refreshes the crew list, picker, tooltips
    /// and card. Any other press opens the picker.
    /// </summary>
    public void EnableEquipPassive(Transform caller)
    {
        // GetMouseButtonUp(1) is true only in the frame the right button is released, so a left
        // click always takes the picker path.
        if (Input.GetMouseButtonUp(1))
        {
            Debug.Log("Passive Unequip test");
            char[] delimiter = new char[1] { '_' };
            string[] split = caller.name.Split(delimiter);
            equip_pi_index = int.Parse(split[0]);
            equip_wep = "passive";
            Engine.instance.OurShipDATA.Crew[equip_pi_index].UnequipPassive();
            PauseMenu.instance.ShowCrew();
            instance.ShowEquipsToEquip();
            instance.HideInfo(null);
            PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
        }
        else
        {
            Debug.Log("pas");
            char[] delimiter = new char[1] { '_' };
            string[] split = caller.name.Split(delimiter);
            equip_pi_index = int.Parse(split[0]);
            equip_wep = "passive";
            ShowEquipsToEquip();
        }
    }

    /// <summary>
    /// Same as EnableEquipPassive for the ranged slot, using r wep mode, with UnequipRanged on a
    /// right-button release.
    /// </summary>
    public void EnableEquipRanged(Transform caller)
    {
        if (Input.GetMouseButtonUp(1))
        {
            Debug.Log("Ranged Weapon Unequip test");
            char[] delimiter = new char[1] { '_' };
            string[] split = caller.name.Split(delimiter);
            equip_pi_index = int.Parse(split[0]);
            equip_wep = "r wep";
            Engine.instance.OurShipDATA.Crew[equip_pi_index].UnequipRanged();
            PauseMenu.instance.ShowCrew();
            instance.ShowEquipsToEquip();
            instance.HideInfo(null);
            PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
        }
        else
        {
            char[] delimiter = new char[1] { '_' };
            string[] split = caller.name.Split(delimiter);
            equip_pi_index = int.Parse(split[0]);
            equip_wep = "r wep";
            ShowEquipsToEquip();
        }
    }

    /// <summary>
    /// Clips assigned in the Inspector: upgrade_clip for stat, AI and upgrade sounds, potion_clip
    /// for consumables, and pay_salary for wages. Each one plays through NGUITools.PlaySound,
    /// scaled by the options_sfx preference.
    /// </summary>
    public AudioClip upgrade_clip;
    public AudioClip potion_clip;
    public AudioClip pay_salary;
    /// <summary>
    /// Pays one pirate, named by the first name field, enough to refill morale. The cost is SALARY
    /// × (1 - MORALE / MORALE_MAX), truncated, so SALARY 100 with morale 300 of 500 costs 40 gold.
    /// Payment happens only with enough gold, a cost above 0 and morale below its maximum. Then
    /// gold drops, morale is set to MORALE_MAX and the gold display updates. The crew view is
    /// redrawn either way.
    /// </summary>
    public void PaySalary(Transform caller)
    {
        char[] delimiter = new char[1] { '_' };
        string[] split = caller.name.Split(delimiter);
        // This also overwrites equip_pi_index, which the equipment picker reads.
        equip_pi_index = int.Parse(split[0]);
        Pirate p = Engine.instance.OurShipDATA.Crew[equip_pi_index];
        float sal = p.STATS.SALARY;
        float _per = p.STATS.MORALE / p.STATS.MORALE_MAX;
        int actual = (int)(sal * (1.0f - _per));
        // The cost is negative only when morale is above its maximum. It is floored at 0, which
        // then fails the cost > 0 test, so nothing is paid.
        if (actual < 0)
            actual = 0;

        if (Engine.instance.OurShipDATA.GOLD >= actual && actual > 0 &&
           Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE < Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX)
        {
            Engine.instance.OurShipDATA.GOLD -= actual;

            // Every paid pirate is credited in TOTAL_MONEY except the one currently selected in
            // Engine.
            if (equip_pi_index != Engine.instance.selected_pirate)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.TOTAL_MONEY += actual;
            }

            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;
            NGUITools.PlaySound(pay_salary, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            STATE.instance.ui_golddisplay.text = Engine.instance.OurShipDATA.GOLD.ToString();
            // lastgold holds the text last shown. The scale and colour tweens restart only when
            // the displayed amount actually changes.
            if (STATE.instance.ui_golddisplay.text != Engine.instance.OurShipDATA.lastgold)
            {
                Engine.instance.OurShipDATA.lastgold = STATE.instance.ui_golddisplay.text;
                STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
                STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
                STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
                STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
            }

            // Pirates whose GROUP is 10 keep their group. Others are compared against 60% and 30%
            // of MORALE_MAX: above 60% gives group 5, above 30% gives group 6, otherwise group 4.
            if (p.STATS.GROUP != 10)
            {
                if ((p.STATS.MORALE_MAX * 0.6) < p.STATS.MORALE)
                {
                    p.SetGroup(5);
                }
                else if ((p.STATS.MORALE_MAX * 0.3) < p.STATS.MORALE)
                {
                    p.SetGroup(6);
                }
                else
                {
                    p.SetGroup(4);
                }
            }
        }
        PauseMenu.instance.ShowCrew();
        PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
    }

    /// <summary>
    /// Applies PaySalary's rule to every crew member with TEAM 0, in crew order, checking gold
    /// again for each one. When gold runs short a pirate is skipped, but cheaper ones later can
    /// still be paid: with 50 gold and costs 40, 30 and 10, the first and third are paid and gold
    /// ends at 0. The pay sound plays once per paid pirate.
    /// </summary>
    public void PaySalaryAll(Transform caller)
    {
        for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
        {
            if (Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
            {
                Pirate p = Engine.instance.OurShipDATA.Crew[i];
                float sal = p.STATS.SALARY;
                float _per = p.STATS.MORALE / p.STATS.MORALE_MAX;
                int actual = (int)(sal * (1.0f - _per));
                if (actual < 0)
                    actual = 0;

                if (Engine.instance.OurShipDATA.GOLD >= actual && actual > 0 &&
                   Engine.instance.OurShipDATA.Crew[i].STATS.MORALE < Engine.instance.OurShipDATA.Crew[i].STATS.MORALE_MAX)
                {
                    Engine.instance.OurShipDATA.GOLD -= actual;

                    if (i != Engine.instance.selected_pirate)
                    {
                        Engine.instance.OurShipDATA.Crew[i].STATS.TOTAL_MONEY += actual;
                    }

                    Engine.instance.OurShipDATA.Crew[i].STATS.MORALE = Engine.instance.OurShipDATA.Crew[i].STATS.MORALE_MAX;
                    NGUITools.PlaySound(pay_salary, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
                    STATE.instance.ui_golddisplay.text = Engine.instance.OurShipDATA.GOLD.ToString();
                    if (STATE.instance.ui_golddisplay.text != Engine.instance.OurShipDATA.lastgold)
                    {
                        Engine.instance.OurShipDATA.lastgold = STATE.instance.ui_golddisplay.text;
                        STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Reset();
                        STATE.instance.ui_golddisplay.GetComponent<TweenScale>().Play(true);
                        STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Reset();
                        STATE.instance.ui_golddisplay.GetComponent<TweenColor>().Play(true);
                    }

                    if (p.STATS.GROUP != 10)
                    {
                        if ((p.STATS.MORALE_MAX * 0.6) < p.STATS.MORALE)
                        {
                            p.SetGroup(5);
                        }
                        else if ((p.STATS.MORALE_MAX * 0.3) < p.STATS.MORALE)
                        {
                            p.SetGroup(6);
                        }
                        else
                        {
                            p.SetGroup(4);
                        }
                    }
                }
            }
        }
        PauseMenu.instance.ShowCrew();
        PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
    }

    /// <summary>
    /// Opens the picker for the melee slot of the crew member named by the first name field. Unlike
    /// the ranged and passive versions, it has no right-click unequip path.
    /// </summary>
    public void EnableEquipMelee(Transform caller)
    {
        char[] delimiter = new char[1] { '_' };
        string[] split = caller.name.Split(delimiter);
        equip_pi_index = int.Parse(split[0]);
        equip_wep = "wep";
        ShowEquipsToEquip();
    }

    /// <summary>
    /// Scrolls the picker grid by moving every child of the scene object ITEM_POINTER by 0.1 world
    /// units, skipping children whose names contain Scroll. UP moves them down and DOWN moves them
    /// up. GameObject.Find returns null when no such object exists, and reading .gameObject then
    /// throws.
    /// </summary>
    public void ScrollItems(Transform caller)
    {
        GameObject ITEM_POINTER = GameObject.Find("ITEM_POINTER").gameObject;
        if (caller.transform.name == "UP")
        {
            for (int i = 0; i < ITEM_POINTER.transform.childCount; i++)
            {
                if (!ITEM_POINTER.transform.GetChild(i).name.Contains("Scroll"))
                    ITEM_POINTER.transform.GetChild(i).transform.position -= new Vector3(0, 0.1f, 0);
            }
        }
        else
            if (caller.transform.name == "DOWN")
            {
                for (int i = 0; i < ITEM_POINTER.transform.childCount; i++)
                {
                    if (!ITEM_POINTER.transform.GetChild(i).name.Contains("Scroll"))
                        ITEM_POINTER.transform.GetChild(i).transform.position += new Vector3(0, 0.1f, 0);
                }
            }
    }

    /// <summary>
    /// Picker slots are named by item index in ShowEquipsToEquip, and the pressed control is a
    /// child of the slot, so the parent's name is the one parsed.
    /// </summary>
    public void FinalEquip(Transform caller)
    {
        caller = caller.transform.parent;
        FinalEquip(int.Parse(caller.name));
    }

    /// <summary>
    /// Equips inventory entry caller on the pirate in equip_pi_index, following equip_wep. caller
    /// is an Equips.ITEMS index for weapons and a PassiveItems index in passive mode. Weapons are
    /// swapped: the inventory entry holding the new index takes the old index, so the old weapon
    /// returns to the list. A first ranged weapon uses up one from its stack. Passive items are
    /// taken from the stack and applied through PassiveEffect. Views are redrawn only while paused.
    /// </summary>
    public void FinalEquip(int caller)
    {
        if (equip_wep == "wep")
        {
            int oldequip = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1;
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1 = caller;
            // The first inventory entry of category wep holding the new index is rewritten to the
            // old index. Equipping 12 over 5 turns that 12 entry into 5.
            for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {
             
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1 == Engine.instance.OurShipDATA.ITEMS[i].index &&
                    Engine.instance.OurShipDATA.ITEMS[i].category == "wep")
                {

                    Engine.instance.OurShipDATA.ITEMS[i].index = oldequip;
                    break;
                }
            }
            int _tex = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1].SKIN;
            Engine.instance.OurShipDATA.Crew[equip_pi_index].Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[_tex]);
            // Choosing a melee weapon reskins the Weapon renderer from the new item's SKIN and
            // sets Ranged to false.
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.Ranged = false;
        }
        else if (equip_wep == "r wep")
        {
            int oldequip = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2;
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2 = caller;
            // An empty ranged slot (-1) has nothing to hand back, so the else path lowers the
            // stack by one and removes the entry at zero.
            if (oldequip != -1)
            {
                for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
                {
                    
                    if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2 == Engine.instance.OurShipDATA.ITEMS[i].index &&
                        Engine.instance.OurShipDATA.ITEMS[i].category == "r wep")
                    {

                        Engine.instance.OurShipDATA.ITEMS[i].index = oldequip;
                        break;
                    }
                }
            }
            else
            {
                for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
                {
                    Item I = Engine.instance.OurShipDATA.ITEMS[i];
                    if( I.index == Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2 && I.category == "r wep" )
                    {
                        I.amount--;
                        if( I.amount <= 0 )
                        {
                            // The loop breaks right after the removal, so the shifted list is not
                            // walked any further.
                            Engine.instance.OurShipDATA.ITEMS.Remove( I );
                        }
                        break;
                    }
                }
            }
            int _tex = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1].SKIN;
            Engine.instance.OurShipDATA.Crew[equip_pi_index].Weapon.GetComponent<Renderer>().material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[_tex]);
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.Ranged = false;
        }
        else if (equip_wep == "passive")
        {
            int oldequip = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3;
            // A stored 0 is treated like the empty marker -1, so nothing is returned to inventory
            // for it.
            if (oldequip == 0)
                oldequip = -1;

            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = caller;
            int newequip = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3;

            // Takes one of the new item from its inventory stack and removes the entry when the
            // count reaches 0.
            for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
            {

                if (Engine.instance.OurShipDATA.ITEMS[i].index == Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 &&
                    Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
                {
                    Engine.instance.OurShipDATA.ITEMS[i].amount -= 1;
                    if (Engine.instance.OurShipDATA.ITEMS[i].amount <= 0)
                        Engine.instance.OurShipDATA.ITEMS.Remove(Engine.instance.OurShipDATA.ITEMS[i]);

                    break;
                }
            }

            Debug.Log("Try to consomume item, oldeq:" + oldequip + " and neweq:" + newequip);
            if (oldequip != -1)
            {
                bool oldfound = false;

                // PassiveEffect applies the item to the pirate. Consumables set EQUIP3 back to -1,
                // and the test below uses that to tell them apart from items that stay equipped.
                bool effect = PassiveEffect();

                if (effect)
                    Engine.instance.OurShipDATA.SIM_LOGIC.SetPassiveItemAmount(newequip, 1);

                // The new item is still equipped, so the old one goes back to inventory. An
                // existing passive entry with the old index gets +1; otherwise a new Item with
                // amount 1 is added.
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 != -1)
                {
                    for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
                    {

                        if (Engine.instance.OurShipDATA.ITEMS[i].index == oldequip &&
                            Engine.instance.OurShipDATA.ITEMS[i].category == "passive")
                        {
                            Engine.instance.OurShipDATA.ITEMS[i].amount++;
                            oldfound = true;
                            break;
                        }
                    }
                    if (!oldfound)
                    {
                        Item _item = new Item();
                        _item.index = oldequip;
                        _item.category = "passive";
                        _item.amount = 1;
                        Engine.instance.OurShipDATA.ITEMS.Add(_item);
                    }

                }
                else
                {
                    // The new item was consumed, so the previous passive item is put back into the
                    // slot without passing through inventory.
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = oldequip;
                }
            }
            else
            {
                // With no previous item the effect is simply applied. A consumed item leaves the
                // slot empty.
                bool effect = PassiveEffect();

                if (effect)
                    Engine.instance.OurShipDATA.SIM_LOGIC.SetPassiveItemAmount(newequip, 1);
            }
        }
        // Views are rebuilt only while Simulation is paused. Otherwise the change takes effect
        // without a redraw here.
        if (Simulation.instance.pause)
        {
            PauseMenu.instance.ShowCrew();
            instance.ShowEquipsToEquip();
            instance.HideInfo(null);

            PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
        }
    }

    /// <summary>
    /// Spends one training point of the pirate whose card was last opened on the stat named by the
    /// button: agi, dex, vit, str, luck or int. Nothing happens without TP. Max life is then
    /// recomputed from the prefab's base MAXHP[0], AGE and VIT, and LIFE moves by the same
    /// difference so the missing amount stays the same. LIFE 80 of 100 with a new maximum of 110
    /// becomes 90 of 110.
    /// </summary>
    public void TpIncrease(Transform caller)
    {
        string st = caller.name;
        Pirate p = Engine.instance.OurShipDATA.Crew[PauseMenu.instance.lastindex];
        if (p.STATS.TP > 0)
        {
            p.STATS.TP -= 1;
            if (st == "agi")
            {
                p.STATS.AGI += 1;
            }
            else
                if (st == "dex")
                {
                    p.STATS.DEX += 1;
                }
                else
                    if (st == "vit")
                    {
                        p.STATS.VIT += 1;
                    }
                    else
                        if (st == "str")
                        {
                            p.STATS.STR += 1;
                        }
                        else if (st == "luck")
                        {
                            p.STATS.LUCK += 1;
                        }
                        else if (st == "int")
                        {
                            p.STATS.INT += 1;
                        }

            float maxlife = Stats.CalculateMaxHP(Engine.instance.Pirates[p.prefab_index].MAXHP[0], p.STATS.AGE, p.STATS.VIT);
            float difference = maxlife - p.STATS.LIFE_MAX;
            p.STATS.LIFE += difference;
            p.STATS.LIFE_MAX = maxlife;
            NGUITools.PlaySound(upgrade_clip, (0.4f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(2.5f, 2.5f));
            PauseMenu.instance.ShowCrew();
            HideInfo(null);
            PauseMenu.instance.ShowPirateCard(PauseMenu.instance.lastindex);
        }
    }

    /// <summary>
    /// Applies the passive item in the pirate's EQUIP3 slot, which holds a PassiveItems index.
    /// Skill books are handled first, then a series of independent index tests. Each effect that
    /// uses the item up sets EQUIP3 to -1, and FinalEquip relies on this to decide what happens to
    /// the previously equipped item. Items whose condition fails, such as ammo with no ranged
    /// weapon, stay equipped. The end clamps life, morale and hunger and may level the pirate up.
    /// </summary>
    public bool PassiveEffect()
    {
        int i = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3;
        if (i != -1)
        {
            // A skill book needs tp above 0, fewer than 19 known abilities, and level 0 in CANT
            // READ. Its tp_data names the skill to teach.
            if (Engine.instance.Equips.PassiveItems[i].tp > 0
                && Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.ABILITIES.Count < 19
                && Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GetSkillLV("CANT READ") == 0)
            {
                bool has_lim = false;
                // Skills flagged limit are added directly at level 99. Other skills start at level
                // 0 and get 350 XP through AddSkillXP.
                for (int ia = 0; ia < Engine.instance.SKILLS.Count; ia++)
                {
                    if (Engine.instance.SKILLS[ia].limit)
                    {
                        if (Engine.instance.SKILLS[ia].Name == Engine.instance.Equips.PassiveItems[i].tp_data)
                        {
                            has_lim = true;
                            break;
                        }
                    }
                }

                if (has_lim)
                {
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddSkill(Engine.instance.Equips.PassiveItems[i].tp_data, 99);
                }
                else
                {
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddSkill(Engine.instance.Equips.PassiveItems[i].tp_data, 0);
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddSkillXP(Engine.instance.Equips.PassiveItems[i].tp_data, 350);
                }
                NGUITools.PlaySound(upgrade_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.3f, 0.4f));
                // The book is consumed, but the index tests below still run against the saved
                // value of i.
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
            }

            // Index 2 rolls an upgrade of the melee weapon in EQUIP1. It is used up whether or not
            // the roll succeeds.
            if (i == 2)
            {
                int index = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP1;
                // Random.Range(0, 101) returns an integer from 0 to 100, and the roll passes when
                // it is at most 80 - (level - 1). At level 1 that is 81 of 101 values, about 80%.
                // Upgrades stop once the level reaches 100.
                if (Engine.instance.Equips.ITEMS[index].upgradelevel < 100 && UnityEngine.Random.Range(0, 101) <= 80 - (Engine.instance.Equips.ITEMS[index].upgradelevel - 1))
                {
                    Engine.instance.Equips.ITEMS[index].upgradelevel++;
                    for (int j = 0; j < Engine.instance.Equips.Weapons.Count; j++)
                    {
                        if (Engine.instance.Equips.ITEMS[index].WEAPON_NAME == Engine.instance.Equips.Weapons[j].TAG)
                        {
                            NGUITools.PlaySound(upgrade_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.5f, 0.9f));
                            // Damage is rebuilt from the template every time instead of
                            // compounding. Base 10 at new level 5 gives 10 + 0.1 × 5 × 4 = 12.
                            Engine.instance.Equips.ITEMS[index].DAMAGE = Engine.instance.Equips.Weapons[j].DAMAGE + (((Engine.instance.Equips.Weapons[j].DAMAGE / 100.0f) * (Engine.instance.Equips.ITEMS[index].upgradelevel) * 4));
                            break;
                        }
                    }
                }
                else
                {
                    NGUITools.PlaySound(upgrade_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(2.7f, 3.2f));
                }
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
            }
            // Index 64 does the same for the ranged weapon in EQUIP2, capped below level 6. When
            // that slot is empty it does nothing and is not used up.
            if (i == 64)
            {
                int index = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2;
                if (index != -1)
                {
                    if (Engine.instance.Equips.ITEMS[index].upgradelevel < 6 && UnityEngine.Random.Range(0, 101) <= 80 - (Engine.instance.Equips.ITEMS[index].upgradelevel - 1))
                    {
                        Engine.instance.Equips.ITEMS[index].upgradelevel++;
                        for (int j = 0; j < Engine.instance.Equips.RangedWeapons.Count; j++)
                        {
                            if (Engine.instance.Equips.ITEMS[index].WEAPON_NAME == Engine.instance.Equips.RangedWeapons[j].TAG)
                            {
                                NGUITools.PlaySound(upgrade_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.5f, 0.9f));

                                // Boost checks on the upgraded item: a red boost adds 5 STR and a
                                // luck boost adds 10 LUCK on each successful upgrade.
                                int bos = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GetBoost("red", index);
                                if (bos >= 0)
                                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.STR += 5;

                                bos = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GetBoost("luck", index);
                                if (bos >= 0)
                                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LUCK += 10;

                                // Mathf.Lerp clamps its factor to 0..1, and level / 7 stays below
                                // 1 under the cap. At level 3 the factor is about 0.43, so damage
                                // 20 becomes about 24.3, delay moves toward half and range toward
                                // double.
                                Engine.instance.Equips.ITEMS[index].DAMAGE = Mathf.Lerp(Engine.instance.Equips.RangedWeapons[j].DAMAGE,Engine.instance.Equips.RangedWeapons[j].DAMAGE*1.5f,Engine.instance.Equips.ITEMS[index].upgradelevel/7.0f);
                                Engine.instance.Equips.ITEMS[index].DELAY = Mathf.Lerp(Engine.instance.Equips.RangedWeapons[j].DELAY, Engine.instance.Equips.RangedWeapons[j].DELAY * 0.5f, Engine.instance.Equips.ITEMS[index].upgradelevel / 7.0f);
                                Engine.instance.Equips.ITEMS[index].RANGE = Mathf.Lerp(Engine.instance.Equips.RangedWeapons[j].RANGE,Engine.instance.Equips.RangedWeapons[j].RANGE*2.0f, Engine.instance.Equips.ITEMS[index].upgradelevel/7.0f);
                                break;
                            }
                        }
                    }
                    else
                    {
                        NGUITools.PlaySound(upgrade_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(2.7f, 3.2f));
                    }
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;

                }
            }

            // These blocks are separate if statements rather than an else chain, so every block
            // whose index equals i runs, one after another.
            if (i == 7)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.2f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 103)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.05f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 105)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AGI += 1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 112)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.STR += 2;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 111)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER_MAX;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            // Index 126 adds a new crew member named Spider plus a random name, half a unit above
            // the user. It sets group 13 on both STATS.GROUP and SetGroup, clears EQUIP2, turns
            // gravity off and sets ANIMAL to 2.
            if (i == 126) //spider bait!
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
                // Depth is -2 plus 0.001 per crew member, so each spawn gets a slightly different
                // z.
                float _fl = -2f + (Engine.instance.OurShipDATA.Crew.size * 0.001f);
                Vector3 bitPos = new Vector3(Engine.instance.OurShipDATA.Crew[equip_pi_index].prefab.transform.position.x, Engine.instance.OurShipDATA.Crew[equip_pi_index].prefab.transform.position.y + 0.5f, _fl);
                Pirate piratePlayer = Engine.instance.OurShipDATA.AddCrew("Spider " + Engine.instance.LIBRARY.GenerateRandomSingleName(), 6, 2, bitPos, true);
                piratePlayer.STATS.GROUP = 13;
                piratePlayer.SetGroup(13);
                piratePlayer.STATS.EQUIP2 = -1;
                piratePlayer.prefab.rigidbody.useGravity = false;
                piratePlayer.STATS.ANIMAL = 2;
                Engine.instance.OtherEffect(piratePlayer.prefab.transform.position + new Vector3(0, 0, -1), 54);
            }

            if (i == 102)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.DEX += 3;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 100)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.1f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 72)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.1f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 32)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER_MAX;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 110)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.VIT += 1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE -= 200;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 62)
            {
                // Adds half of HUNGER_MAX. Anything over the maximum is cut back by the clamp at
                // the end of the method.
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER += Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER_MAX / 2.0f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 34)
            {
                // Only upper bounds are clamped at the end, so morale can fall below 0 here.
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER += 200.0f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE -= 250.0f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 98)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 35)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.1f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 37)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.05f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].OnAteVitaminFood(Engine.instance.Equips.PassiveItems[i].Vitamins);
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 124)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.03f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 123)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.05f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 11)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.VIT += 1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.4f, 1.8f));
            }

            if (i == 13) /* alcoholism */
            {
                // Morale is capped right away, and then the drunk status effect is added.
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE += 200;
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX)
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;

                Engine.instance.OurShipDATA.Crew[equip_pi_index].AddStatusEffect(new SE_Drunk());

                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 14)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.STR += 1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.4f, 1.8f));
            }

            if (i == 118)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.TP += 5;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.4f, 1.8f));
            }

            if (i == 16)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP += 200f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 73)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP += 100f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 95)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP += 1000f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 75)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX += 100f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 90)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 95)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.DEX += 1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].OnAteVitaminFood(Engine.instance.Equips.PassiveItems[i].Vitamins);
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 74)
            {
                Engine.instance.OurShipDATA.LevelUp(Engine.instance.OurShipDATA.Crew[equip_pi_index], Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GROUP, false);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 80)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.TP += 2;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 81)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP += 1000f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 79)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.TP++;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 78)
            {
                Engine.instance.OurShipDATA.LevelUp(Engine.instance.OurShipDATA.Crew[equip_pi_index], Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GROUP, false);
                Engine.instance.OurShipDATA.LevelUp(Engine.instance.OurShipDATA.Crew[equip_pi_index], Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GROUP, false);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 120)
            {
                Engine.instance.OurShipDATA.LevelUp(Engine.instance.OurShipDATA.Crew[equip_pi_index], Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GROUP, false);
                Engine.instance.OurShipDATA.LevelUp(Engine.instance.OurShipDATA.Crew[equip_pi_index], Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GROUP, false);
                Engine.instance.OurShipDATA.LevelUp(Engine.instance.OurShipDATA.Crew[equip_pi_index], Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GROUP, false);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 67)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP += 600f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 87)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP += 600f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 133)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER += Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER_MAX * 0.30f;
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER_MAX)
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER_MAX;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 134)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP += 500f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(1.5f, 2.0f));
            }

            if (i == 15)  /* shitty smoke */
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE += 200;
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX)
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;

                // Adds a timed status effect named Unhealthy that carries a stat modifier. Its
                // arguments go unchanged to TickOverTimeStatusEffect and StatModifier.
                TickOverTimeStatusEffect shitty_smoke = new TickOverTimeStatusEffect("Unhealthy",  60.0f, 10);
                shitty_smoke.Description = "Smoking is bad, mmmmkay?";
                shitty_smoke.StatModifiers.Add(new StatModifier(0, -5, 0, 0, 0, 0));
                Engine.instance.OurShipDATA.Crew[equip_pi_index].AddStatusEffect(shitty_smoke);
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            // Index 17 adds 4 ammo to the ranged weapon, capped at ammo_max, so 9 of 10 ends at
            // 10. It is used up only when a ranged weapon with ammo_max above 0 is equipped.
            if (i == 17)
            {
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2 != -1)
                {

                    int _index = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2;
                    PirateEquip e = Engine.instance.Equips.ITEMS[_index];
                    if (e.ammo_max > 0)
                    {
                        e.ammo += 4;
                        if (e.ammo > e.ammo_max)
                        {
                            e.ammo = e.ammo_max;
                        }
                        Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                        NGUITools.PlaySound(upgrade_clip, (0.5f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
                        // Stores the updated entry back in its Equips.ITEMS slot.
                        Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP2] = e;
                    }
                }
            }

            if( i == 131 )
            {
                Engine.instance.OurShipDATA.Crew[ equip_pi_index ].STATS.EQUIP3 = -1;
                NGUITools.PlaySound( potion_clip , ( 0.7f * PlayerPrefs.GetFloat( "options_sfx" ) ) , UnityEngine.Random.Range( 0.8f , 1.2f ) );

                // A null result is ignored; only an actual location is added to
                // STATE.TreasureLocations. The item is used up either way.
                TreasureLocation nl = IslandGenerator.instance.GetRandomTreasureLocation();

                if( nl != null )
                {
                    STATE.instance.TreasureLocations.Add( nl );
                    Debug.Log( "New treasure position added" );
                }
            }

            if (i == 130)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.03f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER += 5f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].OnAteVitaminFood(Engine.instance.Equips.PassiveItems[i].Vitamins);
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 129)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.01f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER += 8f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].OnAteVitaminFood(Engine.instance.Equips.PassiveItems[i].Vitamins);
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 18)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.1f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].OnAteVitaminFood(Engine.instance.Equips.PassiveItems[i].Vitamins);
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 65)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.07f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            if (i == 19)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddLifePrc(0.1f);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER += 100f;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                Engine.instance.OurShipDATA.Crew[equip_pi_index].OnAteVitaminFood(Engine.instance.Equips.PassiveItems[i].Vitamins);
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }

            // Index 20 is always used up and feeds vitamins. It also removes scurvy if present,
            // and plays its sound only in that case.
            if (i == 20)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].OnAteVitaminFood(Engine.instance.Equips.PassiveItems[i].Vitamins);
                if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.CONDITION.Contains("scurvy"))
                {
                    Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.RemoveCondition("scurvy");
                    NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
                }

                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
            }

            if( i == 22 )
            {
                // Index 22 adds the spider poison condition at 100. It is used up only if the
                // pirate does not already have that condition.
                if( !Engine.instance.OurShipDATA.Crew[ equip_pi_index ].STATS.CONDITION.Contains( "spider poison" ) )
                {
                    Engine.instance.OurShipDATA.Crew[ equip_pi_index ].STATS.AddCondition( "spider poison", 100 );
                    Engine.instance.OurShipDATA.Crew[ equip_pi_index ].STATS.EQUIP3 = -1;
                    NGUITools.PlaySound( potion_clip , ( 0.7f * PlayerPrefs.GetFloat( "options_sfx" ) ) , UnityEngine.Random.Range( 0.8f , 1.2f ) );
                }
            }

            // Index 36 clears both a Bleed status effect and a bleed condition. It is used up if
            // either was present and stays equipped otherwise.
            if( i == 36 )
            {
                if( Engine.instance.OurShipDATA.Crew[ equip_pi_index ].HasStatusEffect( "Bleed" ) )
                {
                    Engine.instance.OurShipDATA.Crew[ equip_pi_index ].RemoveStatusEffectByName( "Bleed" );
                    Engine.instance.OurShipDATA.Crew[ equip_pi_index ].STATS.EQUIP3 = -1;
                    NGUITools.PlaySound( potion_clip , ( 0.7f * PlayerPrefs.GetFloat( "options_sfx" ) ) , UnityEngine.Random.Range( 0.8f , 1.2f ) );
                }

                if( Engine.instance.OurShipDATA.Crew[ equip_pi_index ].STATS.CONDITION.Contains( "bleed" ) )
                {
                    Engine.instance.OurShipDATA.Crew[ equip_pi_index ].STATS.RemoveCondition( "bleed" );
                    Engine.instance.OurShipDATA.Crew[ equip_pi_index ].STATS.EQUIP3 = -1;
                    NGUITools.PlaySound( potion_clip , ( 0.7f * PlayerPrefs.GetFloat( "options_sfx" ) ) , UnityEngine.Random.Range( 0.8f , 1.2f ) );
                }
            }

         
            
            // Adds 1000 XP to BASIC ATTACK and is used up, with no sound.
            if (i == 6)
            {
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AddSkillXP("BASIC ATTACK", 1000);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
            }

            if (i == 99)
            {
                StatusEffect statusEffect = new SE_BabyOil();
                Engine.instance.OurShipDATA.Crew[equip_pi_index].AddStatusEffect(statusEffect);
                Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.EQUIP3 = -1;
                NGUITools.PlaySound(potion_clip, (0.7f * PlayerPrefs.GetFloat("options_sfx")), UnityEngine.Random.Range(0.8f, 1.2f));
            }
        }
        // These clamps run after all the effects above, so any gain past a maximum is cut back
        // here.
        if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE_MAX)
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE_MAX;

        if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX)
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.MORALE_MAX;

        if (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER > Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER_MAX)
            Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER = Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.HUNGER_MAX;

        // LIFE_MAX is recomputed from base MAXHP[0], AGE and VIT so that VIT gains above take
        // effect. LIFE itself is not raised to match.
        float maxlife = Stats.CalculateMaxHP(Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[equip_pi_index].prefab_index].MAXHP[0], Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AGE, Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.VIT);
        Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.LIFE_MAX = maxlife;

        // XP needed is BASE_XP plus 500 per year of AGE, so BASE_XP 1000 at AGE 3 needs 2500. A
        // pirate with ANIMAL 0 gains one level here if it has that much XP.
        int xp_need = (int)(Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.BASE_XP + (Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.AGE * 500.0f));
        if (xp_need <= Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.XP && Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.ANIMAL == 0)
        {
            Engine.instance.OurShipDATA.LevelUp(Engine.instance.OurShipDATA.Crew[equip_pi_index], Engine.instance.OurShipDATA.Crew[equip_pi_index].STATS.GROUP, false);
        }

        return false;
    }

    /// <summary>
    /// Rebuilds the item picker under STATE.MeleeEquip for the pirate and mode set by an Enable*
    /// call. It restarts the header and panel tweens, destroys the old slots and adds a header
    /// prefab. It then adds one slot per inventory Item whose category equals equip_wep. Slots fill
    /// a grid four wide, two units apart: match n goes to column n mod 4 and row n div 4, so the
    /// sixth match lands at local (2, 3).
    /// </summary>
    public void ShowEquipsToEquip()
    {
        // Slots are placed under the child named ITEM_POINTER, the same object name ScrollItems
        // searches for.
        Transform ITEMS = (Transform)STATE.instance.MeleeEquip.transform.FindChild("ITEM_POINTER");
        Transform textdesc = (Transform)STATE.instance.MeleeEquip.transform.FindChild("PName");
        textdesc.GetComponent<TweenScale>().Reset();
        textdesc.GetComponent<TweenScale>().Play(true);
        // Shows only the first word of the pirate's name, uppercased, after the mode text.
        textdesc.GetComponentInChildren<UILabel>().text = "[FFFFFF]GIVE[-] [FFFF77]" + equip_wep.ToUpper() + "[-] [FFFFFF]TO[-] " + Engine.instance.OurShipDATA.Crew[equip_pi_index].name.Split(' ')[0].ToString().ToUpper();
        STATE.instance.MeleeEquip.Reset();
        STATE.instance.MeleeEquip.Play(true);
        // Destroy takes effect at the end of the frame, so childCount does not change during this
        // loop and every old slot is reached.
        for (int i = 0; i < ITEMS.childCount; i++)
        {
            if (i < ITEMS.childCount)
                Destroy(ITEMS.GetChild(i).gameObject);
        }

        int tx = 0;
        int ty = 0;
        GameObject g;

        // RandomPrefabs[15] is placed once at local (8, 6.42), above the grid. Its buttons are
        // retargeted to Engine in the same way as the slots.
        g = (GameObject)Instantiate(Engine.instance.RandomPrefabs[15]);
        g.transform.parent = ITEMS;
        g.transform.localPosition = new Vector3(8, 6.42f, 0);
        // Each scale axis is 1 / 0.07, about 14.29.
        g.transform.localScale = new Vector3((1 / 0.07f) * 1.0f, (1 / 0.07f) * 1.0f, (1 / 0.07f) * 1.0f);
        UIButtonMessage[] bt = (UIButtonMessage[])g.GetComponentsInChildren<UIButtonMessage>();
        for (int j = 0; j < bt.Length; j++)
        {
            bt[j].target = Engine.instance.gameObject;
        }

        for (int i = 0; i < Engine.instance.OurShipDATA.ITEMS.size; i++)
        {
            if (Engine.instance.OurShipDATA.ITEMS[i].category == equip_wep)
            {
                g = (GameObject)Instantiate(Engine.instance.RandomPrefabs[2]);
                g.transform.parent = ITEMS;
                g.transform.localPosition = new Vector3(tx * 2, (-ty * 2) + 5, 0);
                g.transform.localScale = new Vector3((1 / 0.07f) * 1.0f, (1 / 0.07f) * 1.0f, (1 / 0.07f) * 1.0f);
                // The slot is named by its item index; FinalEquip(Transform) parses this name from
                // the pressed control's parent.
                g.transform.name = "" + Engine.instance.OurShipDATA.ITEMS[i].index + "";
                if (equip_wep == "passive")
                {
                    // Passive slots take their picture from PassiveItemSkins using the item's
                    // texture and show the stack amount. Weapon slots below use WeaponSkins by
                    // SKIN and show L. followed by the upgrade level.
                    int si = Engine.instance.Equips.PassiveItems[Engine.instance.OurShipDATA.ITEMS[i].index].texture;
                    g.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetTexture("_MainTex", Engine.instance.Equips.PassiveItemSkins[si]);
                    g.GetComponentInChildren<UILabel>().text = "" + Engine.instance.OurShipDATA.ITEMS[i].amount + "";
                }
                else
                {
                    int indexitem = Engine.instance.OurShipDATA.ITEMS[i].index;
                    if (indexitem > Engine.instance.Equips.ITEMS.Count)
                        Debug.Log(indexitem);

                    int si = Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.ITEMS[i].index].SKIN;
                    g.GetComponentInChildren<AnimateTiledTexture>().renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[si]);
                    g.GetComponentInChildren<UILabel>().text = "L." + "[FFFF66]" + Engine.instance.Equips.ITEMS[Engine.instance.OurShipDATA.ITEMS[i].index].upgradelevel + "";
                }

                bt = (UIButtonMessage[])g.GetComponentsInChildren<UIButtonMessage>();
                for (int j = 0; j < bt.Length; j++)
                {
                    bt[j].target = Engine.instance.gameObject;
                    if (bt[j].name == "back")
                    {
                        // The button named back is renamed equip_<index>, which ShowInfo's
                        // equipment branch splits to show this item's tooltip.
                        bt[j].name = "equip_" + Engine.instance.OurShipDATA.ITEMS[i].index;
                    }
                }
                tx++;
                // Starts a new row after column 3.
                if (tx > 3)
                {
                    tx = 0;
                    ty++;
                }
            }
        }
    }

    /// <summary>
    /// Selects the ship-builder paint tile. The parent of the pressed control is named by an
    /// Engine.Tiles index, which becomes Engine.tile_index, and the preview tile shows that entry's
    /// INDEX sprite.
    /// </summary>
    public void SetPaintTile(Transform caller)
    {
        caller = caller.transform.parent;
        Debug.Log("SetPaintTile -> " + caller.gameObject.name.ToString());
        Engine.instance.tile_index = int.Parse(caller.gameObject.name);
        Engine.instance.PaintTile.GetComponent<AnimateTiledTexture>()._sprite = Engine.instance.Tiles[Engine.instance.tile_index].INDEX;
        Engine.instance.PaintTile.GetComponent<AnimateTiledTexture>().ApplyOffset();
    }

    /// <summary>
    /// Shows the builder tooltip at the tile button's parent: the tile's translated NAME, then INFO
    /// and FUNNY in two shades of grey, all uppercased.
    /// </summary>
    public void PaintInfo(Transform caller)
    {
        caller = caller.transform.parent;
        int index = int.Parse(caller.gameObject.name);
        Engine.instance.ShipBuildTooltipOverlay.transform.position = caller.transform.position;
        Engine.instance.ShipBuildTooltipOverlay.GetComponentInChildren<UILabel>().text = Language.GetTranslation(Engine.instance.Tiles[index].NAME).ToUpper() + "\n" + "[B5B5B5]" + Language.GetTranslation(Engine.instance.Tiles[index].INFO).ToUpper() + "[-]\n" + "[8B8B8B]" + Language.GetTranslation(Engine.instance.Tiles[index].FUNNY).ToUpper() + "[-]";
    }

    public void PaintInfoHide(Transform caller)
    {
        // Moves the tooltip far out of view instead of deactivating it.
        Engine.instance.ShipBuildTooltipOverlay.transform.position = new Vector3(10000, 1000, 1000);
    }

    /// <summary>
    /// Sets the builder category to the pressed control's name and redraws the category list. The
    /// flag editor is closed first.
    /// </summary>
    public void ShipCategorySet(Transform caller)
    {
        FlagEditor.instance.Hide();
        STATE.instance.SHIPITEMS_category = caller.gameObject.name;
        PauseMenu.instance.DisplayCategory();
    }

    /// <summary>
    /// Shows the flag editor when its state is HIDING, and hides it in every other state.
    /// </summary>
    public void ShipEditFlag(Transform caller)
    {
        if (FlagEditor.instance.State == FlagEditor.FlagEditorState.HIDING)
            FlagEditor.instance.Show();
        else
            FlagEditor.instance.Hide();
    }

    /// <summary>
    /// Asks to clear every ship tile, but only when an island exists, SIM_LOGIC.AnyEnemy reports
    /// none for the captain and OurShipEmpty is true. The clearing runs inside the Yes delegate, so
    /// nothing changes until the player confirms. Otherwise an information box lists the
    /// conditions, and its OK delegate does nothing.
    /// </summary>
    public void ShipClearAllTiles(Transform caller)
    {
        Debug.Log("Clear all ship tiles command");
        bool safe = true;
        if (!IslandGenerator.instance.HasIsland)
        {
            safe = false;
        }
        else
        {
            if (Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemy(Engine.instance.OurShipDATA.Captain) || !Engine.instance.OurShipDATA.SIM_LOGIC.OurShipEmpty())
                safe = false;
        }

        if (safe)
        {
            YesNoMessage.YesButtonDelegate yes = () =>
            {
                Engine.instance.ClearAllShipTiles();
            };

            string _t1 = Language.GetTranslation("Confirm Action");
            string _t2 = Language.GetTranslation("Are you sure you want to clear the entire ship?");
            NotificationSystem.instance.ShowYesNoMessage(_t1,_t2,yes);
        }
        else
        {
            OKMessage.OKButtonDelegate ok = () =>
            {
            };

            string _t1 = Language.GetTranslation("Information");
            string _t2 = Language.GetTranslation("Empty your ship from the crew and make sure nobody is grappling.\n Also make sure there is no enemies/wild animals around");
            NotificationSystem.instance.ShowOKMessage(_t1, _t2, ok, "OK");
        }
    }

    /// <summary>
    /// Cycles the AI command of the crew member whose index is the name of the control's
    /// grandparent. It wraps to 0 at the number of AI command textures, so with three textures the
    /// values go 0, 1, 2, 0.
    /// </summary>
    public void SetAI(Transform caller)
    {
        int u = int.Parse(caller.parent.parent.name);
        Engine.instance.OurShipDATA.Crew[u].STATS.AI += 1;
        if (PauseMenu.instance.AiCommandTextures.Count <= Engine.instance.OurShipDATA.Crew[u].STATS.AI)
            Engine.instance.OurShipDATA.Crew[u].STATS.AI = 0;
        PauseMenu.instance.ShowCrew();
    }

    /// <summary>
    /// Deck action buttons for the selected pirate: grapple forwards to Grapple, chest opens the
    /// island chest at the pirate's position, and sail tries to start sailing.
    /// </summary>
    public void PirateAction(Transform caller)
    {
        if (caller.name == "grapple")
        {
            this.Grapple(caller);
        }
        else if (caller.name == "chest")
        {
            IslandGenerator.instance.OpenChest(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position);
        }
        else if (caller.name == "sail")
        {
            // Sailing can start only after the cooldown, while no story text is being written,
            // with no ship encounter (SHIP_ENCOUNTER_ID -1), and when not already sailing.
            if (this.sail_delay < Time.time && !STATE.instance.story.writing)
            {
                if (ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1 && Simulation.instance.SAILING == 0)
                {
                    // The 2-second cooldown is set before the raycast, so a press that fails the
                    // checks below still has to wait before the next try.
                    sail_delay = Time.time + 2.0f;
                    RaycastHit hit;
                    // Casts a ray 200 units long straight down from 100 units above the selected
                    // pirate against blocklayermask. The pirate has to be over something on that
                    // mask.
                    if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200f, Engine.instance.blocklayermask))
                    {
                        if (Simulation.instance.SAILING == 0)
                        {
                            // Both SAIL_x and SAIL_y must be at least 1. Otherwise the pirate says
                            // the first ActionInfos line and nothing starts.
                            if( Simulation.instance.SAIL_x >= 1.0f && Simulation.instance.SAIL_y >= 1.0f )
                            {
                                // Starting sets a 10-second cooldown, resets the sailed minutes,
                                // sets SAILING to 1, has the pirate say a random sail line and
                                // calls STATE.StartSailBegin.
                                sail_delay = Time.time + 10.0f;
                                Simulation.instance.MINUTES_SAIL_CURRENT = 0;
                                Simulation.instance.SAILING = 1;
                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Language.GetTranslation(Engine.instance.LIBRARY.SailMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.SailMessages.Count)]), 15f, 30);
                                STATE.instance.StartSailBegin();
                            }
                            else
                            {
                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk( Language.GetTranslation( Engine.instance.LIBRARY.ActionInfos[ 0 ] ), 15f, 30 );
                            }
                        }
                        else
                            if (Simulation.instance.SAILING == 1)
                            {
                                sail_delay = Time.time + 10.0f;
                                Simulation.instance.SAILING = 0;
                                Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].Talk(Language.GetTranslation(Engine.instance.LIBRARY.StopSailMessages[UnityEngine.Random.Range(0, Engine.instance.LIBRARY.StopSailMessages.Count)]), 15f, 30);
                            }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Opens the crew card whose index is the control's name. OpenAnimalCard does the same for
    /// animals.
    /// </summary>
    public void OpenPirateCard( Transform caller )
    {
        PauseMenu.instance.ShowPirateCard( int.Parse( caller.name ) );
    }

    public void OpenAnimalCard( Transform caller )
    {
        PauseMenu.instance.ShowAnimalCard( int.Parse( caller.name ) );
    }

    /// <summary>
    /// Teaches a skill at level 1 to the crew member in the third name field, for names like
    /// &lt;x&gt;_&lt;skill&gt;_&lt;crew&gt;. A skill the pirate already has above level 0 is left
    /// alone, and a name not found in Engine.SKILLS adds nothing.
    /// </summary>
    public void LearnAbility(Transform caller)
    {
        char[] delimiter = new char[1] { '_' };
        string[] split = caller.transform.name.Split(delimiter);
        Pirate p = Engine.instance.OurShipDATA.Crew[int.Parse(split[2])];
        if( p.STATS.GetSkillLV(split[1]) > 0 )
        {
            return;
        }

        Debug.Log("Trying to Learn Ability -> " + caller.transform.name);

        for (int i = 0; i < Engine.instance.SKILLS.Count; i++)
        {
            if (Engine.instance.SKILLS[i].Name == split[1])
            {
                // The loop only confirms that the key exists in SKILLS; the skill is then added
                // once, at level 1.
                p.STATS.AddSkill(split[1], 1);
                break;
            }
        }
    }

    /// <summary>
    /// Moves the selected pirate to points given by ShipEnd and IslandCenter, depending on which
    /// layer lies below it. It does nothing while a Grapple in Engine.Grapples is dragging this
    /// pirate. Over villagelayermask the pirate walks to IslandCenter(0.01f), or is placed above
    /// IslandCenter(0f) during an encounter or with no island. Over blocklayermask, once the wait
    /// has passed, the pirate is placed above ShipEnd.
    /// </summary>
    public void Grapple(Transform caller)
    {
        Debug.Log("Trying to Grapple -> " + Engine.instance.selected_pirate);
        if (Engine.instance.selected_pirate != -1)
        {
            for (int i = 0; i < Engine.instance.Grapples.Count; i++)
            {
                if (Engine.instance.Grapples[i].dragwith == Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab)
                {
                    return;
                }
            }
            RaycastHit hit;
            if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200f, Engine.instance.villagelayermask))
            {
                // A zero vector ends this branch without moving the pirate.
                Vector3 shipCenter = Engine.instance.OurShipDATA.ShipEnd();
                if (shipCenter != Vector3.zero)
                {
                    Vector3 IslandCenter = Engine.instance.OurShipDATA.IslandCenter(0.01f);
                    if( ShipLibrary.instance.SHIP_ENCOUNTER_ID == -1 && IslandGenerator.instance.HasIsland )
                    {
                        Engine.instance.OurShipDATA.Crew[ Engine.instance.selected_pirate ].GOTO( IslandCenter );
                        Engine.instance.OurShipDATA.Crew[ Engine.instance.selected_pirate ].goingto = IslandCenter;
                    }
                    else
                    {
                        Vector3 shore = Engine.instance.OurShipDATA.IslandCenter(0f);
                        if( shore != Vector3.zero )
                        {
                            Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position = new Vector3(shore.x, shore.y, shore.z) + new Vector3(0, 0.5f, 0);
                        }
                    }

                    // GrappleToIsland is a Time.time deadline. The blocklayermask branch below
                    // acts only after it has passed, and pathdelay gets the same 6 seconds.
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = Time.time + 6.0f;
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].pathdelay = Time.time + 6.0f;                    
                }
            }
            else if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200f, Engine.instance.blocklayermask) && Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland < Time.time)
            {
                Vector3 shipComp = Engine.instance.OurShipDATA.ShipEnd();
                Vector3 shore = Engine.instance.OurShipDATA.IslandCenter(0f);
                // With no shore point (zero vector), nothing happens.
                if (shore == Vector3.zero)
                    return;
                // If the pirate is farther than 0.6 from ShipEnd, it is placed 0.5 above that
                // point; otherwise only the 4-second wait is set.
                if (Vector3.Distance(shipComp, Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position) > 0.6f)
                {
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = Time.time + 4.0f;
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position = new Vector3(shipComp.x, shipComp.y, shipComp.z) + new Vector3(0, 0.5f, 0);
                }
                else
                {
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].GrappleToIsland = Time.time + 4.0f;
                }
            }
        }
    }

    /// <summary>
    /// Grapple variant that throws a physics hook instead of moving the pirate directly. It returns
    /// early if the pirate is already dragged. Over villagelayermask it aims at ShipCenter and
    /// parents the pirate to the ship. Over blocklayermask it aims at IslandCenter and unparents
    /// the pirate. Either way the hook is parented to the ship and registered in Engine.Grapples,
    /// which Grapple checks before acting.
    /// </summary>
    public void GrappleOld(Transform caller)
    {
        Debug.Log("Trying to Grapple -> " + Engine.instance.selected_pirate);
        if (Engine.instance.selected_pirate != -1)
        {
            for (int i = 0; i < Engine.instance.Grapples.Count; i++)
            {
                if (Engine.instance.Grapples[i].dragwith == Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab)
                {
                    return;
                }
            }
            RaycastHit hit;
            if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200f, Engine.instance.villagelayermask))
            {
                Vector3 shipCenter = Engine.instance.OurShipDATA.ShipCenter();
                Debug.Log(shipCenter);
                if (shipCenter != Vector3.zero)
                {
                    Vector3 going = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 0f, 0);

                    GameObject hook = (GameObject)GameObject.Instantiate(Engine.instance.Graple);
                    hook.transform.position = going;
                    hook.GetComponent<Grapple>().dragwith = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab;
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.parent = Engine.instance.OurShipDATA.transform;
                    // AddForce uses its default force mode with the vector that
                    // GetTrajectoryVelocity computes from the start point to the target.
                    hook.transform.rigidbody.AddForce(Engine.instance.OurShipDATA.GetTrajectoryVelocity(going, shipCenter, 0.8f, Physics.gravity, 3.8f));
                    hook.transform.parent = Engine.instance.OurShipDATA.transform;
                    Engine.instance.Grapples.Add(hook.GetComponent<Grapple>());
                }
            }
            else if (Physics.Raycast(Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 100, 0), -Vector3.up, out hit, 200f, Engine.instance.blocklayermask))
            {
                Vector3 shore = Engine.instance.OurShipDATA.IslandCenter();
                Debug.Log(shore);
                if (shore != Vector3.zero)
                {
                    Vector3 going = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.position + new Vector3(0, 0f, 0);

                    GameObject hook = (GameObject)GameObject.Instantiate(Engine.instance.Graple);
                    hook.transform.position = going;
                    hook.GetComponent<Grapple>().dragwith = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab;
                    hook.transform.rigidbody.AddForce(Engine.instance.OurShipDATA.GetTrajectoryVelocity(going, shore, 0.8f, Physics.gravity, 3.8f));
                    Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].prefab.transform.parent = null;
                    hook.transform.parent = Engine.instance.OurShipDATA.transform;
                    Engine.instance.Grapples.Add(hook.GetComponent<Grapple>());
                }
            }
        }
    }

    /// <summary>
    /// Undoes the 50000-unit upward shift that MenuSet applies to the camera holder when the world
    /// map opens. It checks PauseMenu.menu, so it has to run before the menu name is cleared.
    /// </summary>
    public void ResetWorldMapCamera()
    {
        if (PauseMenu.instance.menu == "WORLD MAP")
        {
            Engine.instance.CAMERA_HOLDER.transform.localPosition -= new Vector3(0f, 50000.0f, 0f);
        }
    }

    /// <summary>
    /// Opens or closes pause-menu screens by button name. A Seperator press replays the remembered
    /// oldcaller, if any. While a menu is open, any menu button closes it: builder and world-map
    /// teardown run, the separators play backward and ClearMenu runs. With no menu open, the
    /// button's name becomes the menu, the selection and character overlay are cleared, and that
    /// screen is set up. The info label and panel refresh at the end.
    /// </summary>
    public void MenuSet(Transform caller)
    {
        Debug.Log(caller.name + " <- Caller on MenuSet");
        if (caller.name == "Seperator")
        {
            if (oldcaller != null)
            {
                // The recursive call runs with the remembered button, whose name no longer matches
                // the Seperator test, so it closes or opens as a normal press would.
                MenuSet(oldcaller);
            }
            return;
        }

        FlagEditor.instance.Hide();

        if (PauseMenu.instance.menu != string.Empty)
        {
            Debug.Log("RESET MENU");
            // Leaving the ship builder calls Simulation.CreateTacticalHP.
            if (PauseMenu.instance.menu == "SHIP SYSTEM")
                Simulation.instance.CreateTacticalHP();

            if (PauseMenu.instance.menu == "WORLD MAP") ResetWorldMapCamera();

            // Pressing the open menu's own button only closes it. Pressing another menu's button
            // is remembered so the separator can open that menu.
            if (PauseMenu.instance.menu == caller.name)
            {
                oldcaller = null;
            }
            else
            {
                oldcaller = caller;
            }
            // The separators play in reverse when a menu closes and forward when one opens.
            PauseMenu.instance.seperator2.Play(false);
            PauseMenu.instance.seperator1.Play(false);
            PauseMenu.instance.ClearMenu();
        }
        else
        {
            oldcaller = null;
            Debug.Log("OPEN MENU");
            PauseMenu.instance.seperator2.Play(true);
            PauseMenu.instance.seperator1.Play(true);
            PauseMenu.instance.menu = caller.name;
            // CharOverlay2 is moved off to (1000, 1000, 1000) and redrawn.
            Engine.instance.CharOverlay2.transform.position = new Vector3(1000, 1000, 1000);
            Engine.instance.CharOverlay2.DrawUpdate();
            // Any selected pirate is deselected when a menu opens.
            if (Engine.instance.selected_pirate != -1)
                Engine.instance.selected_pirate = -1;
            // Every menu except the ship builder restarts the fade sprite at full alpha with a
            // 0.25-second delay.
            if (PauseMenu.instance.menu != "SHIP SYSTEM")
            {
                PauseMenu.instance.FadeThing.enabled = false;

                PauseMenu.instance.FadeThing.Reset();
                PauseMenu.instance.FadeThing.delay = 0.25f;
                PauseMenu.instance.FadeThing.GetComponent<UISprite>().alpha = 1.0f;
                PauseMenu.instance.FadeThing.Play(true);
            }

            if (PauseMenu.instance.menu == "PIRATE CREW")
            {
                PauseMenu.instance.ShowCrew();
            }

            if (PauseMenu.instance.menu == "WORLD MAP")
            {
                // The world map opens only when SAILING is 0 or below. Otherwise the menu name is
                // cleared immediately, so the press shows only the separators and the fade.
                if (Simulation.instance.SAILING <= 0)
                {
                    PauseMenu.instance.ShowWorldMap();

                    Engine.instance.CAMERA_HOLDER.enabled = false;
                    // The camera holder is disabled and shifted up 50000 units;
                    // ResetWorldMapCamera subtracts the same amount when the map closes.
                    Engine.instance.CAMERA_HOLDER.transform.localPosition += new Vector3(0f, 50000.0f, 0f);
                }
                else
                    PauseMenu.instance.menu = string.Empty;
            }

            if (PauseMenu.instance.menu == "PARROTS")
            {
                PauseMenu.instance.ShowParrots();
            }

            if (PauseMenu.instance.menu == "SHIP SYSTEM")
            {
                // The builder toggles STATE.ShipSystem and tweens the camera holder from its
                // current position to a fixed builder position. It then rebuilds the allowed areas
                // before PauseMenu draws the builder.
                STATE.instance.ShipSystem.Toggle();
                Engine.instance.CAMERA_HOLDER.from = Engine.instance.CAMERA_HOLDER.transform.localPosition;
                Engine.instance.CAMERA_HOLDER.to = new Vector3(775506.9f, 0.0f, 477.494f);
                Engine.instance.CAMERA_HOLDER.Reset();
                Engine.instance.CAMERA_HOLDER.enabled = true;
                Engine.instance.CAMERA_HOLDER.Play(true);
                Engine.instance.ClearAllowedAreas();
                Engine.instance.SetAllowedAreas();
                PauseMenu.instance.ShipSystem();
            }

            if (PauseMenu.instance.menu == "SETTINGS")
            {
                PauseMenu.instance.ShowSettings();
                Debug.Log("Settings menu!");
            }
        }

        // The info label shows the current menu name, which is empty after a menu closes.
        PauseMenu.instance.info.text = PauseMenu.instance.menu;
        PauseMenu.instance.panel.DrawUpdate();
    }
}
