/*
 * Drives the story box: the opening character questions, the save prompt and destination arrival
 * around sailing, in-game pirate events, and the swap to a captured ship. Each flow is a coroutine
 * that fades the screen, prints text through Write, offers up to three choices through
 * WriteQuestions, then polls a shared counter (stage or story) until Answer changes it. storymode
 * says which flow owns the next click, so a flow must set it before showing choices. The writing
 * and writingquestions flags tie the typing coroutines to both the waiting flows and the click
 * handler.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoryWriter : MonoBehaviour 
{
	/// <summary>
	/// Tween on the story panel; Toggle flips it and StoryQuestions reads its direction to decide
	/// whether to open it.
	/// </summary>
	public UITweener tweener;

	/// <summary>
	/// Main text line that Write types into character by character.
	/// </summary>
	public UILabel label;
	/// <summary>
	/// The three choice labels, which Answer maps from clicks on objects named "1", "2" and "3"; an
	/// empty label means that choice is hidden and its click is ignored.
	/// </summary>
	public UILabel answer1;
	public UILabel answer2;
	public UILabel answer3;
	
	/// <summary>
	/// Progress counter shared by the coroutines and Answer: StartStory waits while it is at or
	/// below the current question, StartSailBegin waits while it is 1, and Answer either increments
	/// it or sets a quick-save result of 2, 3 or 4.
	/// </summary>
	internal int stage = 0;
	
	internal int PIRATE_INVOKED = -1;
	
	/// <summary>
	/// True while Write is typing; the coroutines poll it before they show choices, so the prompt
	/// finishes first.
	/// </summary>
	internal bool writing = false;
	
	/// <summary>
	/// True while WriteQuestions is filling the choice labels; Answer ignores every click until it
	/// clears, so a half-typed choice can't be picked.
	/// </summary>
	private bool writingquestions = false;
	
	/// <summary>
	/// Selects how Answer reads a click: "story" for the opening questions, "pirate" for events,
	/// "quicksave" for the save prompt; the initial "none" matches none of these branches.
	/// </summary>
	internal string storymode = "none";
	
	private float delay_tripledot = 0.05f;
	
	/* Story Char Data */
	
	internal int face = 0;
	/// <summary>
	/// The captain's chosen part indexes and tint colours, filled by ApplyPirateLooks or SetLook so
	/// they reflect what is drawn on the preview material.
	/// </summary>
	internal int hair = 0;
	internal int shirt = 0;
	internal int jacket = 0;
	internal int acc = 0;
	/// <summary>
	/// Two abilities rolled by a throwaway Stats object in SetLook; the preview shows them only as
	/// grey question marks.
	/// </summary>
	internal string ability1 = "";
	internal string ability2 = "";
	internal string pi_name = "";
	internal Color face2 = Color.white;
	internal Color hair2 = Color.white;
	internal Color shirt2 = Color.white;
	internal Color jacket2 = Color.white;
	internal Color acc2 = Color.white;
	/// <summary>
	/// Voice clip name and playback pitch, rolled together so replaying the voice with a right
	/// click sounds the same.
	/// </summary>
	internal string voice = "";
	internal float pitch = 1f;
	
	
	/// <summary>
	/// Set to 12 for a female captain and 0 for a male one in SetLook.
	/// </summary>
	internal int classindex = 0;
	
	
	/// <summary>
	/// Set by the hostile-encounter "engage" answer so PirateStory skips its final Close button and
	/// ends as soon as the battle starts.
	/// </summary>
	private bool SkipClose = false;
	
	/// <summary>
	/// Looks object kept after SetLook so the editor buttons can change one part and redraw; while
	/// it is null those buttons do nothing.
	/// </summary>
	internal PirateLooks captainLooks = null;
	
	/// <summary>
	/// Game time before which StartSailBegin won't ask to save again; "Remind Later" sets it 600
	/// seconds ahead.
	/// </summary>
	private float remindlater = 0f;
	
	
	void Update () 
	{

	}
	
	/* Answer Script */
	void ApplyPirateLooks (PirateLooks looks) 
	{
		
		
		// Every call looks the preview object up by name, so it must exist in the scene whenever
		// looks are applied.
		GameObject ob = GameObject.Find("ASK").gameObject;
		Material mat = ob.renderer.material;

		
		if(looks.Gender == PirateLooks.Genders.Female)
		{
			//face
			mat.SetTexture("_Face", Engine.instance.Equips.Face_Female[looks.FaceIndex]);
		}
		else
		{
			mat.SetTexture("_Face", Engine.instance.Equips.Face[looks.FaceIndex]);
		}
		mat.SetColor("_FaceColor", looks.FaceColor);
		face = looks.FaceIndex;
		face2 = looks.FaceColor;
		//Head
		if(looks.Gender == PirateLooks.Genders.Female)
		{
			mat.SetTexture("_Hair", Engine.instance.Equips.Hair_Female[looks.HairIndex]);
		}
		else
		{
			mat.SetTexture("_Hair", Engine.instance.Equips.Hair[looks.HairIndex]);
		}
		mat.SetColor("_HairColor", looks.HairColor);
		hair = looks.HairIndex;
		hair2 = looks.HairColor;
		
		
		//Shirt
		mat.SetTexture("_Shirt", Engine.instance.Equips.Shirt[looks.ShirtIndex]);
		mat.SetColor("_ShirtColor", looks.ShirtColor);
		shirt = looks.ShirtIndex;
		shirt2 = looks.ShirtColor;
		
		//Jacket
		mat.SetTexture("_Jacket", Engine.instance.Equips.Jacket[looks.JacketIndex]);
		mat.SetColor("_JacketColor", looks.JacketColor);
		jacket = looks.JacketIndex;
		jacket2 = looks.JacketColor;
		
		//Accessory
		mat.SetTexture("_Acc", Engine.instance.Equips.Acc1[looks.Accessory1Index]);
		mat.SetColor("_AccColor", looks.Accessory1Color);
		acc = looks.Accessory1Index;
		acc2 = looks.Accessory1Color;
		
		
	}
	
	/// <summary>
	/// Rolls a new captain and shows it on the preview orb. Gender follows the "female" tag that
	/// the gender answer added to WorldDescription. The first branch randomises a PirateLooks and
	/// keeps it in captainLooks for the editor; the second picks each texture and colour directly.
	/// Both roll a voice and abilities, show the captain name with hidden perks, move the orb next
	/// to the first choice and play its scale tween from the start.
	/// </summary>
	void SetLook(bool initial)
	{
		// Fixed to true here, so the PirateLooks path with an editable captainLooks is the one
		// taken.
		bool has_option_default_captain = true;
		if(has_option_default_captain)
		{
			PirateLooks looks;
			
			if(STATE.instance.WorldDescription.Contains("female"))
			{
				classindex = 12;
				
				looks = new PirateLooks(PirateLooks.Genders.Female);
				looks.RandomizeLooks();
				ApplyPirateLooks(looks);
				
				// Random.Range with int bounds leaves out the upper one, so this picks "f_voice1"
				// to "f_voice5", and the male branch picks "voice1" to "voice53".
				voice = "f_voice" + UnityEngine.Random.Range(1, 6).ToString();
				pitch = UnityEngine.Random.Range(0.8f , 2f);
				SFX.instance.PlaySoundChannel(voice, false, Vector3.zero, pitch, SFX.Channels.Voice);
			}
			else
			{
				classindex = 0;
				
				looks = new PirateLooks(PirateLooks.Genders.Male);
				looks.RandomizeLooks();
				ApplyPirateLooks(looks);
				
				voice = "voice" + UnityEngine.Random.Range(1, 54).ToString();
				pitch = UnityEngine.Random.Range(0.65f , 2.1f);
				SFX.instance.PlaySoundChannel(voice, false, Vector3.zero, pitch, SFX.Channels.Voice);
			}
			
			//a mock pirate, used for names/generation of looks (PirateLooks)
			captainLooks = looks;
			
			// A temporary Stats object is used only to draw two ability names; it is not kept.
			Stats sttemp = new Stats();
			ability1 = sttemp.AddAbility();
			ability2 = sttemp.AddAbility();
			
			pi_name = STATE.instance.captain_name;
			
			GameObject.Find("ASK.NAME").GetComponent<UILabel>().text = pi_name;
			// The perk labels use colour markup and show grey question marks instead of the rolled
			// abilities.
			GameObject.Find("ASK.PERK1").GetComponent<UILabel>().text = "[777777]?????[-]";
			GameObject.Find("ASK.PERK2").GetComponent<UILabel>().text = "[777777]?????[-]";
			
			//scale orb
			GameObject ob = GameObject.Find("ASK").gameObject;
			// Places the orb at a fixed offset from the first choice label; StartStory later moves
			// it 50 units higher with the same x and z to hide it.
			ob.transform.position = answer1.transform.position + new Vector3(0.54f, 0.25f ,-2.672597f);
			// Resetting before Play restarts the scale tween from its start, so the orb pops in
			// again even after an earlier run.
			ob.GetComponent<TweenScale>().Reset();
			ob.GetComponent<TweenScale>().Play(true);
			
			//we have default captain
		}
		else
		{
			// This value isn't read in either branch below.
			int rnd = UnityEngine.Random.Range(0,101);
			if(STATE.instance.WorldDescription.Contains("female"))
			{
				classindex = 12;
				
				Stats sttemp = new Stats();
				ability1 = sttemp.AddAbility();
				ability2 = sttemp.AddAbility();
				
				pi_name = STATE.instance.captain_name;
				
				GameObject.Find("ASK.NAME").GetComponent<UILabel>().text = pi_name;
				GameObject.Find("ASK.PERK1").GetComponent<UILabel>().text = "[777777]?????[-]";
				GameObject.Find("ASK.PERK2").GetComponent<UILabel>().text = "[777777]?????[-]";
				
				//scale orb
				GameObject ob = GameObject.Find("ASK").gameObject;
				ob.transform.position = answer1.transform.position + new Vector3(0.54f, 0.25f ,-2.672597f);
				
				Material mat = ob.renderer.material;
				float min = 0f;
				float max = 1f;
				
				//face
				int rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Face_Female.Count);
				mat.SetTexture("_Face", Engine.instance.Equips.Face_Female[rmfh]);
				ColorHSV rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				Color rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_FaceColor", rnd_color);
				face = rmfh;
				face2 = rnd_color;
				
				//hair
				rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Hair_Female.Count);
				mat.SetTexture("_Hair", Engine.instance.Equips.Hair_Female[rmfh]);
				rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_HairColor", rnd_color);
				hair = rmfh;
				hair2 = rnd_color;
				
				//shirt
				rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Shirt.Count);
				mat.SetTexture("_Shirt", Engine.instance.Equips.Shirt[rmfh]);
				rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_ShirtColor", rnd_color);
				shirt = rmfh;
				shirt2 = rnd_color;
				
				//jacket
				rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Jacket.Count);
				mat.SetTexture("_Jacket", Engine.instance.Equips.Jacket[rmfh]);
				rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_JacketColor", rnd_color);
				jacket = rmfh;
				jacket2 = rnd_color;
				
				//acc
				rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Acc1.Count);
				mat.SetTexture("_Acc", Engine.instance.Equips.Acc1[rmfh]);
				rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_AccColor", rnd_color);
				acc = rmfh;
				acc2 = rnd_color;

				voice = "f_voice" + UnityEngine.Random.Range(1, 6).ToString();
				pitch = UnityEngine.Random.Range(0.8f , 2f);
				SFX.instance.PlaySoundChannel(voice, false, Vector3.zero, pitch, SFX.Channels.Voice);
				
				ob.GetComponent<TweenScale>().Reset();
				ob.GetComponent<TweenScale>().Play(true);
			}
			else
			{
				classindex = 0;
				
				Stats sttemp = new Stats();
				ability1 = sttemp.AddAbility();
				ability2 = sttemp.AddAbility();
				
				pi_name = STATE.instance.captain_name;
				
				GameObject.Find("ASK.NAME").GetComponent<UILabel>().text = pi_name;
				GameObject.Find("ASK.PERK1").GetComponent<UILabel>().text = "[777777]?????[-]";
				GameObject.Find("ASK.PERK2").GetComponent<UILabel>().text = "[777777]?????[-]";
				
				//scale orb
				GameObject ob = GameObject.Find("ASK").gameObject;
				ob.transform.position = answer1.transform.position + new Vector3(0.54f, 0.25f ,-2.672597f);
				
				Material mat = ob.renderer.material;
				float min = 0f;
				float max = 1f;
				
				//face
				int rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Face.Count);
				mat.SetTexture("_Face", Engine.instance.Equips.Face[rmfh]);
				ColorHSV rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				// The male face keeps a white tint here, while the other male parts get a random
				// hue.
				Color rnd_color = Color.white;
				mat.SetColor("_FaceColor", rnd_color);
				face = rmfh;
				face2 = rnd_color;
				
				//hair
				rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Hair.Count);
				mat.SetTexture("_Hair", Engine.instance.Equips.Hair[rmfh]);
				rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_HairColor", rnd_color);
				hair = rmfh;
				hair2 = rnd_color;
				
				//shirt
				rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Shirt.Count);
				mat.SetTexture("_Shirt", Engine.instance.Equips.Shirt[rmfh]);
				rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_ShirtColor", rnd_color);
				shirt = rmfh;
				shirt2 = rnd_color;
				
				//jacket
				rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Jacket.Count);
				mat.SetTexture("_Jacket", Engine.instance.Equips.Jacket[rmfh]);
				rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_JacketColor", rnd_color);
				jacket = rmfh;
				jacket2 = rnd_color;
				
				//acc
				rmfh = UnityEngine.Random.Range(0, Engine.instance.Equips.Acc1.Count);
				mat.SetTexture("_Acc", Engine.instance.Equips.Acc1[rmfh]);
				rnd_clr = new ColorHSV(Random.Range(min, max), Random.Range(min, max), Random.Range(min, max));
				rnd_color = ColorHSV.GetRandomColor(Random.Range(0f, 360f), 1f, 1f);
				mat.SetColor("_AccColor", rnd_color);
				acc = rmfh;
				acc2 = rnd_color;

				voice = "voice" + UnityEngine.Random.Range(1, 54).ToString();
				pitch = UnityEngine.Random.Range(0.65f , 2.1f);
				SFX.instance.PlaySoundChannel(voice, false, Vector3.zero, pitch, SFX.Channels.Voice);
				
				ob.GetComponent<TweenScale>().Reset();
				ob.GetComponent<TweenScale>().Play(true);
			}
		}
		
	}
	
	/// <summary>
	/// Handles choices in the opening story whose effect is more than moving to the next question.
	/// A return of true tells Answer to keep the question open (no clear, no stage increase), so
	/// the player can keep editing. Colour buttons reset a part to white on a right-button release
	/// and give it a random colour otherwise; cycle buttons pass true to the cycle call on a
	/// right-button release and false otherwise; each change is redrawn through ApplyPirateLooks.
	/// "Yes" turns the tutorial on but returns false, and any other text, or any mode but "story",
	/// also returns false.
	/// </summary>
	public bool AnswerData(string msg) //true if we clicked special button and wont auto close ask
	{
		if(storymode == "story")
		{
			if(msg == "Yes")
			{
				STATE.instance.tutorial = true;
				STATE.instance.tutorial_stage = 0;
			}
			
			if(msg.Equals("FaceColor"))
			{
				if(captainLooks != null)
				{
					// GetMouseButtonUp(1) is true only in the frame the right button is released,
					// so the click that calls this decides which action runs.
					if(Input.GetMouseButtonUp(1))
						captainLooks.FaceColor = Color.white;
					else
						captainLooks.FaceColor = captainLooks.RandomColor();
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			if(msg.Equals("HairColor"))
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
						captainLooks.HairColor = Color.white;
					else
						captainLooks.HairColor = captainLooks.RandomColor();
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			if(msg.Equals("ShirtColor"))
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
						captainLooks.ShirtColor = Color.white;
					else
						captainLooks.ShirtColor = captainLooks.RandomColor();
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			if(msg.Equals("JacketColor"))
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
						captainLooks.JacketColor = Color.white;
					else
						captainLooks.JacketColor = captainLooks.RandomColor();
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			if(msg.Equals("AccessoryColor"))
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
						captainLooks.Accessory1Color = Color.white;
					else
						captainLooks.Accessory1Color = captainLooks.RandomColor();
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			
			if(msg == "CycleHeads")
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
					{
						captainLooks.CycleFaces(true);
					}
					else
					{
						captainLooks.CycleFaces(false);
					}
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			
			if(msg == "CycleHairs")
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
					{
						captainLooks.CycleHairs(true);
					}
					else
					{
						captainLooks.CycleHairs(false);
					}
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			
			if(msg == "CycleShirts")
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
					{
						captainLooks.CycleShirts(true);
					}
					else
					{
						captainLooks.CycleShirts(false);
					}
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			
			if(msg == "CycleJackets")
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
					{
						captainLooks.CycleJackets(true);
					}
					else
					{
						captainLooks.CycleJackets(false);
					}
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}

			if(msg == "CycleAccessories")
			{
				if(captainLooks != null)
				{
					if(Input.GetMouseButtonUp(1))
					{
						captainLooks.CycleAccessories(true);
					}
					else
					{
						captainLooks.CycleAccessories(false);
					}
					
					ApplyPirateLooks(captainLooks);
				}
				
				return true;
			}
			
			// Compared against the translated label because this text comes from a choice label;
			// if no captain exists yet, a full SetLook builds one.
			if(msg == Language.GetTranslation("Change Look"))
			{
				if(captainLooks != null)
				{
					captainLooks.RandomizeLooks();
					ApplyPirateLooks(captainLooks);
				}
				else
					SetLook(true);
				
				return true;
			}
			
			// A right click replays the current voice at the same pitch; a left click rolls a new
			// clip and pitch from the ranges used in SetLook and plays it.
			if(msg == "RandomizeVoice")
			{
				if(captainLooks != null)
				{
					if(captainLooks.Gender == PirateLooks.Genders.Female)
					{
						if(Input.GetMouseButtonUp(1))
						{
							SFX.instance.PlaySoundChannel(voice, false, Vector3.zero, pitch, SFX.Channels.Voice);
						}
						else
						{
							voice = "f_voice" + UnityEngine.Random.Range(1, 6).ToString();
							pitch = UnityEngine.Random.Range(0.8f , 2f);
							SFX.instance.PlaySoundChannel(voice, false, Vector3.zero, pitch, SFX.Channels.Voice);
						}
					}
					else
					{
						if(Input.GetMouseButtonUp(1))
						{
							SFX.instance.PlaySoundChannel(voice, false, Vector3.zero, pitch, SFX.Channels.Voice);
						}
						else
						{
							voice = "voice" + UnityEngine.Random.Range(1, 54).ToString();
							pitch = UnityEngine.Random.Range(0.65f , 2.1f);
							SFX.instance.PlaySoundChannel(voice, false, Vector3.zero, pitch, SFX.Channels.Voice);
						}
					}
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Click handler for choice labels and editor buttons, keyed on the clicked object's name. It
	/// exits at once while choices are still typing or when the clicked label is empty. In "story"
	/// mode it passes the label text or button name to AnswerData, then records the answer to the
	/// current question as a tag in WorldDescription; in "pirate" mode it sets story and returns;
	/// in "quicksave" it sets stage to the chosen outcome and returns. Otherwise it clears the
	/// choices and advances stage, unless AnswerData asked to keep the question open.
	/// </summary>
	public void Answer(Transform tra) 
	{
		if(writingquestions)
			return;
		
		if (tra.name == "1" && answer1.text == string.Empty)
			return;
		if (tra.name == "2" && answer2.text == string.Empty)
			return;
		if (tra.name == "3" && answer3.text == string.Empty)
			return;
		
		
		bool wait_for_close = false;
		
		if(storymode == "story")
		{
			if (tra.name == "1") 
			{
				wait_for_close = AnswerData(answer1.text);
			}
			if (tra.name == "2") 
			{
				wait_for_close = AnswerData(answer2.text);
			}
			if (tra.name == "3") 
			{
				wait_for_close = AnswerData(answer3.text);
			}
			if (tra.name.Equals("CycleHeadsButton")) 
			{
				wait_for_close = AnswerData("CycleHeads");
			}
			if (tra.name.Equals("CycleHairsButton")) 
			{
				wait_for_close = AnswerData("CycleHairs");
			}
			if (tra.name.Equals("CycleShirtsButton")) 
			{
				wait_for_close = AnswerData("CycleShirts");
			}
			if (tra.name.Equals("CycleJacketsButton")) 
			{
				wait_for_close = AnswerData("CycleJackets");
			}
			if (tra.name.Equals("CycleAccessoriesButton")) 
			{
				wait_for_close = AnswerData("CycleAccessories");
			}
			
			// Any button whose name contains "Color" is passed through by name, so an editor
			// button must be named exactly like one of AnswerData's colour cases (for example
			// "HairColor") to have an effect.
			if (tra.name.Contains("Color")) 
			{
				wait_for_close = AnswerData(tra.name);
			}
			
			if (tra.name.Equals("Voice")) 
			{
				wait_for_close = AnswerData("RandomizeVoice");
			}
			
			
			// The clicked name "1" to "3" minus one indexes the tag list: choosing "2" at stage 1
			// adds "plague". Stage 4 is never asked and stage 6 adds no tag.
			if(stage == 0)
			{
				//this question is done!
				string[] enums = {"sick", "amazing", "trouble"};
				STATE.instance.WorldDescription.Add(enums[int.Parse(tra.name)-1]);
			}
			if(stage == 1)
			{
				//this question is done!
				string[] enums = {"war", "plague", "magic"};
				STATE.instance.WorldDescription.Add(enums[int.Parse(tra.name)-1]);
				
			}
			if(stage == 2)
			{
				//this question is done!
				string[] enums = {"brave", "lazy", "coward"};
				STATE.instance.WorldDescription.Add(enums[int.Parse(tra.name)-1]);
				
			}
			if(stage == 3)
			{
				//this question is done!
				string[] enums = {"moraleHard", "moraleNormal", "moraleEasy"};
				STATE.instance.WorldDescription.Add(enums[int.Parse(tra.name)-1]);
				
			}
			if(stage == 5)
			{
				//this question is done!
				string[] enums = {"male", "female", ""};
				// Only two gender choices are shown, so the empty third entry is never picked from
				// the label.
				STATE.instance.WorldDescription.Add(enums[int.Parse(tra.name)-1]);
			}
		}
		else if(storymode == "pirate")
		{
			// story holds the chosen answer (1 to 3) that PirateStory waits for; 0 means no choice
			// yet.
			if (tra.name == "1") 
			{
				story = 1;
			}
			if (tra.name == "2") 
			{
				story = 2;
				// When the second label is the Close button, story goes back to 0, which ends
				// PirateStory's final wait loop.
				if(answer2.text == Language.GetTranslation("Close"))
					story = 0;
			}
			if (tra.name == "3") 
			{
				story = 3;
			}
			
			ClearQuestions();
			
			return;
		}
		else if(storymode == "quicksave")
		{
			// Each quick-save choice counts only if its label still shows the expected translated
			// text; a match sets stage to 3 (save), 2 (don't save) or 4 (remind) and returns
			// without the normal increment.
			if (answer1.text == Language.GetTranslation("Save Game"))
			{
				if (tra.name == "1") 
				{
					stage = 3;
					return;
				}
			}
			if (answer2.text == Language.GetTranslation("Don't Save Game"))
			{
				if (tra.name == "2") 
				{
					stage = 2;
					return;
				}
			}
			if (answer3.text == Language.GetTranslation("Remind Later (10 min)"))
			{
				if (tra.name == "3") 
				{
					stage = 4;
					return;
				}
			}
		}
		
		// Reached by story-mode clicks and unmatched quick-save clicks; a kept-open editor action
		// stops here so the choices stay on screen.
		if(wait_for_close)
			return;
		
		ClearQuestions();
		stage++;
	}
	
	/* Open/Close Story */
	
	public void Toggle()
	{
		tweener.Toggle();
	}
	
	/// <summary>
	/// Passing true opens the story panel only if its tween is currently reversed (closed); passing
	/// false toggles it whatever its state.
	/// </summary>
	public void StoryQuestions(bool _true)
	{
		if(_true == true)
		{
			if(STATE.instance.story.tweener.direction == AnimationOrTween.Direction.Reverse)
				STATE.instance.story.tweener.Play(false);
		}
		else
		{
			STATE.instance.story.Toggle();
		}
	}
	
	/* Start Story */
	
	/* for intro */
	public IEnumerator StartStory()
	{
		STATE.instance.FaderTweener.from = 0f;
		STATE.instance.FaderTweener.to = 0.8f;
		STATE.instance.FaderTweener.Play(true);
		
		storymode = "story";
		
		stage = 0;
		
		writing = false;
		
		writingquestions = false;
		
		bool writestory = true;
		
		// Write and WriteQuestions treat a delay of exactly 0.01 as "show all at once", so this
		// prints each prompt in one step with a scale pop instead of typing it.
		float delay_question = 0.01f;
		
		yield return new WaitForSeconds(1f);
		
		if(writestory)
		{
			if(STATE.instance.HOST_ADRESS != "arena")
			{
				/* QUESTIONS BEGIN */
				
				string decribe_string = string.Format(Language.GetTranslation("What do you think about {0}?"), STATE.instance.world_name);
				StartCoroutine(Write(decribe_string, delay_question));
				
				while(writing)
				{
					yield return new WaitForSeconds(1f);
				}
				
				string q1p1 = Language.GetTranslation("It's Sickening, filled with pirates, monsters and hardships.");
				string q1p2 = Language.GetTranslation("Monsters");
				
				string q1p3 = Language.GetTranslation("Fascinating, an intriguing assortment of inhabitants roam the land.");
				string q1p4 = Language.GetTranslation("Mystery");
				
				string q1p5 = Language.GetTranslation("Unpleasant, a province filled with dire corners and unrelenting troubles.");
				string q1p6 = Language.GetTranslation("Drama");
				
				// Each choice shows the translated answer with its gameplay effect in yellow
				// markup inside brackets.
				StartCoroutine(WriteQuestions(string.Format("{0} ([FFFF55]{1}[-])", q1p1, q1p2) ,
				                              string.Format("{0} ([FFFF55]{1}[-])", q1p3, q1p4) ,
				                              string.Format("{0} ([FFFF55]{1}[-])", q1p5, q1p6) , 0.01f));
				
				// Answer raises stage to 1 after a valid pick, which ends this wait; the later
				// loops wait for 2, 3 and so on in the same way.
				while(stage <= 0)
				{
					yield return new WaitForSeconds(0.1f);
				}
				
				/* QUESTIONS END */
				
				
				yield return new WaitForSeconds(0.1f);
				StartCoroutine(Write(Language.GetTranslation("What is the most recent event that happened in the land?"), delay_question));
				
				while(writing)
				{
					yield return new WaitForSeconds(1f);
				}

				q1p1 = Language.GetTranslation("A great war tore the populace apart");
				q1p2 = Language.GetTranslation("More Ship Encounters");
				
				q1p3 = Language.GetTranslation("A plague that killed many innocent");
				q1p4 = Language.GetTranslation("Plague");
				
				q1p5 = Language.GetTranslation("A very rare comet flyby brought along bad omens");
				q1p6 = Language.GetTranslation("Long Dangerous Nights");
				
				
				StartCoroutine(WriteQuestions(string.Format("{0} ([FFFF55]{1}[-])", q1p1, q1p2) ,
				                              string.Format("{0} ([FFFF55]{1}[-])", q1p3, q1p4) ,
				                              string.Format("{0} ([FFFF55]{1}[-])", q1p5, q1p6) , 0.01f));
				
				while(stage <= 1)
				{
					yield return new WaitForSeconds(0.1f);
				}
				
				yield return new WaitForSeconds(0.1f);
				StartCoroutine(Write(Language.GetTranslation("How do you remember your father?"), delay_question));
				
				while(writing)
				{
					yield return new WaitForSeconds(1f);
				}

				q1p1 = Language.GetTranslation("He was a Brave Captain, his name was David Phelps");
				q1p2 = Language.GetTranslation("Falcon Blade");
				
				q1p3 = Language.GetTranslation("He was a Lazy Alcoholic known as Horke the flatulent");
				q1p4 = Language.GetTranslation("Extra Starting Pirate");
				
				q1p5 = Language.GetTranslation("He was a Cowardly Sailor that went by the name Boris");
				q1p6 = Language.GetTranslation("+25 GOLD");
				
				
				StartCoroutine(WriteQuestions(string.Format("{0} ([FFFF55]{1}[-])", q1p1, q1p2) ,
				                              string.Format("{0} ([FFFF55]{1}[-])", q1p3, q1p4) ,
				                              string.Format("{0} ([FFFF55]{1}[-])", q1p5, q1p6) , 0.01f));
				
				while(stage <= 2 )
				{
					yield return new WaitForSeconds(0.1f);
				}
			}
			else
			{
				// Arena games skip the three world questions; stage 3 is then overwritten with 5
				// just below.
				stage = 3;
			}

			
			
			// The morale question (stage 3) is never asked: stage jumps straight to 5 and the
			// hardest morale tag is added directly.
			stage = 5;
			
			STATE.instance.WorldDescription.Add("moraleHard");
			
			yield return new WaitForSeconds(0.1f);
			StartCoroutine(Write(Language.GetTranslation("What is your gender?"), delay_question));
			
			while(writing)
			{
				yield return new WaitForSeconds(1f);
			}
			
			// An empty third choice keeps the label blank, and Answer ignores clicks on an empty
			// label.
			StartCoroutine(WriteQuestions(Language.GetTranslation("Male"),
			                              Language.GetTranslation("Female") ,
			                              string.Empty, 0.01f));
			
			while(stage <= 5)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			yield return new WaitForSeconds(0.1f);
			StartCoroutine(Write(Language.GetTranslation("Is that how you look?"), delay_question));
			
			while(writing)
			{
				yield return new WaitForSeconds(1f);
			}
			
			
			//captain spawn, at this point we want to randomize the captain
			SetLook(true);
			
			// "Confirm" goes through AnswerData with false and advances stage from 6 to 7; "Change
			// Look" returns true, so the player stays on this question.
			StartCoroutine(WriteQuestions(Language.GetTranslation("Confirm"),
			                              Language.GetTranslation("Change Look") ,
			                              string.Empty, 0.03f));
			
			//color editor
			GameObject lookEditor = GameObject.Find("lookEditor");
			// The first child of "lookEditor" holds the colour and cycle buttons; it is shown only
			// while the look question is open.
			lookEditor.transform.GetChild(0).gameObject.SetActive(true);
			
			
			// Confirm raises stage to 7, which ends this wait; "Begin Game" then raises it to 8 to
			// end the loop further down.
			while(stage <= 6)
			{
				yield return new WaitForSeconds(0.1f);
			}
			
			GameObject ob = GameObject.Find("ASK").gameObject;
			// Same x and z as the orb's shown position but 50 units higher, which moves it out of
			// view without disabling it.
			ob.transform.position = answer1.transform.position + new Vector3(0.54f, 50.25f ,-2.672597f);
			
			lookEditor.transform.GetChild(0).gameObject.SetActive(false);
			
			/* Mission statement */
			
			yield return new WaitForSeconds(0.1f);
			
			if(STATE.instance.HOST_ADRESS != "arena")
			{
				string mission1 = Language.GetTranslation("Your missions is to defeat the four Legendary Pirates!");
				string mission2 = Language.GetTranslation("Only then you can call yourself the most fearsome pirate in the world!");
				
				// In the format string, {0} is the platform newline, {1} the first mission line
				// and {2} the second, so a list of four coloured names sits between two blank
				// lines.
				string missionStatement = string.Format("{1} {0}{0}" +
				                                        "[ffff55]Peter Sunde[-], [5555ff]Gottfrid Svartholm[-], [55ff55]Aaron Swartz[-], [ff55ff]Tim Berners-Lee[-]" +
				                                        "{0}{0}{2}", System.Environment.NewLine, mission1, mission2);
				
				StartCoroutine(Write(missionStatement, delay_question));
			}
			else
			{
				string mission1 = Language.GetTranslation("Your missions is to survive as many waves as possible!");
				StartCoroutine(Write(mission1, delay_question));
			}
			
			yield return new WaitForSeconds(1f);

			SFX.instance.PlaySound2("story", false, Vector3.zero, Random.Range(0.9f, 1.1f));
			
			yield return new WaitForSeconds(0.5f);
			
			// Only the middle label is filled, so "Begin Game" is the one clickable choice.
			StartCoroutine(WriteQuestions(string.Empty, Language.GetTranslation("Begin Game") ,string.Empty, delay_question));
			
			while(stage == 7)
			{
				yield return new WaitForSeconds(0.5f);
			}
			
			//close orb/question/story
			
			StartCoroutine(Write(string.Empty, 0.05f));
		}
		
		yield return new WaitForSeconds(0.5f);
		// The save format chosen here has to match the Engine flag, since other flows in this
		// class also branch on UseXmlSaves.
		if(Engine.instance.UseXmlSaves)
		{
			StartCoroutine(STATE.instance.SaveNewGameXml()); 
		}
		else
		{
			StartCoroutine(STATE.instance.SaveNewGame()); 
		}
	}
	
	/// <summary>
	/// Runs when sailing starts. It shows the story anchors, fades to full black and raises the
	/// panel, then resets the island time and the player ship's transform. With autosave on it
	/// saves straight away; otherwise it may ask to save and waits for the answer. It then takes
	/// the first step of the sail path as the current position, moves to that area (or only clears
	/// enemies for XML saves), fades back, hides the panel and anchors, and finally sets SAILING to
	/// 1.
	/// </summary>
	public IEnumerator StartSailBegin()
	{
		IslandGenerator.instance.ResetFriendTalk();

		storymode = "quicksave";
		ClearQuestions();
		
		//needed
		for (int i = 0; i < STATE.instance.StoryAnchors.Count; i++)
		{
			// Anchors sit at x 1000 while hidden; setting x to 0 brings them into view, keeping
			// their y and z.
			STATE.instance.StoryAnchors[i].transform.localPosition = new Vector3(0, STATE.instance.StoryAnchors[i].transform.localPosition.y,
																				 STATE.instance.StoryAnchors[i].transform.localPosition.z);
		}
		
		STATE.instance.FaderTweener.duration = 1f;
		STATE.instance.FaderTweener.from = 0f;
		STATE.instance.FaderTweener.to = 1f;
		STATE.instance.FaderTweener.Play(true);
		
		tweener.transform.localPosition = new Vector3(tweener.transform.localPosition.x, 0.2827812f, -4f);
		
		yield return new WaitForSeconds(1f);
		
		EnviromentSystem.instance.SetRandomTime();

		Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
		Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
		Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;
	
		if(IslandGenerator.instance.HasIsland)
		{
			if(!Engine.instance.UseXmlSaves)
			{
				// Non-XML saves drop the cached string for the island being left, so that island's
				// data is not reused from the cache.
				IslandGenerator.instance.OptimizedIslandData[IslandGenerator.instance.index] = string.Empty;
			}
		}
		
		// Stage 1 is the "no answer yet" value for the save prompt below; Answer replaces it with
		// 2, 3 or 4.
		stage = 1;
		if(Engine.instance.UseAutosave)
		{
			Engine.instance.OnSailingBegun();
			Engine.instance.TeleportCrewToShip(false);
			
			STATE.instance.SaveGame();
		}
		else
		{
			Engine.instance.OnSailingBegun();
			Engine.instance.TeleportCrewToShip(false);
			
			// Asks only when the remind delay is over; remindlater starts at 0, so the first
			// voyage always asks.
			if(remindlater < Time.time)
			{
				Debug.Log("Quick Save? " + remindlater  + " / " + Time.time);
				
				StartCoroutine(Write(Language.GetTranslation("Would you like to Save your Game?"), 0.01f));
				
				while(writing)
				{
					yield return new WaitForSeconds(0.1f);
				}
				
				StartCoroutine(WriteQuestions(Language.GetTranslation("Save Game"),
				                              Language.GetTranslation("Don't Save Game") ,
				                              Language.GetTranslation("Remind Later (10 min)"), 0.01f));
				
				// Loops until one of the three save choices sets stage away from 1.
				while(stage == 1)
				{
					yield return new WaitForSeconds(0.1f);
				}
				ClearQuestions();
				
				yield return new WaitForSeconds(0.1f);
				Debug.Log("Quick Save State -> " + stage);
				if(stage == 3)
				{
					Debug.Log("QUICK SAVE");
					Engine.instance.TeleportCrewToShip(false);
					STATE.instance.SaveGame();
				}
				else if(stage == 4)
				{
					//add 10 mins
					remindlater = Time.time + 600;
				}
			}
		}
		
		
		
		// Resets the shared counters before the sailing step, so a later flow starts from stage 0
		// with no writing in progress.
		stage = 0;
		
		writing = false;
		
		writingquestions = false;
		
		bool writestory = true;
		
		
		//progress to next island
		if(writestory)
		{
			yield return new WaitForSeconds(0.2f);
			
			// Path entries are "x_y" strings: "12_7" sets X to 12 and Y to 7. If either part
			// parses to 0 the current position is kept; a part that isn't a number makes
			// float.Parse throw.
			string[] splitted = Simulation.instance.SAIL_PATH[0].Split(new char[] { '_' });
			if(float.Parse(splitted[0])!=0 && float.Parse(splitted[1])!=0)
			{
				Simulation.instance.X = float.Parse(splitted[0]);
				Simulation.instance.Y = float.Parse(splitted[1]);
			}
			
			if(Engine.instance.UseTestingDebugLogs)
			{
				Debug.Log("StoryWriter.cs -> StartSailBegin() - SailToArea()");
			}
			
			// XML saves only clear enemies here; the other format loads the area at the truncated
			// X and Y.
			if(Engine.instance.UseXmlSaves)
			{
				IslandGenerator.instance.ClearSceneFromEnemies();
			}
			else
			{
				IslandGenerator.instance.SailToArea((int)Simulation.instance.X, (int)Simulation.instance.Y);
			}
			
			if(!Engine.instance.UseXmlSaves)
			{
				string name_ = IslandGenerator.instance.RawIslandData[IslandGenerator.instance.DestinationIndex((int)Simulation.instance.SAIL_x, (int)Simulation.instance.SAIL_y)][0];
				int index_ = IslandGenerator.instance.DestinationIndex((int)Simulation.instance.SAIL_x, (int)Simulation.instance.SAIL_y);
				
				if(index_ == 0)
				{
					name_ = "Encounter";
				}
			}
		}
		
		yield return new WaitForSeconds(0.2f);
		STATE.instance.FaderTweener.from = 0f;
		STATE.instance.FaderTweener.to = 1f;
		STATE.instance.FaderTweener.Play(false);
		
		// Moves the panel back below the view; StartSailEnd and PirateStory use -2.827812 for this
		// position.
		tweener.transform.localPosition = new Vector3(tweener.transform.localPosition.x, -2.2827811f, -4f);
		
		for (int i = 0; i < STATE.instance.StoryAnchors.Count; i++)
		{
			// Pushes the anchors back out to x 1000 so they leave the view.
			STATE.instance.StoryAnchors[i].transform.localPosition = new Vector3(1000, STATE.instance.StoryAnchors[i].transform.localPosition.y,
																				 STATE.instance.StoryAnchors[i].transform.localPosition.z);
		}

		yield return new WaitForSeconds(1f);
		
		// Clears both sink flags before sailing is marked active, so the voyage starts with the
		// ship afloat.
		Engine.instance.OurShipDATA.ship_sink = false;
		ShipLibrary.instance.ship_sink = false;
		Simulation.instance.SAILING = 1;
		Debug.Log("Sailing is now 1");
	}
	
	/// <summary>
	/// Runs when the voyage reaches its end. With position caching on the player ship turned off,
	/// it fades to black, sets the current position from SAIL_x and SAIL_y, loads that area and
	/// sets SAILING to 0. It autosaves if enabled, then, on a town island, sends eligible crew
	/// ashore by grapple, fades back, hides the panel and anchors, turns caching back on and calls
	/// OnSailingEnded.
	/// </summary>
	public IEnumerator StartSailEnd()
	{
		Engine.instance.OurShipDATA.UsePositionCaching = false;
		
		if(Engine.instance.UseTestingDebugLogs)
		{
			Debug.Log("StoryWriter.cs -> StartSailEnd()");
		}
		
		for (int i = 0; i < STATE.instance.StoryAnchors.Count; i++)
		{
			STATE.instance.StoryAnchors[i].transform.localPosition = new Vector3(0, STATE.instance.StoryAnchors[i].transform.localPosition.y,
																				 STATE.instance.StoryAnchors[i].transform.localPosition.z);
		}
		
		label.text = string.Empty;
		ClearQuestions();
		
		STATE.instance.FaderTweener.duration = 1f;
		STATE.instance.FaderTweener.from = 0f;
		STATE.instance.FaderTweener.to = 1f;
		STATE.instance.FaderTweener.Play(true);
		
		tweener.transform.localPosition = new Vector3(tweener.transform.localPosition.x, 0.2827812f, -4f);
		
		stage = 0;
		
		writing = false;
		
		writingquestions = false;
		
		bool writestory = true;
		
		//arrive at destination island
		if(writestory)
		{
			yield return new WaitForSeconds(1f);
			
			if(Engine.instance.UseTestingDebugLogs)
			{
				Debug.Log("StoryWriter.cs -> StartSailEnd() - Before SailToArea()");
			}
			
			// This split of the last path entry is not read below; the arrival point comes from
			// SAIL_x and SAIL_y.
			string[] splitted = Simulation.instance.SAIL_PATH[Simulation.instance.SAIL_PATH.Count - 1].Split(new char[] { '_' });
			Simulation.instance.X = Simulation.instance.SAIL_x;
			Simulation.instance.Y = Simulation.instance.SAIL_y;
			
			Debug.Log("Sail Finished To Location -> " + Simulation.instance.X + " / " + Simulation.instance.Y);
			
			IslandGenerator.instance.SailToArea((int)Simulation.instance.X, (int)Simulation.instance.Y);
			Simulation.instance.SAILING = 0;
			
			if(Engine.instance.UseTestingDebugLogs)
			{
				Debug.Log("StoryWriter.cs -> StartSailEnd() - After SailToArea()");
			}
		}
		
		if(Engine.instance.UseAutosave)
		{
			Engine.instance.TeleportCrewToShip(false);
			STATE.instance.SaveGame();
		}
		
		yield return new WaitForSeconds(1f);
		
		//crew goes ashore on towns
		if(Engine.instance.UseXmlSaves)
		{
			// For XML saves, crew go ashore only if an island is loaded, a tavern keeper exists,
			// and the island type is Town or the enum's default value.
			if(IslandGenerator.instance.CurrentIsland != null && IslandGenerator.instance.TavernKeeperTransform != null)
			{
				if(IslandGenerator.instance.CurrentIsland.IslandType == IslandData.IslandTypes.Town ||
				   IslandGenerator.instance.CurrentIsland.IslandType == default(IslandData.IslandTypes))
				{
					RadialController rad_control = Engine.instance.RadialOverlay.GetComponent<RadialController>();
					
					for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
					{
						// Eligible crew are on team 0, are not in group 10 and don't use an animal
						// prefab.
						if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 &&
						   Engine.instance.OurShipDATA.Crew[i].STATS.GROUP != 10 &&
						   !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].animal)
						{
							Debug.Log("GRAPPLE FRIEND");
							// Blocks the crew member's normal simulation for 60 seconds and clears
							// its target, so the grapple to the island isn't overridden right
							// away.
							Engine.instance.OurShipDATA.Crew[i].blocksimulation = Time.time + 60f;
							Engine.instance.OurShipDATA.Crew[i].SimulationTarget = null;
							Engine.instance.OurShipDATA.Crew[i].GrappleTargetLocation = Engine.Locations.Island;
							rad_control.GrappleInitiator(i, true);
						}
					}
				}
			}
		}
		else if(IslandGenerator.instance.index > 0)
		{
			// The other save format reads field 5 of the island's raw data and sends crew ashore
			// when it is "1" or "999"; index 0 is skipped by the condition above.
			if(IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "1" ||
			   IslandGenerator.instance.RawIslandData[IslandGenerator.instance.index][5] == "999")
			{
				RadialController rad_control = Engine.instance.RadialOverlay.GetComponent<RadialController>();
				
				for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
				{
					if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0 &&
					   Engine.instance.OurShipDATA.Crew[i].STATS.GROUP != 10 &&
					   !Engine.instance.Pirates[Engine.instance.OurShipDATA.Crew[i].prefab_index].animal)
					{
						Debug.Log("GRAPPLE FRIEND");
						Engine.instance.OurShipDATA.Crew[i].blocksimulation = Time.time + 60f;
						Engine.instance.OurShipDATA.Crew[i].SimulationTarget = null;
						Engine.instance.OurShipDATA.Crew[i].GrappleTargetLocation = Engine.Locations.Island;
						rad_control.GrappleInitiator(i, true);
					}
				}
			}
		}
		
		STATE.instance.FaderTweener.from = 0f;
		STATE.instance.FaderTweener.to = 1f;
		STATE.instance.FaderTweener.Play(false);
		
		tweener.transform.localPosition = new Vector3(tweener.transform.localPosition.x, -2.827812f, -4f);
		
		for (int i = 0; i < STATE.instance.StoryAnchors.Count; i++)
		{
			STATE.instance.StoryAnchors[i].transform.localPosition = new Vector3(1000, STATE.instance.StoryAnchors[i].transform.localPosition.y,
																				 STATE.instance.StoryAnchors[i].transform.localPosition.z);
		}
		
		Engine.instance.OurShipDATA.UsePositionCaching = true;
		Engine.instance.OnSailingEnded();
	}
	
	/// <summary>
	/// Asks ShipLibrary for a ship with the argument -1, then waits 1.5 seconds before telling the
	/// engine the encounter ship exists.
	/// </summary>
	public IEnumerator CreateShip()
	{
		ShipLibrary.instance.CreateShip(-1);
		
		yield return new WaitForSeconds(1.5f);
		
		Engine.instance.OnEncounterShipCreated();
	}
	
	/* 
	 * 10 = asking to spare life
	 * 11 = asking me to not kill him/her  
	 * 12 = Robbing
	 * 13 = poisoning
	 * 14 = calling skeletons
	 * 15 = Begging for wish
	 * 
	 * */
	
	private int story = 0;
	
	/// <summary>
	/// Last randomly chosen event id, kept so the random pick never repeats the previous event.
	/// </summary>
	private int old_event = -1;
	
	/// <summary>
	/// Crew member the event is about; events 10 to 15 act on it and give up if it is null.
	/// </summary>
	internal Pirate A = null;
	
	/// <summary>
	/// Current event id; -1 asks PirateStoryLogic to pick one from EVENTS. Events are grouped by
	/// range (see the comment above PirateStory).
	/// </summary>
	private int EVENT_ID = -1;
	/// <summary>
	/// Pool used for random events; only the two crew events 0 and 1 can be drawn.
	/// </summary>
	private int[] EVENTS = {0,1};
	
	private string[] EVENTS_TRAITS = {"" , ""};
	
	private string story_message = "";

	/// <summary>
	/// Index into the player ship's crew of the pirate named in the event text; the morale, XP and
	/// bleed results act on this index.
	/// </summary>
	private int EVENT_PIRATE_A = -1;
	private string EVENT_PIRATE_NAME_A = "";
	
	/// <summary>
	/// The event's number, rolled when the prompt is written and read when the answer is applied:
	/// gold asked, salary raise, flee chance in percent, banana count, ransom and so on.
	/// </summary>
	private int EVENT_DATA = 0;
	
	/// <summary>
	/// Does one step of the current event, chosen by the arguments: answer above 0 applies the
	/// chosen result, otherwise questions false writes the prompt and questions true writes the
	/// choices. PirateStory calls it three times in that order (prompt, choices, result), so
	/// EVENT_DATA rolled when the prompt is written is what the choices show and the result uses.
	/// Choice 2 is the accepting answer in every event and choice 3 the refusal.
	/// </summary>
	public void PirateStoryLogic(bool questions, int answer)
	{
		List<int> MyCrew = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexes(0);
		List<int> EnemyCrew = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexes(2);
		
		/* For now */
		if(MyCrew.Count == 0)
			MyCrew = Engine.instance.OurShipDATA.SIM_LOGIC.GetCrewIndexesIncCaptain(0);
		
		
		
		if(EVENT_ID == -1)
		{
			int rmd = -1;
			// Draws again while the event equals the previous one; with two events in the pool the
			// random events take turns once the first is drawn. Each draw also picks a random crew
			// member as the subject.
			while(old_event == rmd || rmd == -1)
			{
				rmd = EVENTS[Random.Range(0, EVENTS.Length)];
				EVENT_PIRATE_A = MyCrew[Random.Range(0, MyCrew.Count)];
				EVENT_PIRATE_NAME_A = Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].name;
				A = Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A];
			}
			
			EVENT_ID = rmd;
			
			old_event = rmd;
		}
		
		// Events 10 to 500 need the subject pirate; without one, writing is cleared so the waiting
		// flow moves on, and nothing is done.
		if(EVENT_ID >= 10 && EVENT_ID <=500 && A == null )
		{
			writing = false;
			return;//we lose upcall so just break everything
		}
		
		
		Debug.Log("PirateStory:" + EVENT_ID + " " + questions+ " " + answer);
		if(answer > 0)
		{
			// Sparing the pirate: it drops its target, moves to team 1 with group 0 and loses its
			// second ability. Event 11 instead moves it to team 0 in group 5 and removes it from
			// the island's registry.
			if(EVENT_ID == 10)
			{
				if(answer == 2)
				{
					A.STATS.TARGET = null;
					A.STATS.TEAM = 1;
					
					A.STATS.ABILITY2 = string.Empty;
					A.SetGroup(0);
					Engine.instance.OurShipDATA.SIM_LOGIC.DropTarget(A);
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]), 0.01f));
				}
				if(answer == 3)
				{
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]), 0.01f));
				}
			}
			
			if(EVENT_ID == 11)
			{
				if(answer == 2)
				{
					A.STATS.TARGET = null;
					A.STATS.TEAM = 0;
					
					A.STATS.ABILITY2 = string.Empty;
					A.SetGroup(5);
					Engine.instance.OurShipDATA.SIM_LOGIC.DropTarget(A);
					
					IslandGenerator.instance.RemovePirateFromIslandRegistery(A.name);
					
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]), 0.01f));
				}
				if(answer == 3)
				{
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]), 0.01f));
				}
			}
			
			if(EVENT_ID == 12)//robbing
			{
				// The fee is the captain's age times 5, cut to an int: age 30 costs 150 gold. If
				// the player can't pay or refuses, the pirate turns hostile (team 2) and a female
				// pirate spawns at its position and joins the island's characters.
				if(answer == 2 && Engine.instance.OurShipDATA.GOLD >= (int)Engine.instance.OurShipDATA.Captain.STATS.AGE * 5)
				{
					Engine.instance.OurShipDATA.GOLD -= (int)Engine.instance.OurShipDATA.Captain.STATS.AGE * 5;
					A.STATS.TARGET = null;
					A.STATS.TEAM = 1;
					
					A.SetGroup(0);
					Engine.instance.OurShipDATA.SIM_LOGIC.DropTarget(A);
					
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]), 0.01f));
				}
				else
				{
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]), 0.01f));
					
					A.STATS.TEAM = 2;
					A.SetGroup(1);
					
					string pi_name =
					string.Format("{0}",
					              Engine.instance.LIBRARY.GenerateRandomNameFemale());
					
					PirateData data_ = new PirateData(PirateData.PirateTypes.PirateFemale, pi_name,
					                                  2,
					                                  Engine.GetCurrentDangerLevel(),
					                                  (int)Engine.instance.OurShipDATA.Captain.STATS.AGE);
					
					data_.Position = A.prefab.transform.position;
					
					IslandGenerator.instance.CurrentIsland.IslandCharacters.Add(data_);
					
					data_.Instantiate();
				}
			}
			
			if(EVENT_ID == 13)//poison
			{
				if(answer == 2)
				{
					// Every team 0 crew member gets two poison effects.
					for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
					{
						if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
						{
							Engine.instance.OurShipDATA.Crew[i].AddStatusEffect(new SE_Poison());
							Engine.instance.OurShipDATA.Crew[i].AddStatusEffect(new SE_Poison());
						}
					}
					
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]), 0.01f));
				}
			}

			if(EVENT_ID == 14)//skeleton
			{
				if(answer == 2)
				{
					// Spawns two skeletons at the subject's position; the team and group changes
					// are repeated each pass with the same values.
					for (int i = 0; i < 2; i++)
					{
						A.STATS.TEAM = 2;
						A.SetGroup(1);
						
						string pi_name =
						string.Format("{0}",
						              "Skeleton " + Engine.instance.LIBRARY.GenerateRandomSingleName());
						
						PirateData data_ = new PirateData(PirateData.PirateTypes.Skeleton, pi_name,
						                                  2,
						                                  Engine.GetCurrentDangerLevel(),
						                                  (int)Engine.instance.OurShipDATA.Captain.STATS.AGE);
						
						data_.Position = A.prefab.transform.position;
						
						IslandGenerator.instance.CurrentIsland.IslandCharacters.Add(data_);
						
						data_.Instantiate();
					}
					
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]), 0.01f));
				}
			}
			
			if(EVENT_ID == 15)//cow
			{
				if(answer == 2)//wish
				{
					for (int i = 0; i < 1; i++)
					{
						string pi_name =
						string.Format("{0}",
						              "Cow " + Engine.instance.LIBRARY.GenerateRandomSingleName());
						
						PirateData data_ = new PirateData(PirateData.PirateTypes.Cow, pi_name,
						                                  0,
						                                  Engine.GetCurrentDangerLevel(),
						                                  (int)Engine.instance.OurShipDATA.Captain.STATS.AGE);
						
						data_.Position = A.prefab.transform.position;
						
						IslandGenerator.instance.CurrentIsland.IslandCharacters.Add(data_);
						
						data_.Instantiate();
						
						// The spawned cow is put in AI group 5 and group 27, then taken out of the
						// island registry by its generated name.
						data_.InstantiatedPirate.STATS.AI_GROUP = 5;
						data_.InstantiatedPirate.STATS.GROUP = 27;
						
						data_.InstantiatedPirate.SetGroup(27);

						IslandGenerator.instance.RemovePirateFromIslandRegistery(pi_name);
					}
					
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]), 0.01f));
				}
				if(answer == 3)
				{
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]), 0.01f));
				}
			}
			
			/* normals */
			if(EVENT_ID == 0)
			{
				// Refusing, or not having enough gold when accepting, divides the pirate's morale
				// by 4: 80 becomes 20. Accepting with enough gold pays EVENT_DATA.
				if(answer == 3 || Engine.instance.OurShipDATA.GOLD < EVENT_DATA)
				{
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]), 0.01f));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE = Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE / 4;
				}
				else if(answer == 2)
				{
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]), 0.01f));
					Engine.instance.OurShipDATA.GOLD -= EVENT_DATA;
				}
			}
			
			if(EVENT_ID == 1)
			{
				if(answer == 3 || Engine.instance.OurShipDATA.GOLD < EVENT_DATA)
				{
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]), 0.01f));
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE = Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE / 4;
				}
				else if(answer == 2)
				{
					StartCoroutine(Write(Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]), 0.01f));
					// Event 1 grants a salary raise equal to EVENT_DATA instead of taking gold.
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.SALARY += EVENT_DATA;
				}
			}
			/* normals */
			
			if(EVENT_ID == 1000)
			{
				if(answer == 2)
				{
					// Engaging stops sailing, moves the pending ship id into the live encounter id
					// and starts the encounter; SkipClose ends PirateStory without the Close step.
					Simulation.instance.SAILING = 0;
					ShipLibrary.instance.SHIP_ENCOUNTER_ID = ShipLibrary.instance.temp_ship_encounter_id;
					STATE.instance.Encounter(-1);
					SkipClose = true;
				}
				else if(answer == 3)
				{
					//every enemy has a chance to escape
					if(UnityEngine.Random.Range(0, 101) <= EVENT_DATA && Simulation.instance.SAILING < Simulation.instance.SAIL_PATH.Count && STATE.instance.SHIPS[ShipLibrary.instance.temp_ship_encounter_id].dificulty < 1000)
					{
						StartCoroutine(Write(Language.GetTranslation("We avoided the battle!"), 0.01f));
					}
					else
					{
						
						if(Simulation.instance.SAILING < Simulation.instance.SAIL_PATH.Count)
						{
							StartCoroutine(Write(Language.GetTranslation("We failed to flee!"), 0.01f));
						}
						else
						{
							StartCoroutine(Write(Language.GetTranslation("We failed to flee because this is the final destination!"), 0.01f));
						}
						
						Simulation.instance.SAILING = 0;
						ShipLibrary.instance.SHIP_ENCOUNTER_ID = ShipLibrary.instance.temp_ship_encounter_id;
						STATE.instance.Encounter(-1);
					}
				}
			}
			
			if(EVENT_ID == 2000)//banana
			{
				if(answer == 2)
				{
					StartCoroutine(Write("You got " + EVENT_DATA + " bananas!", 0.01f));
					
					// Gives EVENT_DATA (2 to 4) of the passive item with id 18.
					Engine.instance.OurShipDATA.SIM_LOGIC.SetPassiveItemAmount(18, EVENT_DATA);
				}
			}
			
			if(EVENT_ID == 2001)//campfire
			{
				if(answer == 2)//raw meat
				{
					// Raw and cooked ids are paired by position in two lists, so a pair can be
					// added by adding to both lists.
					List<int> rawmeat_ids = new List<int>();
					for(int i=0;i<1;i++)
					{
						rawmeat_ids.Add(32);//raw
					}
					
					List<int> cookedmeat_ids = new List<int>();
					for(int i=0;i<1;i++)
					{
						cookedmeat_ids.Add(33);//cooked
					}
					
					StartCoroutine(Write("Lets see what we can cook!", 0.01f));
					
					for(int i=0;i<rawmeat_ids.Count;i++)
					{
						int stack_raw = Engine.instance.OurShipDATA.SIM_LOGIC.GetPassiveItemAmount(rawmeat_ids[i]);
						
						if(stack_raw > 0)
						{
							// For 3 raw: passes -3 for the raw id and 3 for the cooked id, turning
							// the whole raw stack into cooked; nothing happens when none is held.
							Engine.instance.OurShipDATA.SIM_LOGIC.SetPassiveItemAmount(rawmeat_ids[i], -stack_raw);
							Engine.instance.OurShipDATA.SIM_LOGIC.SetPassiveItemAmount(cookedmeat_ids[i], stack_raw);
						}
					}
					
					SFX.instance.PlaySound2("camp", false, Vector3.zero, Random.Range(0.8f, 1.2f));
				}
				if(answer == 3)
				{

					StartCoroutine(Write("Nevermind", 0.01f));
				}
			}
			
			if(EVENT_ID == 3000)//pirate attack
			{
				// Paying the ransom needs at least EVENT_DATA gold; it moves team 0 crew to a spot
				// on the ship and clears enemies from the scene. Refusing or not having enough
				// only prints a message.
				if(answer == 2 && Engine.instance.OurShipDATA.GOLD >= EVENT_DATA)
				{
					Engine.instance.OurShipDATA.GOLD -= EVENT_DATA;

					StartCoroutine(Write("They spared our life and left!", 0.01f));
					
					for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++)
					{
						if(Engine.instance.OurShipDATA.Crew[i].STATS.TEAM == 0)
						{
							Engine.instance.OurShipDATA.Crew[i].prefab.transform.position = Engine.instance.OurShipDATA.ShipCenter(Random.Range(0.4f, 0.6f)) + new Vector3(0, 1.5f, 0);
						}
					}
					
					IslandGenerator.instance.ClearSceneFromEnemies();
				}
				else
				{
					StartCoroutine(Write("They are going to kill us!", 0.01f));
				}
			}
			
			if(EVENT_ID == 4000)//angry man
			{
				// Refusing or being short of gold sets the pirate's morale to 0.
				if(answer == 2 && Engine.instance.OurShipDATA.GOLD >= EVENT_DATA)
				{
					Engine.instance.OurShipDATA.GOLD -= EVENT_DATA;
					
					StartCoroutine(Write("I will try to calm down!", 0.01f));
				}
				else
				{
					StartCoroutine(Write("Argh! I will kill you!", 0.01f));
					
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.MORALE = 0f;
				}
			}
			
			if(EVENT_ID == 4001)//bookworm
			{
				if(answer == 2)
				{
					// Choice 2 gives the rolled XP; any other choice gives 2 TP.
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.XP += EVENT_DATA;
					
					StartCoroutine(Write("Wow!", 0.01f));
				}
				else
				{
					StartCoroutine(Write("Wow!", 0.01f));
					
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.TP += 2;
				}
			}
			
			if(EVENT_ID == 4002)//dumbfool
			{
					// The bleed condition with value 12 is applied whichever choice was made.
					Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].STATS.AddCondition("bleed", 12);
					
					StartCoroutine(Write("Auch!", 0.01f));
			}

		}
		else if(!questions)
		{
			if(EVENT_ID == 10)
			{
				A.RemoveAllStatusEffects();
				StartCoroutine(Write(A.name + " is asking to spare hes life!", 0.01f));
			}
			
			if(EVENT_ID == 11)
			{
				A.RemoveAllStatusEffects();
				StartCoroutine(Write(A.name + " doesnt want to die! He would like to join your crew!", 0.01f));
			}
			
			if(EVENT_ID == 12)
			{
				StartCoroutine(Write(A.name + " is robbing you!", 0.01f));
			}
			
			if(EVENT_ID == 13)
			{
				StartCoroutine(Write(A.name + " is nearing death and has cursed whole crew with a poison!", 0.01f));
			}
			
			if(EVENT_ID == 14)
			{
				StartCoroutine(Write(A.name + " is calling out more Skeletons!", 0.01f));
			}
			
			if(EVENT_ID == 15)
			{
				StartCoroutine(Write(A.name + " has a final wish!", 0.01f));
			}
			
			/* normals */
			if(EVENT_ID == 0)
			{
				// Range(5, 20) gives 5 to 19, so the request is a multiple of 5 from 25 to 95
				// gold; event 1's raise is 5 to 20.
				EVENT_DATA = UnityEngine.Random.Range(5, 20) * 5;
				StartCoroutine(Write(EVENT_PIRATE_NAME_A + " is asking for a " + EVENT_DATA + " gold!", 0.01f));
			}
			
			if(EVENT_ID == 1)
			{
				EVENT_DATA = UnityEngine.Random.Range(1, 5) * 5;
				StartCoroutine(Write(EVENT_PIRATE_NAME_A + " is asking for a " + EVENT_DATA + " base salary increase!", 0.01f));
			}
			/* normals */
			
			if(EVENT_ID == 1000)//hostile encouter bonus
			{
				/* NORMAL ENCOUNTER MESSAGES */
				if(STATE.instance.SHIPS[ShipLibrary.instance.temp_ship_encounter_id].dificulty >= 1000)
				{
					// Flee chance by ship: 20 for difficulty 1000 or more; for a crew name
					// containing Empire, Dynasty, Order or Republic, 100 when the relation with
					// that faction is at least 0 and 40 when it is below; 100 for Neutral; 60 for
					// any other ship. Checks run in this order, so the first matching name wins.
					EVENT_DATA=20;//flee bonus %
					StartCoroutine(Write(Language.GetTranslation("Legendary Hostile Encounter! What are we going to do captain?"), 0.01f));
				}
				else if(STATE.instance.SHIPS[ShipLibrary.instance.temp_ship_encounter_id].crew_name.Contains("Empire"))
				{
					EVENT_DATA=100;//flee bonus %
					StartCoroutine(Write("Empire Encounter! What are we going to do captain?", 0.01f));
					
					if(STATE.instance.Relation_Empire >= 0)
					{
						EVENT_DATA=100;//flee bonus %
					}
					else if(STATE.instance.Relation_Empire < 0)
					{
						EVENT_DATA=40;//flee bonus %
					}
				}
				else if(STATE.instance.SHIPS[ShipLibrary.instance.temp_ship_encounter_id].crew_name.Contains("Dynasty"))
				{
					EVENT_DATA=100;//flee bonus %
					StartCoroutine(Write("Dynasty Encounter! What are we going to do captain?", 0.01f));
					
					if(STATE.instance.Relation_Dynasty >= 0)
					{
						EVENT_DATA=100;//flee bonus %
					}
					else if(STATE.instance.Relation_Dynasty < 0)
					{
						EVENT_DATA=40;//flee bonus %
					}
				}
				else if(STATE.instance.SHIPS[ShipLibrary.instance.temp_ship_encounter_id].crew_name.Contains("Order"))
				{
					EVENT_DATA=100;//flee bonus %
					StartCoroutine(Write("Order Encounter! What are we going to do captain?", 0.01f));
					
					if(STATE.instance.Relation_Order >= 0)
					{
						EVENT_DATA=100;//flee bonus %
					}
					else if(STATE.instance.Relation_Order < 0)
					{
						EVENT_DATA=40;//flee bonus %
					}
				}
				else if(STATE.instance.SHIPS[ShipLibrary.instance.temp_ship_encounter_id].crew_name.Contains("Republic"))
				{
					EVENT_DATA = 100;//flee bonus %
					StartCoroutine(Write("Republic Encounter! What are we going to do captain?", 0.01f));
					
					if(STATE.instance.Relation_Republic >= 0)
					{
						EVENT_DATA=100;//flee bonus %
					}
					else if(STATE.instance.Relation_Republic < 0)
					{
						EVENT_DATA=40;//flee bonus %
					}
				}
				else if(STATE.instance.SHIPS[ShipLibrary.instance.temp_ship_encounter_id].crew_name.Contains("Neutral"))
				{
					EVENT_DATA = 100;//flee bonus %
					StartCoroutine(Write("Neutral Encounter! What are we going to do captain?", 0.01f));
				}
				else
				{
					EVENT_DATA=60;//flee bonus %
					//hostlie message
					StartCoroutine(Write(Language.GetTranslation("Hostile Encounter! What are we going to do captain?"), 0.01f));
				}

			}
			
			if(EVENT_ID == 2000)//finding bananas
			{
				// Random.Range with int bounds leaves out the upper one, giving 2 to 4 bananas.
				EVENT_DATA= Random.Range(2, 5);//banana amount
				StartCoroutine(Write("You see " + EVENT_DATA + " bananas on the tree!", 0.01f));
			}
			
			if(EVENT_ID == 2001)//finding campfire
			{
				EVENT_DATA= Random.Range(2, 5);//raw meat amount
				StartCoroutine(Write("You see Campfire!", 0.01f));
			}
			
			if(EVENT_ID == 3000)//pirate attack
			{
				EVENT_DATA = Random.Range(100, 500);
				StartCoroutine(Write("Enemy is offering to spare our crew from death for " + EVENT_DATA + " gold!", 0.01f));
			}
			
			if(EVENT_ID == 4000)//angry man
			{
				// Events 4000 to 4002 pick a new subject from the crew here, replacing the one
				// chosen when the event was drawn.
				EVENT_PIRATE_A = MyCrew[Random.Range(0, MyCrew.Count)];
				EVENT_PIRATE_NAME_A = Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].name;
				
				// Gold asked is 10 to 199; the bookworm's XP below is 400 to 2999.
				EVENT_DATA= Random.Range(10, 200);//gold worth
				StartCoroutine(Write("[ffff66] " + EVENT_PIRATE_NAME_A +   " had enough of the pointless sailing and is asking for " + EVENT_DATA + " gold![-]", 0.01f));
			}
			
			if(EVENT_ID == 4001)//bookworm
			{
				EVENT_PIRATE_A = MyCrew[Random.Range(0, MyCrew.Count)];
				EVENT_PIRATE_NAME_A = Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].name;
				
				EVENT_DATA= Random.Range(400, 3000);//xp worth
				StartCoroutine(Write("[ffff66] " + EVENT_PIRATE_NAME_A +   " got a fantastic idea![-]", 0.01f));
			}
			
			if(EVENT_ID == 4002)//dumbfool
			{
				EVENT_PIRATE_A = MyCrew[Random.Range(0, MyCrew.Count)];
				EVENT_PIRATE_NAME_A = Engine.instance.OurShipDATA.Crew[EVENT_PIRATE_A].name;
				
				StartCoroutine(Write("[ffff66] " + EVENT_PIRATE_NAME_A +   " got in an accident and is bleeding![-]", 0.01f));
			}
			
		}
		else
		{
			if(EVENT_ID == 10)
			{
				// Choices always go in labels 2 and 3, with label 1 empty; Answer's pirate branch
				// turns them into story 2 and 3, which the result step compares against.
				StartCoroutine(WriteQuestions(string.Empty,
				                              Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]) ,
				                              Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]) , 0.01f));
			}
			
			if(EVENT_ID == 11)
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]) ,
				                              Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]) , 0.01f));
			}

			if(EVENT_ID == 12)
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]) + " (Pay:" + ((int)(Engine.instance.OurShipDATA.Captain.STATS.AGE * 5f)) + ")" ,
				                              Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]) + " (More Enemies Spawn)", 0.01f));
			}
			
			if(EVENT_ID == 13)
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]) + " (Crew is poisoned)" ,
				                              string.Empty, 0.01f));
			}

			if(EVENT_ID == 14)
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]) + " (2 Skeletons Spawned)" ,
				                              string.Empty, 0.01f));
			}
			
			if(EVENT_ID == 15)
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              Language.GetTranslation(Engine.instance.LIBRARY.AgreeMessages[ Random.Range(0, Engine.instance.LIBRARY.AgreeMessages.Count) ]) + " (Accuire 1 Cow)" ,
				                              Language.GetTranslation(Engine.instance.LIBRARY.NegativeMessages[ Random.Range(0, Engine.instance.LIBRARY.NegativeMessages.Count) ]) , 0.01f));
			}
			
			/* normals */
			if(EVENT_ID == 0 || EVENT_ID == 1)
			{
				// Both crew events show the same two choices, though event 1 applies EVENT_DATA as
				// a salary raise when accepted.
				StartCoroutine(WriteQuestions(string.Empty,
				                              "Give " + EVENT_DATA + " Gold" ,
				                              "Refuse" , 0.01f));
			}
			/* normals */
			
			if(EVENT_ID == 1000)//hostile encouter bonus
			{
				string t1a = Language.GetTranslation("Escape");
				string t1b = Language.GetTranslation("Chance");
				
				// Shows the flee chance rolled in the prompt step, for example "Escape (60%
				// Chance)" with both words translated.
				StartCoroutine(WriteQuestions(string.Empty,
				                              Language.GetTranslation("Engage them!") ,
				                              string.Format("{0} (", t1a) + EVENT_DATA + string.Format("% {0})", t1b) , 0.01f));
			}
			
			if(EVENT_ID == 2000)//finding bananas
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              "Take Bananas!",
				                              string.Empty, 0.01f));
			}
			
			if(EVENT_ID == 2001)//finding campfire
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              "Cook Raw Meat!",
				                              "Forget it", 0.01f));
			}
			
			if(EVENT_ID == 3000)//pirate attack offer to spare
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              "Pay Gold!",
				                              "Fight to death!", 0.01f));
			}
			
			if(EVENT_ID == 4000)//angry man
			{
				
				StartCoroutine(WriteQuestions(string.Empty,
				                              "Pay",
				                              "Refuse (" + EVENT_PIRATE_NAME_A + " will attack you)!", 0.01f));
			}
			
			if(EVENT_ID == 4001)//bookworm 
			{
				
				StartCoroutine(WriteQuestions(string.Empty,
				                              "Reward: +" + EVENT_DATA + " XP",
				                              "Reward: +2 TP", 0.01f));
			}
			
			if(EVENT_ID == 4002)//dumbfool
			{
				
				StartCoroutine(WriteQuestions(string.Empty,
				                              "Okay",
				                              string.Empty, 0.01f));
			}
		}
	}
	
	//1000s hostile || 2000s standard || 3000s rare || 4000s funny
	public IEnumerator PirateStory(int enc) 
	{
		StartCoroutine(Write(string.Empty, 0.01f));
		ClearQuestions();
		
		// Must be set before any choice appears so Answer sends clicks to the pirate branch that
		// sets story.
		storymode = "pirate";
		
		//needed
		for (int i = 0; i < STATE.instance.StoryAnchors.Count; i++)
		{
			STATE.instance.StoryAnchors[i].transform.localPosition = new Vector3(0, STATE.instance.StoryAnchors[i].transform.localPosition.y,
																				 STATE.instance.StoryAnchors[i].transform.localPosition.z);
			
		}
		
		if(enc >= 1000 && enc < 2000)//hostile encouter bonus
		{
			STATE.instance.FaderTweener.duration = 0.2f;
			STATE.instance.FaderTweener.from = 0f;
			STATE.instance.FaderTweener.to = 1f;
			STATE.instance.FaderTweener.Play(true);
			
			tweener.transform.localPosition = new Vector3(tweener.transform.localPosition.x, 0.2827812f, -4f);
			
			yield return new WaitForSeconds(0.2f);
		}
		else
		{
			STATE.instance.FaderTweener.duration = 0.2f;
			STATE.instance.FaderTweener.from = 0f;
			STATE.instance.FaderTweener.to = 0.7f;
			STATE.instance.FaderTweener.Play(true);
			
			tweener.transform.localPosition = new Vector3(tweener.transform.localPosition.x, 0.2827812f, -4f);
			
			yield return new WaitForSeconds(0.2f);
		}
		
		stage = 0;
		
		writing = false;
		
		writingquestions = false;
		
		bool writestory = true;
		
		story = 0;
		
		SkipClose = false;
		
		if(writestory)
		{
			if(enc == -1)
				EVENT_ID = -1;
			else
			{
				if(enc == 1000)
				{
					// Random.Range(1000, 1000) with equal int bounds returns 1000, so the id stays
					// 1000.
					enc = Random.Range(1000, 1000);
				}
				
				EVENT_ID = enc;
			}
				
			
			PirateStoryLogic(false, story);

			while(writing)
			{
				yield return new WaitForSeconds(0.01f);
			}
			
			yield return new WaitForSeconds(0.25f);
			
			PirateStoryLogic(true, story);
			
			// story is 0 until Answer records a choice; the same field then carries that answer
			// into the result step.
			while(story == 0)
			{
				yield return new WaitForSeconds(0.01f);
			}
			
			yield return new WaitForSeconds(0.25f);
			
			PirateStoryLogic(false, story);
			while(writing)
			{
				yield return new WaitForSeconds(0.01f);
			}
			
			yield return new WaitForSeconds(0.25f);
			
			// Skipped when engaging a hostile ship, so the encounter takes over without the Close
			// choice.
			if(!SkipClose)
			{
				StartCoroutine(WriteQuestions(string.Empty,
				                              Language.GetTranslation("Close"),
				                              string.Empty, 0.01f));
				
				// The Close button is label 2; clicking it makes Answer set story to 2 and then
				// back to 0, since the label reads "Close".
				while(story != 0)
				{
					yield return new WaitForSeconds(0.01f);
				}
				
				yield return new WaitForSeconds(0.25f);
			}
		}
		
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(Write(string.Empty, 0.01f));
		
		if(enc >= 1000 && enc < 2000)//hostile encouter bonus
		{
			STATE.instance.FaderTweener.duration = 0.2f;
			STATE.instance.FaderTweener.to = 0.7f;
			STATE.instance.FaderTweener.from = 0f;
			STATE.instance.FaderTweener.Play(false);
			
			tweener.transform.localPosition = new Vector3(tweener.transform.localPosition.x, -2.827812f, -4f);
		}
		else
		{
			STATE.instance.FaderTweener.duration = 0.2f;
			STATE.instance.FaderTweener.to = 0.7f;
			STATE.instance.FaderTweener.from = 0f;
			STATE.instance.FaderTweener.Play(false);
			
			tweener.transform.localPosition = new Vector3(tweener.transform.localPosition.x, -2.827812f, -4f);
		}

		for (int i = 0; i < STATE.instance.StoryAnchors.Count; i++)
		{
			STATE.instance.StoryAnchors[i].transform.localPosition = new Vector3(1000, STATE.instance.StoryAnchors[i].transform.localPosition.y,
																				 STATE.instance.StoryAnchors[i].transform.localPosition.z);
			
		}
	}
	
	/// <summary>
	/// Replaces the player's ship with the defeated one. Behind a full fade it removes grapples and
	/// ropes, turns some of the old ship's tiles into tile items, and destroys the old ship's
	/// pieces. It then rebuilds each piece of the captured ship as a new tile on the player ship,
	/// clears the captured pieces and chests, rebuilds the ship's grid, reloads ShipItems, moves
	/// the crew aboard and centres the camera before fading back.
	/// </summary>
	public IEnumerator CaptureShip()
	{
		STATE.instance.FaderTweener.from = 0f;
		STATE.instance.FaderTweener.to = 1f;
		STATE.instance.FaderTweener.Play(true);
		
		yield return new WaitForSeconds(1f);
		
		for (int i = 0; i < Engine.instance.Grapples.Count; i++)
		{
			StartCoroutine( Engine.instance.Grapples[i].KillOf(true) );
		}
		
		// Cleared after the KillOf coroutines are started, so each grapple already has its
		// clean-up running.
		Engine.instance.Grapples.Clear();

		/* rope destroy */
		Object[] ropes = GameObject.FindObjectsOfType(typeof(QuickRope2));
		foreach(Object rope in ropes)
		{
			GameObject.Destroy((rope as QuickRope2).gameObject);
		}

		/* reclaim valuable tiles and destroy original ship */
		foreach(ShipItemData shipItem in Engine.instance.OurShipDATA.ShipItems)
		{
			if (shipItem != null)
			{
				int type = shipItem.TILE_INDEX;
				
				if(type >= 0 && type < Engine.instance.Tiles.Count)
				{
					Tile tile = Engine.instance.Tiles[type];
					
					// A tile is returned to inventory only if its type is none of the excluded
					// ones and its DATA1 equals the placed item's DATA1.
					if(tile.TYPE != Tile.TileTypes.Wall &&
					   tile.TYPE != default(Tile.TileTypes) &&
					   tile.TYPE != Tile.TileTypes.Crap &&
					   tile.TYPE != Tile.TileTypes.Meal &&
					   tile.TYPE != Tile.TileTypes.Crap &&
					   tile.TYPE != Tile.TileTypes.MealDrink &&
					   tile.DATA1 == shipItem.DATA1)
					{
						// An existing item with this index gets one more; otherwise a new "tiles"
						// item with amount 1 is added, so each reclaimed piece adds exactly one.
						Item itm = Engine.instance.OurShipDATA.GetItem(type);
						if(itm != null)
						{
							itm.amount += 1;
						}
						else
						{
							itm = new Item();
							itm.index = type;
							itm.category = "tiles";
							itm.amount = 1;
							Engine.instance.OurShipDATA.ITEMS.Add(itm);
						}
						
						string tileName = Language.GetTranslation(tile.NAME);
						string tileOrigin = Language.GetTranslation("from old ship");
						
						Simulation.instance.AddAccuire(string.Format("+[ff7777] + 1 [-] {0} ({1})", tileName, tileOrigin));
						
						Debug.Log(string.Format("+[ff7777] + 1 [-] {0} (from old ship)", tileName));
					}
				}
			}
		}
		
		for (int i = 0; i < Engine.instance.OurShipDATA.ShipItems.Length; i++)
		{
			if (Engine.instance.OurShipDATA.ShipItems[i] != null)
				Destroy(Engine.instance.OurShipDATA.ShipItems[i].gameObject);
		}
		
		// Emptied after destroying the old pieces, so nothing reads the destroyed items before the
		// array is rebuilt at the end.
		Engine.instance.OurShipDATA.ShipItems = new ShipItemData[0];
		
		yield return new WaitForSeconds(0.1f);

		// Starts at 0 and only decreases, so it ends as the smallest negative first coordinate
		// among the pieces, or 0 if none is negative; it is only logged.
		float offset = 0f;
		for (int i = 0; i < ShipLibrary.instance.ITEMS.Count; i++)
		{

			if(ShipLibrary.instance.ITEMS[i] != null)
			{
				if(ShipLibrary.instance.ITEMS[i].name != "crap")
				{
					string[] spl = ShipLibrary.instance.ITEMS[i].name.Split(new char[]{'_'});
					if( int.Parse(spl[0]) < offset)
					{
						offset = (float)int.Parse(spl[0]);
					}
				}
			}
		}
		Debug.Log("offset " + offset);
		for (int i = 0; i < ShipLibrary.instance.ITEMS.Count; i++)
		{
			// Each piece is placed with the player ship's parent and the piece's parent reset to
			// zero position and rotation, so the computed position lines up with the ship's own
			// grid.
			Engine.instance.OurShipDATA.parent.transform.position = Vector3.zero;
			Engine.instance.OurShipDATA.parent.transform.localPosition = Vector3.zero;
			Engine.instance.OurShipDATA.parent.transform.eulerAngles = Vector3.zero;
			
			if(ShipLibrary.instance.ITEMS[i] != null)
			{
				if(ShipLibrary.instance.ITEMS[i].name != "crap")
				{
					ShipLibrary.instance.ITEMS[i].transform.parent.transform.position = Vector3.zero;
					ShipLibrary.instance.ITEMS[i].transform.parent.transform.localPosition = Vector3.zero;
					ShipLibrary.instance.ITEMS[i].transform.parent.transform.eulerAngles = Vector3.zero;
					
					string[] spl = ShipLibrary.instance.ITEMS[i].name.Split(new char[]{'_'});
					// Piece names hold "x_y_z"; x is mirrored and shifted 15: "3_1_-2" becomes
					// (-18, 1, -2). The new tile is renamed to the same pattern with the new
					// numbers.
					Vector3 pos = new Vector3((float)-int.Parse(spl[0]) - 15,
					                          (float) int.Parse(spl[1]),
					                          (float) int.Parse(spl[2]));
					
					GameObject _new = Engine.instance.ConstructTile(pos, ShipLibrary.instance.ITEMS[i].TILE_INDEX, false, true);
					
					_new.transform.localRotation = ShipLibrary.instance.ITEMS[i].transform.localRotation;
					
					_new.transform.name = pos.x +"_"+ pos.y +"_"+ pos.z;
					
					// These tile indexes get an extra 180 degree turn about their own up axis
					// after the copied rotation.
					if(ShipLibrary.instance.ITEMS[i].TILE_INDEX == 5 ||
					   ShipLibrary.instance.ITEMS[i].TILE_INDEX == 71 ||
					   ShipLibrary.instance.ITEMS[i].TILE_INDEX == 73 ||
					   ShipLibrary.instance.ITEMS[i].TILE_INDEX == 75 ||
					   ShipLibrary.instance.ITEMS[i].TILE_INDEX == 17 ||
					   ShipLibrary.instance.ITEMS[i].TILE_INDEX == 18 ||
					   ShipLibrary.instance.ITEMS[i].TILE_INDEX == 33 ||
					   ShipLibrary.instance.ITEMS[i].TILE_INDEX == 77)
					{
						_new.transform.Rotate(new Vector3(0, 1f, 0), 180f, Space.Self);
					}
				}
			}

		}
		
		
		// Called after the new tiles exist and before the captured pieces are destroyed.
		Engine.instance.OnEnemyShipCaptured();

		yield return new WaitForSeconds(0.1f);
		
		//destroy all temp ship items
		for (int i = 0; i < ShipLibrary.instance.ITEMS.Count; i++)
		{
			if(ShipLibrary.instance.ITEMS[i] != null)
			{
				Destroy(ShipLibrary.instance.ITEMS[i].gameObject);
				// Destroys both the object and the component, then empties the slot before the
				// list itself is cleared.
				Destroy(ShipLibrary.instance.ITEMS[i]);
				ShipLibrary.instance.ITEMS[i] = null;
			}
		}
		ShipLibrary.instance.ITEMS.Clear();
		

		GameObject[] obs = GameObject.FindGameObjectsWithTag("chest");
		
		for (int i = 0; i < obs.Length; i++)
		{
			GameObject.Destroy(obs[i]);
		}
		
		GridGraphManager.instance.RecalculatePlayerShipGridGraph(true);
		
		
		
		/* get new ship items */
		Engine.instance.OurShipDATA.ShipItems = Engine.instance.OurShipDATA.GetComponentsInChildren<ShipItemData>();
		
		/* teleports crew */
		Engine.instance.TeleportCrewToShip(true);

		yield return new WaitForSeconds(0.1f);

		Engine.instance.CenterCameraOnCaptain();
		
		yield return new WaitForSeconds(1f);
		
		STATE.instance.FaderTweener.from = 0f;
		STATE.instance.FaderTweener.to = 1f;
		STATE.instance.FaderTweener.Play(false);
		
		ShipLibrary.instance.ITEMS_ARRAY = new ShipItemData[0];
	}
	
	/// <summary>
	/// Waits one second, then starts CreateShip, which makes the ship and reports it after its own
	/// 1.5 second wait. The enc argument is not used.
	/// </summary>
	public IEnumerator StartEncounter(int enc)
	{
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(CreateShip());
	}
	
	/// <summary>
	/// Types word into the main label and keeps writing true until it ends; if the label is
	/// disabled it only clears the flag. The label is emptied, then after one second each character
	/// is added. When delay is exactly 0.01 (or Space was pressed that frame) there is no
	/// per-character wait or click: the label starts tiny and the whole text appears in one pass,
	/// after which the scale tween pops it in. Other delays type one character per delay with a
	/// click: "Hi" at 0.05 takes two clicks and 0.1 seconds after the first second.
	/// </summary>
	internal IEnumerator Write (string word, float delay) 
	{
		if(label.enabled)
		{
			writing = true;
			
			label.text = string.Empty;
			// Input.GetKeyDown is true only in the frame Space goes down, so this check is made
			// once at the start and once at the end.
			if (Input.GetKeyDown(KeyCode.Space) || delay == 0.01f)
			{
				label.transform.localScale = new Vector3(0.001f, 0.001f, 1f);
			}
			
			yield return new WaitForSeconds(1f);
			
			
			for (int i = 0; i < word.Length; i++) 
			{
				label.text += word[i];
				// Checked on every character, so pressing Space part way makes the rest of the
				// text appear in that frame without clicks.
				if (!Input.GetKeyDown(KeyCode.Space) && delay != 0.01f)
				{
					SFX.instance.PlaySound2("click", false, Vector3.zero, 3f);
					yield return new WaitForSeconds(delay);
				}
				
			}
			
			if (Input.GetKeyDown(KeyCode.Space) || delay == 0.01f)
			{
				GameObject ob = label.gameObject;
				ob.GetComponent<TweenScale>().Reset();
				ob.GetComponent<TweenScale>().Play(true);
				
				// The chime after the pop is skipped for the empty text used to clear the label
				// and while a menu is open.
				if(word != string.Empty)
					if(!Simulation.instance.menu)
						SFX.instance.PlaySound2("story", false, Vector3.zero, Random.Range(0.9f, 1.1f));
			}
		}
		
		writing = false;

	}
	
	/// <summary>
	/// Empties the three choice labels; Answer then ignores clicks on all of them until new choices
	/// are written.
	/// </summary>
	internal void ClearQuestions()
	{
		answer1.text = string.Empty;
		answer2.text = string.Empty;
		answer3.text = string.Empty;
	}
	
	/// <summary>
	/// Fills the three choice labels one after another using the same timing rules as Write, where
	/// a delay of exactly 0.01 fills each label in one pass. A label whose text is empty stays
	/// blank and gets no tween or sound; each filled label after the first starts 0.1 seconds after
	/// the previous one. writingquestions stays true throughout, so Answer ignores clicks until
	/// every choice is complete.
	/// </summary>
	IEnumerator WriteQuestions (string word, string word2, string word3, float delay) 
	{
		/* if we want to forceclose even when choice is set */
		writingquestions = true;
		
		answer1.text = string.Empty;
		answer2.text = string.Empty;
		answer3.text = string.Empty;

		if(word != string.Empty)
		{
			answer1.GetComponent<TweenScale>().Reset();
			answer1.GetComponent<TweenScale>().Play(true);
			
			SFX.instance.PlaySound2("story", false, Vector3.zero, Random.Range(0.9f, 1.1f));
		}
		
		for (int i = 0; i < word.Length; i++) 
		{
			answer1.text += word[i];
			if (!Input.GetKeyDown(KeyCode.Space) && delay != 0.01f)
			{
				SFX.instance.PlaySound2("click", false, Vector3.zero, 4f);
				yield return new WaitForSeconds(delay);
			}
			
		}
		if(word2 != string.Empty)
		{
			yield return new WaitForSeconds(0.1f);
			
			answer2.GetComponent<TweenScale>().Reset();
			answer2.GetComponent<TweenScale>().Play(true);
			
			SFX.instance.PlaySound2("story", false, Vector3.zero, Random.Range(0.9f, 1.1f));
		}
		
		for (int i = 0; i < word2.Length; i++) 
		{
			answer2.text += word2[i];
			if (!Input.GetKeyDown(KeyCode.Space) && delay != 0.01f)
			{
				SFX.instance.PlaySound2("click", false, Vector3.zero, 4f);
				yield return new WaitForSeconds(delay);
			}
			
		}
		if(word3 != string.Empty)
		{
			yield return new WaitForSeconds(0.1f);
			
			answer3.GetComponent<TweenScale>().Reset();
			answer3.GetComponent<TweenScale>().Play(true);
			
			SFX.instance.PlaySound2("story", false, Vector3.zero, Random.Range(0.9f, 1.1f));
		}
		
		for (int i = 0; i < word3.Length; i++) 
		{
			answer3.text += word3[i];
			if (!Input.GetKeyDown(KeyCode.Space) && delay != 0.01f)
			{
				SFX.instance.PlaySound2("click", false, Vector3.zero, 4f);
				yield return new WaitForSeconds(delay);
			}
			
		}
		
		// Cleared only after the last label, so a click on the first choice is ignored while later
		// ones are still typing.
		writingquestions = false;
	}
}
