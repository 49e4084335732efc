/*
 * Runs a step-by-step tutorial whose progress is saved in PlayerPrefs. A stage counter stored
 * under "tutorial" picks which instruction to show, and the shown step is watched each frame until
 * its game condition holds. Update drives it: while a step is current it keeps the marker placed
 * and tests for a click on the skip label. Then, after a shared delay gate, it either checks the
 * current step's completion condition or, with no step shown, starts the step for the current
 * stage. SetTutorialText is the one switch between showing a step (non-Empty) and completing it
 * (Empty), which saves the step name as a key and advances the stage.
 */
using UnityEngine;
using Pathfinding;



/// <summary>
/// Start stores this component in the static instance field, and the scheduler in Update calls
/// SetTutorialText through that field.
/// </summary>
public class TutorialMarker : MonoBehaviour {

	/// <summary>
	/// Each value's name is also a PlayerPrefs key: completing a step writes its ToString() as
	/// "true", and IsFirstTime and IsFirstSail read the MoveCaptain and SetSail keys back, so
	/// renaming a value orphans saved progress. Empty means no step is shown; passed to
	/// SetTutorialText, it completes the current step.
	/// </summary>
	public enum TutSet{
		Empty	
,		MoveCaptain
,		CameraMove				
,		CameraCenter
,		GrappleToIsland	
,		GrappleCrewToIsland	
,		CrewGroups	
,		MoveCrew
,		CrewGrapple
,		Tavern
,		OtherShops
,		OpenPauseMenu
,		OpenShipMenu
,		SelectFood
,		PlaceFood
,		CloseShipMenu
,		OpenCrewMenu
,		SelectCaptain
,		UnusedTP
,		TeachSkill
,		CloseCrewMenu
,		AllOnBoat
,		OpenWorldMap
,		SetSail
,		Traitor
,		partonedone
	}
	/// <summary>
	/// Hit area for skipping: Update converts this label's position to screen space and treats a
	/// left click within 70 by 25 pixels of it as a skip request.
	/// </summary>
	public UILabel SKIPTEXT;
	/// <summary>
	/// Its text is the tutorial on/off switch: SetTutorial compares it with "Tutorial Disabled",
	/// and Update stops driving steps while it reads that.
	/// </summary>
	public UILabel TutorialText;
	public UIPanel panel;
	public static TutorialMarker instance;
	/// <summary>
	/// Instruction label that SetText fills with the current step's message.
	/// </summary>
	public UILabel TEXT;
	/// <summary>
	/// Step currently shown, or Empty when none is; Update checks completion only for a non-Empty
	/// value and starts a new step only when it is Empty.
	/// </summary>
	internal TutSet CurrentTutSet ;
	/// <summary>
	/// Update's completion checks and scheduler do nothing unless this is true.
	/// </summary>
	internal bool newgame ;
	/// <summary>
	/// Index of the next step to start, saved under "tutorial"; SetTutStage adds one per completed
	/// step, and SkipTutorial pushes it past every scheduled value.
	/// </summary>
	int stage;
	/// <summary>
	/// Time.time before which Update waits, unless the simulation is paused; it is set one second
	/// ahead on every show or completion, and longer after some steps.
	/// </summary>
	float delay;
	/// <summary>
	/// Start resets progress before reading it, so GetTutStage reads back 0, and with the
	/// MoveCaptain key deleted SetTutorialLabel shows the enabled state.
	/// </summary>
	void Start(){
		instance = this;
		ResetTutorial();
		GetTutStage();
		SetTutorialLabel();
	}
	/// <summary>
	/// Mirrors IsFirstTime on the label; the enabled branch also calls ResetTutorial, so showing
	/// "Tutorial Enabled" always puts the stage back at 0.
	/// </summary>
	void SetTutorialLabel(){

		if( !IsFirstTime() ){
			TutorialText.text = "Tutorial Disabled";
			TutorialText.color = Color.gray;
			TutorialText.alpha = 0.8f;
		}else{
			 ResetTutorial();
			TutorialText.text = "Tutorial Enabled";
			TutorialText.color = Color.yellow;
			TutorialText.alpha = 0.8f;
		}
	}
	/// <summary>
	/// Toggles the tutorial: from disabled it deletes the MoveCaptain key so IsFirstTime turns
	/// true; otherwise it writes that key, so the relabel shows disabled.
	/// </summary>
	internal void SetTutorial(){
		if( TutorialText.text == "Tutorial Disabled" ){
			ResetTutorial();
			SetTutorialLabel();
		}else{
			PlayerPrefs.SetString( TutSet.MoveCaptain.ToString() , "true");
			SetTutorialLabel();
		}
	}
	/// <summary>
	/// Asks for confirmation first; nothing changes unless the yes delegate runs.
	/// </summary>
	internal void SkipTutorial(){

		YesNoMessage.YesButtonDelegate  YesFunction = () => {
			// Completes whatever step is on screen, which saves its key, advances the stage and
			// parks the marker.
			SetTutorialText(Vector3.zero, TutSet.Empty);
			Debug.Log("Skip Tutorial");
			PlayerPrefs.SetString( TutSet.MoveCaptain.ToString() , "true");
			// The second Empty call below runs with CurrentTutSet already Empty, so it saves a key
			// named Empty and SetTutStage lifts stage from 1000 to 1001; no scheduler branch
			// matches that value, so no further step starts.
			stage = 1000;
			SetTutorialText(Vector3.zero, TutSet.Empty);

			
		};	
		string Title = Language.GetTranslation("Confirm Action");
		string Message = Language.GetTranslation("Are you sure you want to skip whole basic tutorial?");
		NotificationSystem.instance.ShowYesNoMessage(Title,Message,YesFunction);
	}
	/// <summary>
	/// Wipes progress: removing the MoveCaptain key makes IsFirstTime true, and writing stage 0
	/// makes the first step start again.
	/// </summary>
	internal void ResetTutorial()
	{
		Debug.Log("Reset Tutorial");
		PlayerPrefs.DeleteKey( TutSet.MoveCaptain.ToString() );
		stage = 0 ;
		PlayerPrefs.SetInt("tutorial", stage );

	}
	/// <summary>
	/// Falls back to stage 0 when nothing has been saved yet.
	/// </summary>
	void GetTutStage(){
		stage = 0 ;
		if( PlayerPrefs.HasKey("tutorial") ){
			stage = PlayerPrefs.GetInt("tutorial");
		}
		 
	}
	/// <summary>
	/// Advances and saves the stage; the reload afterwards returns the value just written.
	/// </summary>
	void SetTutStage(){
		stage ++;
		PlayerPrefs.SetInt("tutorial", stage ) ;
		GetTutStage();
	}
	/// <summary>
	/// True until the MoveCaptain key exists, which SetTutorial, SkipTutorial or completing the
	/// MoveCaptain step writes.
	/// </summary>
	public bool IsFirstTime(){
		if( PlayerPrefs.HasKey( TutSet.MoveCaptain.ToString() ) == false ){
			return true ;
		}
		return false ;
	}
	/// <summary>
	/// True until the SetSail step has been completed, since completion saves the step's name as a
	/// key.
	/// </summary>
	public bool IsFirstSail(){
		if( PlayerPrefs.HasKey( TutSet.SetSail.ToString() ) == false ){
			return true ;
		}
		return false ;
	}
	/// <summary>
	/// A non-Empty step sets the text, becomes current and moves the marker to the centre of the
	/// view. Empty saves the current step's name as a key, advances the stage and moves the marker
	/// to a far point.
	/// </summary>
	public void SetTutorialText( Vector3 location , TutSet tut ){
		Debug.Log("Set -> "+ tut.ToString() );

		if(tut != TutSet.Empty ){
			// For one second the new step cannot be checked for completion while unpaused.
			delay = Time.time + 1f;
			SetText(tut);
			
			CurrentTutSet = tut ;
			// Paused uses the UI camera and unpaused the main camera; Lerp with a factor of 1
			// returns its target, so this is a direct move, with z fixed at -100.
			if( Simulation.instance.pause ){
				Vector3 vec = Engine.instance.UICAMERA.camera.ViewportToWorldPoint(new Vector3(0.5f,0.5f,Engine.instance.MainCamera.nearClipPlane) );
				transform.position = Vector3.Lerp( transform.position , new Vector3( vec.x , vec.y, -100) , 1f);
			}else{
				Vector3 vec = Engine.instance.MainCamera.ViewportToWorldPoint(new Vector3(0.5f,0.5f,Engine.instance.MainCamera.nearClipPlane) );
				transform.position = Vector3.Lerp( transform.position , new Vector3( vec.x , vec.y , -100) , 1f);
			}
			SFX.instance.PlaySound("TUTORIAL", false ,  Vector3.zero );
		}else{
			if( tut == TutSet.Empty ){
				Debug.Log("Complted Tut -> " + CurrentTutSet.ToString() );
				PlayerPrefs.SetString(CurrentTutSet.ToString() , "true");
				SFX.instance.PlaySound("TUTORIAL", false ,  Vector3.zero );
				// Advancing here is what lets Update start the next stage's step once this
				// one-second delay passes.
				SetTutStage();delay = Time.time + 1f;
			}
			CurrentTutSet = TutSet.Empty;

			
			// Parks the marker far away so it is out of view while no step is current.
			transform.position = new Vector3(1000,1000,1000);
		}
	}
	/// <summary>
	/// Maps a step to its instruction; the [FFFF55]…[-] spans are NGUI colour tags that highlight
	/// keys and buttons.
	/// </summary>
	void SetText( TutSet tut ){
	
		if( tut == TutSet.MoveCaptain ){
			TEXT.text = 
			"PRESS [FFFF55]LEFT MOUSE BUTTON[-] TO MOVE YOUR CAPTAIN";
		}
		else
		if( tut == TutSet.CameraMove ){
			TEXT.text = "PRESS [FFFF55]A/D[-] OR [FFFF55]W/S KEYBOARD BUTTON[-] TO MOVE CAMERA";
		}
		else
		if( tut == TutSet.CameraCenter ){
			TEXT.text = "PRESS [FFFF55]C KEYBOARD BUTTON[-] TO FOCUS YOUR CAPTAIN";
		}
		else
		if( tut == TutSet.GrappleToIsland ){
			TEXT.text = "MOVE YOUR CAPTAIN TO THE ISLAND. ([FFFF55]CAPTAIN WILL GRAPPLE[-])";
			
		}
		else
		if( tut == TutSet.CrewGroups ){
			TEXT.text = "TO MOVE CREW YOU NEED TO PICK GROUP. ([FFFF55]1-6 KEYBOARD BUTTON[-])\n"+
			"TRY SELECTING [FFFF55]SHIP CREW[-] GROUP AS IT HAS 2 PIRATES";
			
		}
		else
		if(tut == TutSet.MoveCrew  ){
			TEXT.text = 
			"PRESS [FFFF55]RIGHT MOUSE BUTTON[-] TO MOVE YOUR SELECTED GROUP(S)";
			
		}else
		if( tut == TutSet.GrappleCrewToIsland ){
			TEXT.text = "MOVE YOUR GRPOUP(S) TO THE ISLAND.([FFFF55]GROUP WILL GRAPPLE[-])";
			
		}
		else
		if( tut == TutSet.Tavern ){
			TEXT.text = "MOVE YOUR CAPTAIN TO THE TAVERN.([FFFF55]MIDDLE OF THE BUILDING[-])";
			
		}else
		if( tut == TutSet.OtherShops ){
			TEXT.text = "YOU INTERACT THE SAME WAY WITH OTHER SHOPS.";
			
		}
		else
		if( tut == TutSet.OpenPauseMenu ){
			TEXT.text = "TIME TO EDIT YOUR SHIP.([FFFF55]PRESS SPACE BUTTON[-])";
			
		}
		else
		if( tut == TutSet.OpenShipMenu ){
			TEXT.text = "NOW PRESS [FFFF55]SHIP SETUP[-] BUTTON.";
			
		}
		else
		if(tut == TutSet.SelectFood ){
			TEXT.text ="NOW SELECT [FFFF55]FOOD[-] CATEGORY AND SELECT WATERMELON.";
			
		}
		else
		if( tut == TutSet.PlaceFood ){
			TEXT.text ="ONCE YOU HAVE CLICKED [FFFF55]WATERMELON[-] YOU CAN PLACE IT ON THE SHIP!";
			
		}
		else
		if(	tut == TutSet.CloseShipMenu ){
			TEXT.text =	"GOOD! NOW PRESS [FFFF55]SHIP SETUP BUTTON[-] ON THE LEFT TO EXIT BUILDER";
			
		}
		else
		if( tut == TutSet.OpenCrewMenu ){
			TEXT.text =	"LETS MANAGE YOUR CREW! PRESS [FFFF55]YOUR CREW[-] ON THE LEFT TO OPEN CREW ROSTER";
			
		}
		else
		if( tut == TutSet.SelectCaptain ){
			TEXT.text ="NOW SELECT CREW [FFFF55]MEMBER[-] BY CLICKING ON THE AVATAR";
			
		}
		else
		if( tut == TutSet.UnusedTP ){
			TEXT.text ="YOU HAVE [FFFF55]EXTRA STAT POINTS[-]. USE THEM TO IMPROVE [FFFF55]STATS[-]\n"+
			"[5555FF]YOU CAN ALSO GET SKILLS FROM SHOPS OR FROM DROPS.[-]\n"+
			"YOU CAN LEARN CLEANING NOW.[-] (PRESS [FFFF55]PASSIVE EQUIP BUTTON[-]).";
		}
		else
		if( tut == TutSet.TeachSkill ){
			TEXT.text ="[FFFF55]SELECT[-] CLEANING SKILL AND PRESS IT TO LEARN THAT SKILL.";
			
		}
		else
		if(	tut == TutSet.CloseCrewMenu ){
			TEXT.text ="GOOD! PRESS [FFFF55]YOUR CREW[-] ON THE LEFT TO EXIT CREW MANAGER";
			
		}
		else
		if( tut == TutSet.AllOnBoat){
			TEXT.text ="WE ARE ABOUT TO SET SAIL! MAKE SURE THAT [FFFF55]EVERYONE[-] IS ON THE SHIP CAPTAIN\n"+
			"ONCE CREW IS ON THE SHIP PRESS SPACE BUTTON TO OPEN MENU";
			
		}
		else
		if(	tut == TutSet.OpenWorldMap ){
			TEXT.text ="NOW WE ARE READY TO SAIL! PRESS [FFFF55]WORLD MAP[-] ON THE LEFT TO OPEN WORLD MAP\n"+
			"REMEMBER TO HAVE EVERYONE ON THE SHIP.";
			
		}
		else
		if( tut == TutSet.SetSail ){
			TEXT.text ="TO SAIL TO THE NEW LOCATION YOU JUST DOUBLE CLICK ICON THAT YOU WANT TO SAIL TO!";
			
		}
		else
		if( tut == TutSet.Traitor ){
			TEXT.text ="LOOKS LIKE JAMES KASWOSKI IS A TRAITOR! YOU HAVE TO KILL HIM NOW";
			
		}else
		if( tut == TutSet.partonedone ){
			TEXT.text ="BASIC TUTORIAL PART COMPLETED";
		}
		
	}
	/// <summary>
	/// Ends the sail step only when it is current, so a call during any other step cannot advance
	/// the stage.
	/// </summary>
	internal void FinishSetSailTutorial(){
		if( CurrentTutSet == TutSet.SetSail ){
			SetTutorialText( Vector3.zero , TutSet.Empty);
		}
	}
	/// <summary>
	/// The first part handles placement and the skip click for a shown step. The second part, past
	/// the gate, runs either the current step's completion test or the scheduler that starts the
	/// step for stage.
	/// </summary>
	void Update(){
		if( CurrentTutSet != TutSet.Empty ){
			// In paused menus or on the world map the marker is scaled to near zero and moved to
			// the bottom centre of the UI view, so it does not cover the menus; the skip test
			// still runs here.
			if( Simulation.instance.pause || PauseMenu.instance.menu == "WORLD MAP" ){
				transform.localScale = new Vector3(0.0001f,0.0001f,1) ;
				
				Vector3 vec = Engine.instance.UICAMERA.camera.ViewportToWorldPoint(new Vector3(0.5f,0.05f,0) );
				
				transform.position = Vector3.Lerp( transform.position , new Vector3( vec.x , vec.y , -20) , 1f);
				
				Vector2 figure = Engine.instance.UICAMERA.camera.WorldToScreenPoint(SKIPTEXT.transform.position);
				// Skip hit test in screen pixels: with SKIPTEXT at (400, 300), a click at (450,
				// 310) is inside (50 < 70, 10 < 25) and opens the confirmation.
				if( Mathf.Abs(figure.x - Input.mousePosition.x) < 70 ){
					if(  Mathf.Abs(figure.y - Input.mousePosition.y) < 25 ){
						if( Input.GetMouseButtonDown(0) ){
							SkipTutorial();
						}
					}
				}
				
			}else{
				// In play the marker is shown at scale 0.0012 and re-centred on the main camera
				// view every frame, so it follows camera moves.
				transform.localScale = new Vector3(0.0012f,0.0012f,1) ;
				
				Vector3 vec = Engine.instance.MainCamera.ViewportToWorldPoint(new Vector3(0.5f,0.5f,0) );
				
				transform.position = Vector3.Lerp( transform.position , new Vector3( vec.x , vec.y, -100) , 1f);	
				
				Vector2 figure = Engine.instance.MainCamera.WorldToScreenPoint(SKIPTEXT.transform.position);
				if( Mathf.Abs(figure.x - Input.mousePosition.x) < 70 ){
					if(  Mathf.Abs(figure.y - Input.mousePosition.y) < 25 ){
						if( Input.GetMouseButtonDown(0) ){
							SkipTutorial();
						}
					}
				}

				
			}
		}
		
		// && binds tighter than ||, so the delay only holds while unpaused, and in pause menus
		// steps advance without waiting. The method also returns when newgame is false or the
		// label shows disabled.
		if( delay > Time.time && !Simulation.instance.pause || !newgame ||  TutorialText.text == "Tutorial Disabled" ){
			return ;
		}
		// While the player ship has no items, waits two seconds and requests a grid graph
		// recalculation.
		if( Engine.instance.OurShipDATA.ShipItems.Length == 0){
			delay = Time.time + 2f ;
			Engine.instance.RecalculatePlayerShipGridGraph = true ;
			return ;
		}
		// Each branch below tests one step's completion, calls SetTutorialText with Empty when it
		// is met, and returns either way, so no new step starts while one is shown.
		if(CurrentTutSet == TutSet.MoveCaptain ){
			if(  Engine.instance.OurShipDATA.Captain.path != null ){
					SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}
		else
		if(CurrentTutSet == TutSet.CameraMove ){
			if(  Engine.instance.cameramove  ){
					SetTutorialText( Vector3.zero , TutSet.Empty );
				
			}
			return ;
		}else
		if(CurrentTutSet == TutSet.CameraCenter ){

			// No condition is checked for this step, so Update holds on it without completing it.
			return ;
		}
		else
		if(CurrentTutSet == TutSet.GrappleToIsland){
			if( Engine.instance.OurShipDATA.Captain.STATS.OnHook != null ){
					SetTutorialText( Vector3.zero , TutSet.Empty );
				
			}
			return ;
		}
		else
		if(CurrentTutSet == TutSet.CrewGroups){
			if( PauseMenu.instance.SelectedGroups.Count > 0){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}else
		if( CurrentTutSet == TutSet.MoveCrew ){
			// Needs a selected group, PauseMenu.delayright still in the future, and a path on the
			// first crew member that GetCrewIndexes(0) returns.
			if( PauseMenu.instance.SelectedGroups.Count > 0 
			   && PauseMenu.instance.delayright > Time.time && Engine.instance.OurShipDATA.Crew[Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexes(0)[0]].path != null  ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}else
		if( CurrentTutSet == TutSet.GrappleCrewToIsland ){
			if( PauseMenu.instance.SelectedGroups.Count > 0 
				&& Engine.instance.OurShipDATA.Crew[Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexes(0)[0]].STATS.OnHook != null ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}
		else
		if(CurrentTutSet == TutSet.Tavern){
			// Completes when the captain stands within 3 units of the tavern keeper; the null
			// check covers an island without one.
			if( IslandGenerator.instance.TavernKeeperTransform != null
				&& Vector3.Distance( Engine.instance.OurShipDATA.Captain.prefab.transform.position , IslandGenerator.instance.TavernKeeperTransform.position ) < 3f ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}
		else
		if( CurrentTutSet == TutSet.OtherShops ){
			// Completes on the first frame past the gate; stage 8 sets a five-second delay, so
			// this message stays up for about five seconds of unpaused time.
			SetTutorialText( Vector3.zero , TutSet.Empty );
			return ;
		}else
		if( CurrentTutSet == TutSet.OpenPauseMenu ){
			if( Simulation.instance.pause ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}else
		if( CurrentTutSet == TutSet.OpenShipMenu ){
			if( Simulation.instance.pause && PauseMenu.instance.menu == "SHIP SYSTEM" ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			
			return ;
		}else
		if( CurrentTutSet == TutSet.SelectFood ){

			// Menu steps compare PauseMenu.instance.menu with fixed names, and the close steps
			// treat an empty string as no submenu open.
			if( Simulation.instance.pause && PauseMenu.instance.menu == "SHIP SYSTEM" && STATE.instance.SHIPITEMS_category == "food" ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}else
		if( CurrentTutSet == TutSet.PlaceFood ){
			if( Simulation.instance.pause && PauseMenu.instance.menu == "SHIP SYSTEM" && Engine.instance.OurShipDATA.SIM_LOGIC.AnyTileTypesOnShip(Tile.TileTypes.Food) > 0 ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}
		else 
		if( CurrentTutSet == TutSet.CloseShipMenu ){
			if( Simulation.instance.pause && PauseMenu.instance.menu == string.Empty  ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}else
		if( CurrentTutSet == TutSet.OpenCrewMenu ){
			if( Simulation.instance.pause && PauseMenu.instance.menu =="PIRATE CREW"){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}else
		if( CurrentTutSet == TutSet.SelectCaptain ){
			if(  Simulation.instance.pause && PauseMenu.instance.menu =="PIRATE CREW"  && PauseMenu.instance.ShowingPirateCard && PauseMenu.instance.lastindex >=0 ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}
		else
		if( CurrentTutSet == TutSet.UnusedTP ){
			// Completes once the ITEM_POINTER child of MeleeEquip has children of its own while a
			// crew card is showing.
			Transform TEMP = STATE.instance.MeleeEquip.transform.FindChild("ITEM_POINTER");
			if( TEMP.childCount > 0 && Simulation.instance.pause && PauseMenu.instance.menu =="PIRATE CREW" && PauseMenu.instance.lastindex >= 0 && PauseMenu.instance.ShowingPirateCard){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}	
			return ;
		}else
		if( CurrentTutSet == TutSet.TeachSkill ){
			// lastindex is tested first, so Crew is never indexed with a negative value here.
			if(PauseMenu.instance.lastindex >= 0 && Engine.instance.OurShipDATA.Crew[PauseMenu.instance.lastindex ].STATS.GetSkillLV("CLEANING") > 0
					 && Simulation.instance.pause && PauseMenu.instance.menu == "PIRATE CREW"  ){
					SetTutorialText( Vector3.zero , TutSet.Empty);
			}
			return ;
		}
		else
		if( CurrentTutSet == TutSet.CloseCrewMenu ){
			if( PauseMenu.instance.menu == string.Empty ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}
		else 
		if( CurrentTutSet == TutSet.AllOnBoat ){
			// Every crew member on team 0 must be at PlayerShip; other teams are skipped, and an
			// empty crew passes at once.
			bool boooool = true;
			for(int i = 0 ; i < Engine.instance.OurShipDATA.Crew.size ;i ++){
				if( Engine.instance.OurShipDATA.Crew[i].STATS.TEAM != 0 ){
					continue;
				}
				if( Engine.instance.OurShipDATA.Crew[i].CurrentLocation != Engine.Locations.PlayerShip ){
					boooool = false ;
					break;
				}
			}
			if( boooool ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			
			
			
			return ;
		}
		else
		if( CurrentTutSet == TutSet.OpenWorldMap ){
			if( Simulation.instance.pause && PauseMenu.instance.menu == "WORLD MAP"){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			
			return ;
		}
		else
		if( CurrentTutSet == TutSet.SetSail ){
			if( Simulation.instance.SAILING > 0 ){
				SetTutorialText( Vector3.zero , TutSet.Empty );
			}
			return ;
		}
		else
		if( CurrentTutSet == TutSet.Traitor ){
			// The step holds while a crew member with ABILITY2 "TutorialTraitor" remains. While
			// that member is still on team 0, it gets LIFE 10 and MakeHostile(false) each frame.
			// Completion comes only once no such member is in Crew.
			foreach(Pirate pirate in Engine.instance.OurShipDATA.Crew){
				if( pirate.STATS.ABILITY2 == "TutorialTraitor" ){
					if( pirate.STATS.TEAM == 0 ){
						pirate.STATS.LIFE = 10;
						pirate.MakeHostile(false);
					}
					return ;
				}
			}
			SetTutorialText( Vector3.zero , TutSet.Empty );
			return ;
		}
		else
		if( CurrentTutSet == TutSet.partonedone ){
			// Completes on the next frame past the gate; stage 23 sets a two-second delay, so the
			// message is seen briefly.
			SetTutorialText( Vector3.zero , TutSet.Empty );
			return ;
		}
		
		
		
		// Reached only with no step shown: stage n starts one step when its precondition holds,
		// otherwise the check repeats next frame. Stages above 23, including 1000 and up after a
		// skip, match nothing, so the tutorial idles.
		if( stage == 0 ){
			if(  Engine.instance.OurShipDATA.Captain != null){
			// The first step also recalculates the player ship grid graph before the captain is
			// told to move.
			GridGraphManager.instance.RecalculatePlayerShipGridGraph(false);
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.MoveCaptain );
			}
		}else if( stage == 1 ){
			if(  Engine.instance.OurShipDATA.Captain != null ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.CameraMove );
			}
		}else if( stage == 2 ){
			if(  Engine.instance.OurShipDATA.Captain != null ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.CameraCenter );
			}
		}
		else if( stage == 3 ){
			if(  Engine.instance.OurShipDATA.Captain != null ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.GrappleToIsland );
			}
		}
		else if( stage == 4 ){
			// Crew steps wait until the ship has more than one crew member.
			if(   Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize() > 1  ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.CrewGroups );
			}
		}
		else if( stage == 5 ){
			if(   Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize() > 1  ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.MoveCrew );
			}
		}else
		if( stage == 6 ){
			if(   Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewSize() > 1  ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.GrappleCrewToIsland );
			}
		}
		else if( stage == 7 ){
			if(  Engine.instance.OurShipDATA.Captain != null ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.Tavern );
			}
		}else
		if( stage == 8 ){
			if(  Engine.instance.OurShipDATA.Captain != null ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.OtherShops );
				// Overrides the one-second delay that SetTutorialText just set.
				delay = Time.time + 5;
			}
		}else
		if( stage == 9 ){
			if(  Engine.instance.OurShipDATA.Captain != null){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.OpenPauseMenu );
			}
		}
		else 
		if( stage == 10  ){
			// Menu stages start only once the matching menu is open, so each step's text appears
			// where it applies.
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.OpenShipMenu );
			}
		}else
		if( stage == 11  ){
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause && PauseMenu.instance.menu == "SHIP SYSTEM"   ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.SelectFood );
			}
		}else
		if( stage == 12 ){
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause && PauseMenu.instance.menu == "SHIP SYSTEM"   ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.PlaceFood );
			}
		}else
		if( stage == 13 ){
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause  ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.CloseShipMenu );
			}
		}else
		if( stage == 14 ){
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause  ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.OpenCrewMenu );
			}
		}else
		if( stage == 15 ){
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause  && PauseMenu.instance.menu =="PIRATE CREW"){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.SelectCaptain );
			}
		}else
		if( stage == 16 ){
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause && PauseMenu.instance.menu =="PIRATE CREW" && PauseMenu.instance.lastindex >= 0  && PauseMenu.instance.ShowingPirateCard ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.UnusedTP );
			}
		}else
		if( stage == 17 ){
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause && PauseMenu.instance.menu =="PIRATE CREW" && PauseMenu.instance.lastindex >= 0  && PauseMenu.instance.ShowingPirateCard){
				Transform TEMP = STATE.instance.MeleeEquip.transform.FindChild("ITEM_POINTER");
				// Same ITEM_POINTER test as UnusedTP's completion, so TeachSkill starts only after
				// that condition holds.
				if( TEMP.childCount > 0 ){
					instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.TeachSkill );
				}
			}
		}else
		if( stage == 18 ){
			if(  Engine.instance.OurShipDATA.Captain != null ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.CloseCrewMenu );
			}
		}else
		if( stage == 19 ){
			if(  Engine.instance.OurShipDATA.Captain != null ) {
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.AllOnBoat );
			}
			
		}else
		if( stage == 20 ){
			if(  Engine.instance.OurShipDATA.Captain != null){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.OpenWorldMap );
			}
		}else
		if( stage == 21 ){
			if(  Engine.instance.OurShipDATA.Captain != null && Simulation.instance.pause  && PauseMenu.instance.menu == "WORLD MAP" ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.SetSail );
			}
		}else
		if( stage == 22 ){
			if(  Engine.instance.OurShipDATA.Captain != null ){
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.Traitor );
			}
		}else
		if( stage == 23 ){
			if(  Engine.instance.OurShipDATA.Captain != null ){
				// Final scheduled stage; completing it sets stage to 24, which no branch matches.
				instance.SetTutorialText( Engine.instance.OurShipDATA.shipRightEdge + new Vector3(0,4,-10) , TutSet.partonedone );delay = Time.time + 2 ;
			}
		}
		
		
		
		
		
		
		
	}
}
