/*
 * Drives hover tooltips on the crew character sheet. Each frame it restores the COMMANDS panel
 * once its hide delay has passed, then casts a ray from the NGUI camera through the mouse and acts
 * only when the nearest collider hit is this object. Equipment slots fill a popup with the
 * selected pirate's weapon stats, skin and upgrade stars, and keep COMMANDS hidden while hovered.
 * Stat bars write one of four remarks, chosen by bar width, into the shared info label. Which
 * branch runs depends on this object's name.
 */
using UnityEngine;

public class InfoLabel : MonoBehaviour {
	public GameObject EquipInfoLabel;
	public GameObject maWeapon;
	
	// Update is called once per frame
	void Update () {

		// Pairs with the hide below: hovering an equipment slot shrinks COMMANDS and pushes this
		// time 0.1 s ahead, so the panel comes back about 0.1 s after the pointer leaves.
		if(STATE.instance.commandsshowdelay < Time.time) {
			STATE.instance.COMMANDS.transform.localScale = new Vector3(1f, 1f, 1f);
		}

		Ray ray = Engine.instance.NGUICamera.ScreenPointToRay(Input.mousePosition);
		RaycastHit hitInfo = new RaycastHit();
		// Only the nearest hit is tested, so another collider in front of this one blocks the
		// tooltip.
		if(Physics.Raycast(ray, out hitInfo)) //if you hit 1 object
		{
			if(hitInfo.collider.gameObject == gameObject) { //if u hit this object
				// Needs a selected pirate whose index falls inside the crew list; -1 means none is
				// selected.
				if(gameObject.name.Contains("equip") && Engine.instance.selected_pirate != -1 && Engine.instance.selected_pirate < Engine.instance.OurShipDATA.Crew.size) { //best name sadly

					STATE.instance.COMMANDS.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
					STATE.instance.commandsshowdelay = Time.time + 0.1f;

					// Disabling, resetting and re-enabling restarts the popup's scale tween on
					// every hovered frame, and snapping the scale to the tween's from value keeps
					// any frame from showing the old size.
					EquipInfoLabel.GetComponent<TweenScale>().enabled = false;
					EquipInfoLabel.GetComponent<TweenScale>().Reset();
					EquipInfoLabel.GetComponent<TweenScale>().enabled = true;
					
					EquipInfoLabel.GetComponent<TweenScale>().Play(true);
					EquipInfoLabel.transform.localScale = EquipInfoLabel.GetComponent<TweenScale>().from;

					int equipid = 0;
					// "equip1" reads the first slot; any other name containing "equip" reads the
					// second.
					if(gameObject.name == "equip1") {
						equipid = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.EQUIP1;
					}else{
						equipid = Engine.instance.OurShipDATA.Crew[Engine.instance.selected_pirate].STATS.EQUIP2;
					}

					// -1 marks an empty slot; the popup then keeps whatever it showed last.
					if(equipid!=-1) {

						// Shown speed is (35 - agility/12 - delay*3) / 10; agility 120 and delay 2
						// give 35 - 10 - 6 = 19, displayed as 1.90.
						float actspd = (35f - Engine.instance.OurShipDATA.Crew [Engine.instance.selected_pirate].STATS.ACTUAL_AGI / 12f - (Engine.instance.Equips.ITEMS [equipid].DELAY * 3f));
						actspd = actspd / 10;
						

						UILabel maLabel = EquipInfoLabel.transform.FindChild("atk_text").GetComponent<UILabel>();
						// Damage is truncated to a whole number; knockback and range below are
						// divided by 100 and shown with two decimals, so a range of 150 shows as
						// 1.50.
						maLabel.text = "" + (int)Engine.instance.Equips.ITEMS[equipid].DAMAGE;

						maLabel = EquipInfoLabel.transform.FindChild("spd_text").GetComponent<UILabel>();
						maLabel.text = "" + string.Format("{0:0.00}",actspd);

						maLabel = EquipInfoLabel.transform.FindChild("knokback_text").GetComponent<UILabel>();
						maLabel.text = "" + string.Format("{0:0.00}",((Engine.instance.Equips.ITEMS[equipid].KNOK/100f)));

						maLabel = EquipInfoLabel.transform.FindChild("range_text").GetComponent<UILabel>();
						maLabel.text = "" + string.Format("{0:0.00}",((Engine.instance.Equips.ITEMS[equipid].RANGE/100f)));
						
						int skinid = Engine.instance.Equips.ITEMS[equipid].SKIN;

						// The preview weapon's texture comes from the skin index stored on the
						// item.
						maWeapon.renderer.material.SetTexture("_MainTex", Engine.instance.Equips.WeaponSkins[skinid]);

						// All six stars are reset to white first, then the first upgradelevel
						// stars turn yellow; level 3 colours star1 to star3.
						for(int x=1; x<7; x++) {
							EquipInfoLabel.transform.FindChild("star"+x).GetComponent<UISprite>().color = Color.white;
						}
						for(int x=1; x<Engine.instance.Equips.ITEMS[equipid].upgradelevel+1; x++) {
							EquipInfoLabel.transform.FindChild("star"+x).GetComponent<UISprite>().color = Color.yellow;
						}
					}


				}
				if(gameObject.name == "life") {
					// The width of the "value" child is bucketed as 3 or more, 2 up to 3, 1 up to
					// 2, or under 1, each bucket picking one remark; a width of 2.5 gives the
					// second text. Every stat below repeats this four-step pattern.
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "I am in great condition!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "I took some damage but you can count me in!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "I should be carefull or i might die!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "The Reaper is close! I am scared!";
					}
				}
				
				// Each stat checks its own exact name, so at most one of these blocks runs for a
				// given object.
				if(gameObject.name == "combat") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "Nobody will defeat me!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "I am veteran!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "I know how to use this sword!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "Sword?! What is that!";
					}
				}
				
