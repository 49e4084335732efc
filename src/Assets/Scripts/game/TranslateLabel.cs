/*
 * Keeps a UILabel translated. With once set, it translates the text one time at Start. With
 * translateByKey set, it re-fetches by TranslateKey every frame. Otherwise it keeps the text
 * captured at Start and reapplies its translation every frame, so a language change shows up.
 */
using UnityEngine;

public class TranslateLabel : MonoBehaviour {
	
	public bool once = false;
	public bool translateByKey = false;
	public string TranslateKey;
	
	private string lang="";
	
	private UILabel lab;
	
	private string OriginalText = "";

	private string oldtext = "";
	
	// Use this for initialization
	void Start () {
		lab = gameObject.GetComponent<UILabel>();
		if(lab != null)
		{
			if(once)
			{
				lab.text = Language.GetTranslation(lab.text);
			}
			else
			{
				OriginalText = lab.text;
			}

		}
    }
	
	// Update is called once per frame
	void Update () {
		if(once)
		{
			return;
		}

		if(lab == null)
		{
			return;
		}
		
		if(translateByKey)
		{
			lab.text = Language.GetTranslationByKey(TranslateKey);
			return;
		}

        string ss = Language.GetTranslation(OriginalText);

        // Skips the write when the label already shows the current translation.
        if (ss == lab.text)
        {
            return;
        }

        if (lab != null)
        {
			lab.text = Language.GetTranslation(OriginalText);
		}
    }
}
