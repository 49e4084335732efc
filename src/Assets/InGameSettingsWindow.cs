/*
 * Backs the in-game options panel: Start reads each option from PlayerPrefs, applies it to the
 * camera effects, Engine flags, music player and QualitySettings, and sets the matching control.
 * The NGUI handlers below then apply each change at once and write it back under the same key.
 * Autosave, depth of field and vsync use UIFilledSprite fill amounts as on/off switches that their
 * handlers flip. Bloom and the volumes use real slider values. Keys read at load must match those
 * written by the handlers, or settings do not carry over to the next session.
 */
using UnityEngine;
using System;

public class InGameSettingsWindow : MonoBehaviour
{
    #region Properties

    // Language
    public UIButtonMessage LanguageButtonMessage;

    // Sliders.
    public UIFilledSprite AutosaveSlider;
    public UISlider BloomSlider;
    public UIFilledSprite DepthSlider;
    public UISlider MusicVolumeSlider;
    public UISlider SFXVolumeSlider;
    public UIFilledSprite VSyncSlider;
    public UISlider VoiceVolumeSlider;

    // Checkboxes.
    public UICheckbox VignetteCheckbox;
    public UICheckbox MotionBlurCheckbox;
    public UICheckbox SkipLogoCheckBox;

    #endregion
    #region Unity Methods

    void Start()
    {
        // Pointing the button message at this object lets the language button reach SetLanguage
        // here.
        LanguageButtonMessage.target = this.gameObject;
        LanguageButtonMessage.gameObject.GetComponent<UILabel>().text = Language.CurrentLanguage.ToString();

        Debug.Log("Ingame settings init things");
        this.InitSliders();
        this.InitCheckboxes();

    }

    public void SetLanguage()
    {
        // Advances to the next language and refreshes the button label so it shows the active one.
        Language.NextLanguage();
        LanguageButtonMessage.gameObject.GetComponent<UILabel>().text = Language.CurrentLanguage.ToString();
    }

    void InitCheckboxes()
    {
        // Vignette and motion blur default to on and skip-logo to off when no value is stored.
        int val = PlayerPrefs.GetInt("options_vignette", 1); // 1 true, 0 false
        if (val == 1)
        {
            Engine.instance.MainCamera.GetComponent<Vignetting>().enabled = true;
            VignetteCheckbox.isChecked = true;
        }
        else
        {
            Engine.instance.MainCamera.GetComponent<Vignetting>().enabled = false;
            VignetteCheckbox.isChecked = false;
        }
        val = PlayerPrefs.GetInt("options_motionBlur", 1); // 1 true, 0 false
        if (val == 1)
        {
            Engine.instance.MainCamera.GetComponent<MotionBlur>().enabled = true;
            MotionBlurCheckbox.isChecked = true;
        }
        else
        {
            Engine.instance.MainCamera.GetComponent<MotionBlur>().enabled = false;
            MotionBlurCheckbox.isChecked = false;
        }

        // Skip-logo only mirrors the stored value into the checkbox; nothing else is applied here.
        val = PlayerPrefs.GetInt("options_skipLogo", 0); // 1 true, 0 false
        if (val == 1)
        {
            Debug.Log("yes");
            SkipLogoCheckBox.isChecked = true;
        }
        else
        {
            Debug.Log("nope");
            SkipLogoCheckBox.isChecked = false;
        }
    }