				if(gameObject.name == "guns") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "My aim is steady!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "I saw few ships sink!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "Ignite & fire? Got it!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "So.. how do i use those cannons?";
					}
				}
				
				if(gameObject.name == "morale") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "I enjoy my time on this ship!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "It's fine.";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "It could be better...";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "There is no way i am obeying you!";
					}
				}

				if(gameObject.name == "sailing") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "I am very good at navigating the seas!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "I know basics of sailing";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "I can try but don't blame me!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "Sorry cap, i can't spin the sail wheel!";
					}
				}
				
				if(gameObject.name == "rigging") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "Ship is operating at full potential cap!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "I know few tricks!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "I can try setting sails!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "I can mop!";
					}
				}
				
				if(gameObject.name == "cooking") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "Everyone loves my food! Sea Biscuits is my signature dish!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "I am good cook!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "I can boil few potatoes!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "I never made any food, my wife does all the cooking cap!";
					}
				}
				
				if(gameObject.name == "survival") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "With my tactics and tricks we will prevail any nasty situation!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "I survived 1 week in a wilderness!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "Yeah.. i can fish!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "I don't know how to survive and i don't know how to fish.";
					}
				}
				
				if(gameObject.name == "speech") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "I am born to lead, i handle any situation with my tongue!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "You can realy on me most of the time!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "I can solve some problems with my speech!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "Don't let me communicate with people!";
					}
				}
				
				if(gameObject.name == "hunger") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "My stomach is full!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "My belly is fine!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "I really could eat something!";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "I am hungry, feed me or i will die!";
					}
				}
				
				// Carpentry is the last name checked; an object matching none of these names and
				// no equipment slot gets only the COMMANDS restore at the top.
				if(gameObject.name == "carpentry") {
					if(gameObject.transform.FindChild("value").localScale.x >= 3) {
						Engine.instance.InfoLabelCharSheet.text = "Our ship was never damaged!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 2) {
						Engine.instance.InfoLabelCharSheet.text = "I can stop sinking!";
					} else if(gameObject.transform.FindChild("value").localScale.x >= 1) {
						Engine.instance.InfoLabelCharSheet.text = "I can try to repair something, but it will take some time.";
					}else{
						Engine.instance.InfoLabelCharSheet.text = "Hammer and nails? Never used those...";
					}
				}
			}
		}
	}
}
