/*
 * Keeps a pool of AudioSources for music and ambience. reff reuses an idle source or creates a new
 * one up to MaxSourcesAllowed, and PlayMusic configures and starts it, storing the file's base
 * volume in vol so that later refreshes can multiply it by the music option. Sources are found by
 * clip name. Fading sources are renamed "-" so that the volume refresh in Update leaves them
 * alone. Every frame, Update matches pitch to Time.timeScale. Every 0.25 s it moves this object to
 * the camera's look point and refreshes loop volumes, and it optionally calls UpdateMusic, which
 * picks battle, sailing, tavern, night or island music.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicPlayer : MonoBehaviour {

    /// <summary>
    /// Set in Start, so calls through instance need Start to have run first; UpdateMusic also plays
    /// music through it.
    /// </summary>
    public static MusicPlayer instance;

    /// <summary>
    /// Once this many sources exist and all are playing, reff returns -1 and the new request is
    /// dropped.
    /// </summary>
    public int MaxSourcesAllowed = 10;
    /// <summary>
    /// sources, pitch and vol are parallel lists sharing one index; reff appends to all three
    /// together, and pitch entries start at 1.
    /// </summary>
    internal List<AudioSource> sources = new List<AudioSource>();
    internal List<float> pitch = new List<float>();
    internal List<float> vol = new List<float>();
    private Camera cam;


    public GameObject SoundSourceFileTemplate;
    public List<SoundFile> IslandMusic = new List<SoundFile>();
    public List<SoundFile> Shanties = new List<SoundFile>();
    public List<SoundFile> BattleMusic = new List<SoundFile>();
    public List<SoundFile> TavernMusic = new List<SoundFile>();
    public List<SoundFile> NightAmbience = new List<SoundFile>();
    public List<SoundFile> ShipSailMusic = new List<SoundFile>();
    public List<SoundFile> Ambients = new List<SoundFile>();
    public List<SoundFile> OceanSounds = new List<SoundFile>();
    public SoundFile MainTheme;
    public SoundFile DeathMusic;

    /// <summary>
    /// UpdateMusic ticks this with deltaTime and chooses the music each time Tick reports true.
    /// </summary>
    Timer UpdateMusicTimer = new Timer(1f, true);
    /// <summary>
    /// When its Tick reports true, UpdateMusic sets CanPlayShanty.
    /// </summary>
    Timer SeaShantyCooldown = new Timer(600f, false);
    bool CanPlayShanty = false;

    bool ingame = false;
    float delay = 0;
    Vector3 CENTER;

    public bool UpdateMusicVolumeNow = false;

    public bool AutoUpdateMusic = true;

    /// <summary>
    /// When false, PlayMusic returns without playing anything.
    /// </summary>
    internal bool soundenabled = true;

    // Use this for initialization
    void Start() {
        instance = this;
    }

    /// <summary>
    /// Until this is called, cam is null and Update skips the camera raycast.
    /// </summary>
    public void InitializeCameraReference() {
        this.cam = Camera.mainCamera;
        this.ingame = true;
    }

    /// <summary>
    /// Returns the first source that is not playing. If every source is busy and the pool is full,
    /// it returns -1; otherwise it instantiates the template, adds an AudioSource, and appends
    /// pitch and vol entries of 1. The new source is idle, so it is returned again until something
    /// plays on it.
    /// </summary>
    public int reff() {
        for(int i = 0; i < sources.Count; i++) {
            if(!sources[i].isPlaying) {
                return i;
            }
        }
        if(sources.Count >= MaxSourcesAllowed) {
            return -1;
        }
        GameObject go2 = Instantiate(SoundSourceFileTemplate) as GameObject;
        AudioSource a = go2.AddComponent<AudioSource>();
        sources.Add(a);
        pitch.Add(1);
        vol.Add(1);
        return sources.Count - 1;
    }

    /// <summary>
    /// Only the first source whose clip has this name is checked, even if a later source with the
    /// same clip is playing.
    /// </summary>
    public bool IsPlaying(string _name) {
        for(int i = 0; i < sources.Count; i++) {
            if(sources[i].clip.name == _name) {
                return sources[i].isPlaying;
            }
        }
        return false;
    }

    /// <summary>
    /// Reports only the first looping, playing source, and returns an empty string when there is
    /// none.
    /// </summary>
    public string GetLoopSong() {
        for(int i = 0; i < sources.Count; i++) {
            if(sources[i].loop == true && sources[i].isPlaying == true) {
                return sources[i].clip.name;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Every source with this clip name is faded, whereas FadeClipTo acts only on the first match.
    /// </summary>
    public void StopClip(string _name) {
        for(int i = 0; i < sources.Count; i++) {
            if(sources[i].clip.name == _name) {
                this.StartCoroutine(FadeOut(sources[i]));
            }
        }
    }

    /// <summary>
    /// val is a fraction of the file's base volume, so val 0.5 with a vol of 0.8 targets 0.4. With
    /// fast set the volume changes at once; otherwise FadeTo steps toward it.
    /// </summary>
    public void FadeClipTo(string _name, float val, bool fast) {
        for(int i = 0; i < sources.Count; i++) {
            if(sources[i].clip.name == _name) {
                if(fast) {
                    sources[i].volume = val * vol[i];
                    return;
                } else {
                    StartCoroutine(FadeTo(sources[i], val * vol[i]));
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Fades every looping source, so non-looping clips such as death music keep playing.
    /// </summary>
    public void StopClipLoop() {
        for(int i = 0; i < sources.Count; i++) {
            if(sources[i].loop) {
                this.StartCoroutine(FadeOut(sources[i]));
            }
        }
    }

    /// <summary>
    /// The rename comes first so the Update refresh cannot raise the volume again mid-fade. At 0.01
    /// per step with waits of at least 0.01 s, a source at 1 needs 100 steps or more before Stop.
    /// WaitForSeconds uses scaled time, so the fade stalls while Time.timeScale is 0.
    /// </summary>
    IEnumerator FadeOut(AudioSource sourc) {
        sourc.name = "-";
        while(sourc.volume > 0.0f) {
            sourc.volume -= 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
        sourc.name = "-";
        sourc.Stop();
    }
    /// <summary>
    /// The fade moves 0.05 per step and stops once within 0.06 of the target, so it does not land
    /// exactly. For example, fading from 1.0 toward 0.4 ends near 0.45.
    /// </summary>
    IEnumerator FadeTo(AudioSource sourc, float val) {
        while(Mathf.Abs(sourc.volume - val) > 0.06f) {
            if(sourc.volume < val) {
                sourc.volume += 0.05f;
            } else {
                sourc.volume -= 0.05f;
            }
            yield return new WaitForSeconds(0.01f);
        }
    }
    void FadeTo2(AudioSource sourc, float val) {
        while(sourc.volume != val) {
            if(sourc.volume < val) {
                sourc.volume += 0.05f;
            } else {
                sourc.volume -= 0.05f;
            }
        }
    }
    /// <summary>
    /// The search order is death music, main theme, then each list in turn; the first match wins,
    /// and the method returns null when nothing matches. DeathMusic and MainTheme must have clips,
    /// because their names are compared first.
    /// </summary>
    private SoundFile GetSoundFileFromName(string name) {
        if(name.Equals(DeathMusic.CLIP.name)) {
            return DeathMusic;
        }
        if(name.Equals(MainTheme.CLIP.name)) {
            return MainTheme;
        }

        foreach(SoundFile s in ShipSailMusic) {
            if(name.Equals(s.CLIP.name)) {
                return s;
            }
        }

        foreach(SoundFile s in IslandMusic) {
            if(name.Equals(s.CLIP.name)) {
                return s;
            }
        }

        foreach(SoundFile s in Shanties) {
            if(name.Equals(s.CLIP.name)) {
                return s;
            }
        }

        foreach(SoundFile s in BattleMusic) {
            if(name.Equals(s.CLIP.name)) {
                return s;
            }
        }

        foreach(SoundFile s in TavernMusic) {
            if(name.Equals(s.CLIP.name)) {
                return s;
            }
        }

        foreach(SoundFile s in NightAmbience) {
            if(name.Equals(s.CLIP.name)) {
                return s;
            }
        }

        foreach(SoundFile s in Ambients) {
            if(name.Equals(s.CLIP.name)) {
                return s;
            }
        }
        foreach(SoundFile s in OceanSounds) {
            if(name.Equals(s.CLIP.name)) {
                return s;
            }
        }

        return null;
    }

    /// <summary>
    /// Stops all loops, then starts one random sailing track and one random ocean sound, both
    /// looping and non-positional; both lists must be non-empty.
    /// </summary>
    public void PlayShipSailMusic() {
        StopClipLoop();
        PlayMusic(ShipSailMusic[UnityEngine.Random.Range(0, ShipSailMusic.Count)], true, Vector3.zero);
        PlayMusic(OceanSounds[UnityEngine.Random.Range(0, OceanSounds.Count)], true, Vector3.zero);
    }
    /// <summary>
    /// Names that match no known file are ignored.
    /// </summary>
    public void PlayMusic(string clipName, bool loop, Vector3 pos) {
        var func = GetSoundFileFromName(clipName);
        if(func != null) {
            PlayMusic(func, loop, pos);
        }
    }
    public void PlayMusic(SoundFile soundFile, bool loop, Vector3 pos) {
        // The saved "options_music" preference, defaulting to 1, becomes the volume multiplier.
        PlayMusic(soundFile, loop, pos, PlayerPrefs.GetFloat("options_music", 1f));
    }
    public void PlayMusic(SoundFile soundFile, bool loop, Vector3 pos, float overrideVolume) {
        if(soundFile == null || soundenabled == false || soundFile.CLIP == null) {
            return;
        }
        var _sound = soundFile.CLIP;
        
        int r = reff();
        if(r == -1) {
            return;
        }

        AudioSource s = sources[r];
        // Vector3.zero means non-positional: min and max distances of 10000 give no audible
        // falloff. Any other position gets linear falloff between 1 and 30 units.
        if(pos == Vector3.zero) {
            s.maxDistance = 10000;
            s.minDistance = 10000;
            s.spread = 1;
        } else {
            s.maxDistance = 30;
            s.minDistance = 1;
            s.spread = 0;
        }
        s.rolloffMode = AudioRolloffMode.Linear;
        s.transform.position = pos;
        s.clip = _sound;
        // Naming the object after the clip also clears a "-" left by an earlier fade, so the
        // Update refresh includes this source again.
        s.name = s.clip.name;
        s.loop = loop;
        // A file volume of 0.8 with an option of 0.5 plays at 0.4; vol keeps 0.8 so that refreshes
        // can recompute the volume with the current option.
        s.volume = soundFile.Volume * overrideVolume;

        vol[r] = soundFile.Volume;
        s.Play();
    }

    /// <summary>
    /// True if any source is playing a clip whose name matches a file in the collection; files
    /// without a clip are skipped.
    /// </summary>
    public bool IsAnyPlaying(List<SoundFile> Collection) {

        foreach(AudioSource audioSource in sources) {
            foreach(SoundFile soundFile in Collection) {
                if(soundFile.CLIP != null && audioSource != null && soundFile.CLIP.name.Equals(audioSource.clip.name)) {
                    if(audioSource.isPlaying) {
                        return true;
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// If a track from this collection is already playing, it is left alone, so repeated calls from
    /// UpdateMusic do not restart the music. Otherwise all loops fade out and a random track from
    /// the collection starts looping; the collection must be non-empty.
    /// </summary>
    private void PlayRandomMusic(List<SoundFile> Collection) {
        foreach(AudioSource audioSource in sources) {
            foreach(SoundFile soundFile in Collection) {
                if(soundFile.CLIP.name.Equals(audioSource.clip.name)) {
                    if(audioSource.isPlaying) {
                        //Sound is already playing, no need to change it.
                        return;
                    }
                }
            }
        }

        StopClipLoop();
        PlayMusic(GetRandomClip(Collection), true, Vector3.zero);
    }

    public void PlayTavernMusic() {
        PlayRandomMusic(TavernMusic);
    }

    public void PlayDeathMusic() {
        PlayMusic(DeathMusic, false, Vector3.zero);
    }

    public void PlayBattleMusic() {
        PlayRandomMusic(BattleMusic);
    }

    public void PlayIslandNightAmbience() {
        PlayRandomMusic(NightAmbience);
    }

    public void PlayIslandMusic() {
        PlayRandomMusic(IslandMusic);
    }

    public void PlayShanty() {
        PlayRandomMusic(Shanties);
    }

    SoundFile GetRandomClip(List<SoundFile> Collection) {
        return Collection[Random.Range(0, Collection.Count)];
    }

    // Update is called once per frame
    void Update() {
        for(int i = 0; i < sources.Count; i++) {
            // Pitch follows game speed, so at a timeScale of 0.5 the music plays at half pitch,
            // and at 0 the pitch is 0.
            sources[i].pitch = pitch[i] * Time.timeScale;
        }
        if(delay < Time.time) {
            // The raycast and the volume refresh run at most every 0.25 s.
            delay = Time.time + 0.25f;

            RaycastHit hit;
            if(this.cam != null) {
                // This object moves to the point the camera's forward ray hits within 500 units
                // and stays put when the ray hits nothing.
                if(Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 500) == true) {
                    CENTER = hit.point;
                    this.transform.position = CENTER;
                }
            }

            // Loop volumes are recomputed from the preference while in the menu or on request, but
            // not while paused. The request flag is cleared even when pausing skipped the refresh,
            // and sources named "-" are skipped because they are fading out.
            if(Simulation.instance.menu || UpdateMusicVolumeNow) {
                float musicvol = PlayerPrefs.GetFloat("options_music", 1f);
                if(!Simulation.instance.pause) {
                    for(int i = 0; i < sources.Count; i++) {
                        if(sources[i].loop && sources[i].name != "-") {
                            sources[i].volume = (vol[i]) * musicvol;
                        }
                    }
                }
                if(UpdateMusicVolumeNow) {
                    UpdateMusicVolumeNow = false;
                }
            }
        }
        
        if(AutoUpdateMusic) {
            UpdateMusic();
        }
    }

    public void UpdateMusic() {
        // Nothing is chosen while the generator reports the menu.
        if(IslandGenerator.instance.menu) {
            return;
        }

        if(SeaShantyCooldown.Tick(Time.deltaTime)) {
            CanPlayShanty = true;
            Debug.Log("Sea shanty ready for singing!");
        }

        if(UpdateMusicTimer.Tick(Time.deltaTime)) {
            var enemyCount = Engine.instance.OurShipDATA.SIM_LOGIC.AnyEnemyCount(Engine.instance.OurShipDATA.Captain);

            // This counts as battle when there is one or more enemies and the encounter id is at
            // least 0, or when there are two or more enemies regardless. A single enemy with an id
            // of -1 does not count.
            if((enemyCount >= 1 && ShipLibrary.instance.SHIP_ENCOUNTER_ID >= 0) || (enemyCount > 1)) {
                //IN BATTLE
                instance.PlayBattleMusic();
            } else {

                bool hasIsland = IslandGenerator.instance.HasIsland;

                //Check SFX Ocean
                if(hasIsland == false) {
                    // At sea, the gulls loop is kept on SFX, with other SFX loops stopped before
                    // it restarts, and sailing music starts if none of it is playing.
                    if(!SFX.instance.IsPlaying("gulls")) {
                        SFX.instance.StopClipLoop();
                        SFX.instance.PlaySound("gulls", true, Vector3.zero);
                    }
                    if(IsAnyPlaying(ShipSailMusic) == false) {
                        instance.PlayShipSailMusic();
                    }
                } else if(EnviromentSystem.CURRENT == EnviromentSystem.CurrentTime.Night && IslandGenerator.instance.HasIsland) {
                    // On an island at night, the tavern sets the music when the captain is close
                    // to it, and night ambience plays otherwise; by day the same choice is made
                    // with island music.
                    if(Engine.instance.OurShipDATA.Captain != null && Engine.instance.OurShipDATA.Captain.IsCloseToTavern) {
                        instance.PlayTavernMusic();
                    } else {
                        instance.PlayIslandNightAmbience();
                    }
                } else {
                    if(Engine.instance.OurShipDATA.Captain != null && Engine.instance.OurShipDATA.Captain.IsCloseToTavern) {
                        instance.PlayTavernMusic();
                    } else {
                        instance.PlayIslandMusic();
                    }
                }
            }
        }
    }
}
