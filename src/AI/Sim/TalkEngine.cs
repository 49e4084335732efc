/*
 * Makes a pirate speak a random translated neutral phrase whenever its TalkDelay has passed and
 * its prefab entry has Talk set.
 */
using UnityEngine;

public class TalkEngine  {

	internal void Update(Pirate pi){
		
		if(pi.STATS.TalkDelay < Time.time && Engine.instance.Pirates[pi.prefab_index].Talk == true){
		
			SayRandom(pi);
		}
	
	}
	
	private void SayRandom(Pirate pi){

		string random_phrase = Engine.instance.LIBRARY.friend_neutral[Random.Range(0,Engine.instance.LIBRARY.friend_neutral.Count)];
		random_phrase = Language.GetTranslation(random_phrase);
		
		pi.Talk2( random_phrase,9f,15f); // Language
	
	
	}
	

}