    /**
     * Inits the sliders and their values from
     * the stored configuration values.
     */
    void InitSliders()
    {

        // Autosave
        float val = PlayerPrefs.GetFloat("options_autosave", 1f);
        // Any stored value of 1 or more counts as on, so the default of 1 turns autosave on when
        // nothing is stored.
        if (val >= 1f)
        {
            Engine.instance.UseAutosave = true;
        }
        else
        {
            Engine.instance.UseAutosave = false;
        }

        AutosaveSlider.fillAmount = val;

        // Bloom
        val = PlayerPrefs.GetFloat("options_bloom", 1f);
        if (val > 0)
        {
            Engine.instance.MainCamera.GetComponent<Bloom>().Enabling();
            // A stored value above zero enables bloom with intensity capped at 0.7, so a stored
            // 0.9 gives 0.7 while the slider still shows 0.9; OnBloomChanged applies values
            // without this cap.
            Engine.instance.MainCamera.GetComponent<Bloom>().bloomIntensity = Mathf.Clamp(val, 0f, 0.7f);
        }
        else
        {
            Engine.instance.MainCamera.GetComponent<Bloom>().Disabling();
        }
        BloomSlider.sliderValue = val;

        // Depth Of Field
        val = PlayerPrefs.GetFloat("options_depth", 1f);
        if (val >= 1)
        {
            Engine.instance.DEPTH = true;
            // When on, the depth-of-field component on Camera.main is also enabled if that camera
            // exists; the off branch only clears the Engine flag.
            if (Camera.main != null) { Camera.main.GetComponent<DepthOfField34>().enabled = true; }
        }
        else
        {
            Engine.instance.DEPTH = false;
        }
        DepthSlider.fillAmount = val;

        // Music Volume
        if (PlayerPrefs.HasKey("options_music"))
        {
            val = PlayerPrefs.GetFloat("options_music");
            Debug.Log("Music volume slider value from playerprefs: " + val);
        }
        else
        {
            // Music, SFX and voice volumes default to 1, and the default is written back so the
            // key exists afterwards.
            val = 1;
            Debug.Log("Setting default music volume: " + val);
            PlayerPrefs.SetFloat("options_music", val);
        }
        try
        {
            // Tells the music player to reread its volume; any exception from reaching it is
            // caught and only logged, so the panel still loads.
            MusicPlayer.instance.UpdateMusicVolumeNow = true;
            Debug.Log("Music Volume Chaged Event!");

        }
        catch
        {
            Debug.Log("Error setting music volume");
        }
        MusicVolumeSlider.sliderValue = val;

        // SFX Volume
        if (PlayerPrefs.HasKey("options_sfx"))
        {
            val = PlayerPrefs.GetFloat("options_sfx");
        }
        else
        {
            val = 1;
            PlayerPrefs.SetFloat("options_sfx", val);
        }
        SFXVolumeSlider.sliderValue = val;

        // Voice Volume
        if (PlayerPrefs.HasKey("options_voiceVolume"))
        {
            val = PlayerPrefs.GetFloat("options_voiceVolume", 1f);
        }
        else
        {
            val = 1f;
            PlayerPrefs.SetFloat("options_voiceVolume", val);
        }
        VoiceVolumeSlider.sliderValue = val;

        // VSync
        val = PlayerPrefs.GetFloat("options_vsync");
        if (val >= 1)
        {
            QualitySettings.vSyncCount = 2;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
        }
        VSyncSlider.fillAmount = val;
    }

    void Update()
    {
    }

    #endregion
    #region NGUI Event Methods

    public void OnSkipLogoCheckboxChanged(bool newValue)
    {
        Debug.Log("OnSkipLogoCheckboxChanged");
        Debug.Log(newValue);
        // Stored as 1 or 0 to match the int read in InitCheckboxes.
        PlayerPrefs.SetInt("options_skipLogo", newValue == true ? 1 : 0);
    }

    public void OnMotionBlurChanged(bool newValue)
    {
        Debug.Log("OnMotionBlurChanged");

        if (newValue == true)
        {
            Engine.instance.MainCamera.GetComponent<MotionBlur>().enabled = true;
        }
        else
        {
            Engine.instance.MainCamera.GetComponent<MotionBlur>().enabled = false;
        }
        PlayerPrefs.SetInt("options_motionBlur", newValue == true ? 1 : 0);
    }

