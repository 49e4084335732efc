/*
 * Draws one line per handler from a pirate to its target, or to the end of its path when it has no
 * target. The line is removed when the pirate is on a hook, has neither a target nor a path, or
 * stands within 2 units of its target. Kill lets the owner remove the line directly.
 */
using UnityEngine;

public class TargetLineHandler {

	internal LineRenderer targetline;

	internal void Update(Brain brain){

		if(brain.pirate.STATS.OnHook != null){
			if(targetline!=null){
				// Unity's overloaded null check makes the destroyed renderer read as null
				// afterwards, so the next draw creates a fresh one.
				Object.Destroy(targetline.gameObject);
			}
			return;
		}


		if(brain.pirate.STATS.TARGET != null){
			DrawTargetLine(brain.pirate);
		}
		else{
			if(brain.pirate.path != null){
				DrawTargetLine(brain.pirate);
			}
			else{
				if(targetline!=null){
					Object.Destroy(targetline.gameObject);
				}
			}
		}

	}

	private void DrawTargetLine(Pirate pirate){


		if(pirate.STATS.TARGET == null && pirate.path != null){
			if(targetline==null){
				targetline = new GameObject().AddComponent<LineRenderer>();
				targetline.gameObject.AddComponent<DestroyAfterSomeTime>();
				targetline.material = Engine.instance.TargetLineMaterial;
			}

			if(pirate.path != null){
				targetline.SetColors(Color.green,Color.blue);
				targetline.SetWidth(0.1f, 0.04f);
				targetline.SetPosition(0, pirate.prefab.transform.position + new Vector3(0f,-0.3f,0.05f));
				// The line ends at the last waypoint of the path, so vectorPath must not be empty
				// here.
				targetline.SetPosition(1, pirate.path.vectorPath[pirate.path.vectorPath.Count-1] + new Vector3(0f,-0f,0.05f));
			}
		}
		else if(pirate.STATS.TARGET != null && pirate.STATS.TARGET.prefab != null && Vector3.Distance(pirate.prefab.transform.position,pirate.STATS.TARGET.prefab.transform.position) > 2f){
			if(targetline==null){
				targetline = new GameObject().AddComponent<LineRenderer>();
				targetline.material = Engine.instance.TargetLineMaterial;
			}

			// A green-to-red line marks a target, and a green-to-blue line marks a path.
			targetline.SetColors(Color.green,Color.red);
			targetline.SetWidth(0.1f, 0.04f);
			targetline.SetPosition(0, pirate.prefab.transform.position + new Vector3(0f,-0.3f,0.05f));
			targetline.SetPosition(1, pirate.STATS.TARGET.prefab.transform.position + new Vector3(0f,-0.3f,0.05f));
		}
		else{
			if(targetline!=null){
				Object.Destroy(targetline.gameObject);
			}
		}

	}

	internal void Kill(){
		if(targetline!=null){
			Object.Destroy(targetline.gameObject);
		}
	}


}
