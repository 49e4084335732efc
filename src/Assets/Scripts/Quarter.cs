/*
 * Queues popup notices as three parallel lists of header, text and key, and shows them one at a
 * time. AddMessage appends a notice unless its key is already queued. Whenever delay has passed,
 * Update pops the front entry. If the header is a crew member's name, "ARENA" or "INFO", it shows
 * the notice for 8 s with a tween and a ping 1.5 s later; otherwise it discards the notice and
 * checks again after 0.1 s.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Quarter : MonoBehaviour {

	public static Quarter instance;
	
	public UILabel header;
	public UILabel text;
	
	internal float delay;
	
	public TweenPosition scale;
	
	internal List<string> Header = new List<string>();
	internal List<string> Messages = new List<string>();
	internal List<string> Keys = new List<string>();
	
	void Start()
	{
		instance = this;
	}
	
	internal void AddMessage(string _pir, string _text, string _key)
	{
		// Only entries still waiting are checked, so a key can be queued again once its message
		// has been removed.
		for (int i = 0; i < Keys.Count; i++) {
			if(Keys[i]==_key)
				return;
		}
		Header.Add(_pir);
		Messages.Add(_text);	
		Keys.Add(_key);
	}
	
	void Update()
	{
		if (delay < Time.time)
		{
			if (Header.Count > 0){
				bool check = false;
				for (int i = 0; i < Engine.instance.OurShipDATA.Crew.size; i++) {
					if(Engine.instance.OurShipDATA.Crew[i].name==Header[0])
					{
						check = true;
						break;
					}
				}
				if(Header[0]=="ARENA" || Header[0]=="INFO")
					check = true;
				if(check)
				{
				header.text = Header[0];
				text.text = Messages[0];
				delay = Time.time + 8;
				
				scale.Reset();
				scale.Play(true);
				StartCoroutine(SfxDelay(1.5f));
				}else{
				header.text = string.Empty;
				text.text = string.Empty;
					delay = Time.time + 0.1f;}
				// The three lists are trimmed together, so index 0 keeps matching across them.
				Header.RemoveAt(0);
				Messages.RemoveAt(0);
				Keys.RemoveAt(0);
			}
			else
			{
				delay = Time.time + 0.1f;
				header.text = string.Empty;
				text.text = string.Empty;
			}
		}
	}
	
	IEnumerator SfxDelay(float ddd)
	{
		yield return new WaitForSeconds(ddd);
		SFX.instance.PlaySound2("ping",false,Vector3.zero,Random.Range(0.9f,1.1f));
	}
}