    public void OnVignetteCheckboxChanged(bool newValue)
    {
        Debug.Log("OnVignetteCheckboxChanged");
        if (newValue == true)
        {
            Engine.instance.MainCamera.GetComponent<Vignetting>().enabled = true;
        }
        else
        {
            Engine.instance.MainCamera.GetComponent<Vignetting>().enabled = false;
        }
        PlayerPrefs.SetInt("options_vignette", newValue == true ? 1 : 0);
    }

    public void OnAutosaveChanged(Transform tr)
    {

        // Each click flips the switch: a full fill (on) becomes 0 and disables autosave, and
        // anything less becomes 1 and enables it; the fill amount itself is what gets stored.
        if (AutosaveSlider.fillAmount >= 1f)
        {
            Engine.instance.UseAutosave = false;
            AutosaveSlider.fillAmount = 0f;
        }
        else
        {
            AutosaveSlider.fillAmount = 1f;
            Engine.instance.UseAutosave = true;
        }
        Debug.Log("auto save");
        PlayerPrefs.SetFloat("options_autosave", AutosaveSlider.fillAmount);
    }

    public void OnBloomChanged(float newValue)
    {

        // Zero turns bloom off; any higher value becomes the intensity directly, and the same raw
        // value is stored for the next load.
        if (newValue > 0f)
        {
            Engine.instance.MainCamera.GetComponent<Bloom>().Enabling();
            Engine.instance.MainCamera.GetComponent<Bloom>().bloomIntensity = newValue;
        }
        else
        {
            Camera.mainCamera.GetComponent<Bloom>().Disabling();
        }
        PlayerPrefs.SetFloat("options_bloom", newValue);
    }

    public void OnDepthChanged(Transform tr)
    {
        // Same flip as autosave: a full fill means depth of field was on, so this click turns it
        // off.
        if (DepthSlider.fillAmount >= 1f)
        {
            Engine.instance.DEPTH = false;
            DepthSlider.fillAmount = 0f;
        }
        else
        {
            Engine.instance.DEPTH = true;
            DepthSlider.fillAmount = 1f;
        }
        PlayerPrefs.SetFloat("options_depth", DepthSlider.fillAmount);
    }

    public void OnMusicVolumeChanged(float newValue)
    {
        PlayerPrefs.SetFloat("options_music", newValue);
        Debug.Log("Music volume changed! " + newValue);
        try
        {
            // The volume is persisted first, then the music player is flagged to pick it up;
            // failing to reach it is ignored.
            MusicPlayer.instance.UpdateMusicVolumeNow = true;
            Debug.Log("Music Volume Chaged Event!");
        }
        catch
        {
        }

    }

    public void OnSFXVolumeChanged(float newValue)
    {
        // SFX volume is only persisted; no sound component is updated here.
        PlayerPrefs.SetFloat("options_sfx", newValue);
    }

    public void OnVoiceVolumeChanged(float newValue)
    {
        PlayerPrefs.SetFloat("options_voiceVolume", newValue);
        Debug.Log("OnVoiceVolumeChanged");
    }

    public void OnVSyncChanged(Transform tr)
    {
        if (VSyncSlider.fillAmount >= 1f)
        {
            VSyncSlider.fillAmount = 0f;
            QualitySettings.vSyncCount = 0;
        }
        else
        {
            // The on state stores a fill of 2, which still reads as on because loading and the
            // next toggle both test for 1 or more.
            VSyncSlider.fillAmount = 2f;
            QualitySettings.vSyncCount = 2;
        }
        PlayerPrefs.SetFloat("options_vsync", VSyncSlider.fillAmount);
    }

    #endregion

    public void OnOpenSaveFolderClicked()
    {
        // Opens a fixed subfolder of the user's roaming application-data folder in the system file
        // browser.
        string appDataFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        string assemblyPath = System.IO.Path.Combine(appDataFolder, "PixelPiracy");
        OpenInFileBrowser.Open(assemblyPath);
    }
}
