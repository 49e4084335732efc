/*
 * Binds a UI slider to one stored option, chosen by its tag field, and applies that option to the
 * game each frame. Start seeds defaults for every option key and loads the slider from "options_"
 * plus the tag. Update applies the value to bloom, vsync, depth of field, music or autosave, then
 * writes it back to PlayerPrefs.
 */
using UnityEngine;

public class SliderController : MonoBehaviour
{
	/// <summary>
	/// Selects which "options_" key this slider reads and writes and which setting it drives.
	/// </summary>
	public string tag;

	private UISlider slider;

	private void Start ()
	{
		this.slider = base.GetComponent<UISlider> ();
		// Seeding every key here means the GetFloat below returns these defaults the first time
		// any slider starts.
		if (!PlayerPrefs.HasKey ("options_music")) {
			PlayerPrefs.SetFloat ("options_music", 1f);
		}
		if (!PlayerPrefs.HasKey ("options_sfx")) {
			PlayerPrefs.SetFloat ("options_sfx", 1f);
		}
		if (!PlayerPrefs.HasKey ("options_vsync")) {
			PlayerPrefs.SetFloat ("options_vsync", 0f);
		}
		if (!PlayerPrefs.HasKey ("options_bloom")) {
			PlayerPrefs.SetFloat ("options_bloom", 0.5f);
		}
		if (!PlayerPrefs.HasKey ("options_depth")) {
			PlayerPrefs.SetFloat ("options_depth", 1f);
		}
		if (!PlayerPrefs.HasKey ("options_autosave")) {
			PlayerPrefs.SetFloat ("options_autosave", 1f);
		}
		this.slider.sliderValue = PlayerPrefs.GetFloat ("options_" + this.tag);
	}

	private void Update ()
	{
		this.slider = base.GetComponent<UISlider> ();
		if (this.tag == "bloom" && Camera.mainCamera != null) {
			// Any positive value turns bloom on and uses that value as its intensity; 0 turns it
			// off.
			if (this.slider.sliderValue > 0f) {
				Engine.instance.MainCamera.GetComponent<Bloom> ().Enabling ();
				Engine.instance.MainCamera.GetComponent<Bloom> ().bloomIntensity = this.slider.sliderValue;
			} else {
				Camera.mainCamera.GetComponent<Bloom> ().Disabling ();
			}
		} else {
			if (this.tag == "vsync") {
				// Values at or above 1 count as on, and on sets vSyncCount to 2.
				if (this.slider.sliderValue >= 1f) {
					QualitySettings.vSyncCount = 2;
				} else {
					QualitySettings.vSyncCount = 0;
				}
			} else {
				if (this.tag == "depth") {
					if (this.slider.sliderValue >= 1f) {
						Engine.instance.DEPTH = true;
					} else {
						Engine.instance.DEPTH = false;
					}
					if (Camera.mainCamera != null) {
						if (!Engine.instance.DEPTH) {
							Camera.mainCamera.GetComponent<DepthOfField34> ().enabled = false;
						} else {
							Camera.mainCamera.GetComponent<DepthOfField34> ().enabled = true;
						}
					}
				}
			}
		}
		if (this.tag == "music") {
			try {
				// This runs before the write-back at the end of Update, so the stored value still
				// holds last frame's slider position and any difference marks a change; an
				// exception here is swallowed.
				float @float = PlayerPrefs.GetFloat ("options_" + this.tag, this.slider.sliderValue);
				if (@float != this.slider.sliderValue) {
					MusicPlayer.instance.UpdateMusicVolumeNow = true;
					Debug.Log ("Music Volume Chaged Event!");
				}
			} catch {
			}
		}
		if (this.tag == "autosave") {
			if (this.slider.sliderValue >= 1f) {
				Engine.instance.UseAutosave = true;
			} else {
				Engine.instance.UseAutosave = false;
			}
		}
		// The value is saved every frame, and that saved value is what the music comparison reads
		// on the next frame.
		PlayerPrefs.SetFloat ("options_" + this.tag, this.slider.sliderValue);
	}
}
