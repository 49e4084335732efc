/*
 * Plays named clips from CLIP on a pool of at most MaxSourcesAllowed AudioSources, each on its own
 * instance of SoundSourceFileTemplate. The play methods find the clip by name, take a source from
 * reff and set its distance settings from pos. They also record that source's base pitch and
 * volume in the parallel pitch and vol lists. Update reapplies pitch scaled by Time.timeScale. In
 * the menu when the game is not paused, it also rescales looping sources by the music option.
 * instance is set only in Start, so calls through SFX.instance before then fail.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using System;
using UnityEngine;
using System;
using System.Collections.Generic;

public class SFX : MonoBehaviour
{
    public enum Channels
    {
        Default,
        Voice
    }

    private Camera cam;
    public GameObject SoundSourceFileTemplate;
    public static SFX instance;
    private bool ingame = false;
    private float delay;

    /// <summary>
    /// The point the camera looks at, refreshed every 0.25 seconds. The SFX object is moved there.
    /// </summary>
    private Vector3 CENTER;

    public int MaxSourcesAllowed = 10;
    public List<SoundFile> CLIP = new List<SoundFile>();
    /// <summary>
    /// sources, pitch and vol are parallel lists: index i in each describes the same AudioSource,
    /// and reff adds to all three together.
    /// </summary>
    internal List<AudioSource> sources = new List<AudioSource>();
    internal List<float> pitch = new List<float>();
    internal List<float> vol = new List<float>();
    internal bool soundenabled = true;

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    public void InitializeCameraReference()
    {
        cam = Camera.mainCamera;
        ingame = true;
    }

    /// <summary>
    /// Returns the index of the first source that is not playing, so it can be reused with its old
    /// settings until the caller overwrites them. Otherwise it creates a new source while under the
    /// cap. It returns -1 when all MaxSourcesAllowed sources are busy, for example all 10 playing,
    /// and callers then drop the sound.
    /// </summary>
    public int reff()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (!sources[i].isPlaying)
            {
                return i;
            }
        }
        if (sources.Count >= MaxSourcesAllowed)
        {
            return -1;
        }
        GameObject t = Instantiate(SoundSourceFileTemplate) as GameObject;
        AudioSource s = t.AddComponent<AudioSource>();
        sources.Add(s);
        pitch.Add(1f);
        vol.Add(1f);
        return sources.Count - 1;
    }

    /// <summary>
    /// Reports only the first source whose clip has the given name. A second source playing the
    /// same clip is not checked.
    /// </summary>
    public bool IsPlaying(string _name)
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].clip.name == _name)
            {
                return sources[i].isPlaying;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the clip name of the first source that is both looping and playing, or an empty
    /// string when there is none.
    /// </summary>
    public string GetLoopSong()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].loop && sources[i].isPlaying)
            {
                return sources[i].clip.name;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Fades out every source with this clip, not just the first one.
    /// </summary>
    public void StopClip(string _name)
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].clip.name == _name)
            {
                StartCoroutine(FadeOut(sources[i]));
            }
        }
    }

    /// <summary>
    /// Only the first matching source changes. val is a fraction of the stored base volume: with
    /// vol[i] at 0.8, a val of 0.5 targets 0.4.
    /// </summary>
    public void FadeClipTo(string _name, float val, bool fast)
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].clip.name == _name)
            {
                if (fast)
                {
                    sources[i].volume = val * vol[i];
                }
                else
                {
                    StartCoroutine(FadeTo(sources[i], val * vol[i]));
                }
                return;
            }
        }
    }

    public void StopClipLoop()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            if (sources[i].loop)
            {
                StartCoroutine(FadeOut(sources[i]));
            }
        }
    }

    /// <summary>
    /// Lowers the volume by 0.01 per step, with a 0.01-second wait between steps. Starting at 0.5,
    /// that is about 50 steps. The name "-" keeps Update's menu volume refresh from raising the
    /// volume again during the fade.
    /// </summary>
    private IEnumerator FadeOut(AudioSource sourc)
    {
        sourc.name = "-";
        while (sourc.volume > 0)
        {
            sourc.volume -= 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
        sourc.name = "-";
        sourc.Stop();
    }

    /// <summary>
    /// Steps by 0.05 until the volume is within 0.06 of the target. Because that margin is larger
    /// than the step, the loop stops rather than swinging past the target. For example, going from
    /// 0.2 toward 0.5 it stops at 0.45.
    /// </summary>
    private IEnumerator FadeTo(AudioSource sourc, float val)
    {
        while (Mathf.Abs(sourc.volume - val) > 0.06f)
        {
            if (sourc.volume < val)
                sourc.volume += 0.05f;
            else
                sourc.volume -= 0.05f;
            yield return new WaitForSeconds(0.01f);
        }
    }

    private void FadeTo2(AudioSource sourc, float val)
    {
        while (sourc.volume != val)
        {
            if (sourc.volume < val)
                sourc.volume += 0.05f;
            else
                sourc.volume -= 0.05f;
        }
    }

    /// <summary>
    /// When pos is Vector3.zero, min and max distance are set to 10000, so linear rolloff keeps the
    /// sound at full level anywhere. Any other pos gives a 3D sound that fades from 1 to 30 units.
    /// Loops scale by the music option and one-shots by the sfx option. PlayerPrefs.GetFloat
    /// returns 0 for an unsaved key, so the sound is silent until that option is stored. Pitch is
    /// randomised between 0.85 and 1.15.
    /// </summary>
    public void PlaySound(string clipname, bool loop, Vector3 pos)
    {
        if (CLIP == null || !soundenabled)
        {
            return;
        }
        if (loop)
        {
            Debug.Log(string.Format("PlaySound() -> Playing looping sound '{0}'", clipname));
        }
        for (int i = 0; i < CLIP.Count; i++)
        {
            if (CLIP[i] != null && CLIP[i].CLIP != null && CLIP[i].CLIP.name == clipname)
            {
                int reff = this.reff();
                if (reff == -1)
                {
                    return;
                }
                AudioSource sources = this.sources[reff];
                if (pos == Vector3.zero)
                {
                    sources.maxDistance = 10000f;
                    sources.minDistance = 10000f;
                    sources.spread = 1f;
                }
                else
                {
                    sources.maxDistance = 30f;
                    sources.minDistance = 1f;
                    sources.spread = 0f;
                }
                sources.rolloffMode = AudioRolloffMode.Linear;
                sources.transform.position = pos;
                sources.clip = CLIP[i].CLIP;
                sources.name = sources.clip.name;
                sources.loop = loop;
                if (loop)
                {
                    sources.volume = CLIP[i].Volume * PlayerPrefs.GetFloat("options_music");
                }
                else
                {
                    sources.volume = CLIP[i].Volume * PlayerPrefs.GetFloat("options_sfx");
                }
                sources.pitch = UnityEngine.Random.Range(0.85f, 1.15f);
                this.pitch[reff] = sources.pitch;
                // For a loop, the clip's unscaled volume is stored so that Update can multiply it
                // by the current music option. For a one-shot, the final volume is stored.
                this.vol[reff] = loop ? CLIP[i].Volume : sources.volume;
                sources.Play();
                return;
            }
        }
    }

    /// <summary>
    /// Works like PlaySound but uses the caller's pitch. One-shots play at a quarter of their
    /// volume while the captain is close to the tavern, so Engine.instance.OurShipDATA must exist
    /// whenever a one-shot is played.
    /// </summary>
    public void PlaySound2(string clipname, bool loop, Vector3 pos, float _pitch)
    {
        if (CLIP == null || !soundenabled)
        {
            return;
        }
        if (loop)
        {
            Debug.Log(string.Format("PlaySound() -> Playing looping sound '{0}'", clipname));
        }
        for (int i = 0; i < CLIP.Count; i++)
        {
            if (CLIP[i] != null && CLIP[i].CLIP != null && CLIP[i].CLIP.name == clipname)
            {
                int reff = this.reff();
                if (reff == -1)
                {
                    return;
                }
                AudioSource sources = this.sources[reff];
                if (pos == Vector3.zero)
                {
                    sources.maxDistance = 10000f;
                    sources.minDistance = 10000f;
                    sources.spread = 1f;
                }
                else
                {
                    sources.maxDistance = 30f;
                    sources.minDistance = 1f;
                    sources.spread = 0f;
                }
                sources.rolloffMode = AudioRolloffMode.Linear;
                sources.transform.position = pos;
                sources.clip = CLIP[i].CLIP;
                sources.name = sources.clip.name;
                sources.loop = loop;
                if (loop)
                {
                    sources.volume = CLIP[i].Volume * PlayerPrefs.GetFloat("options_music");
                }
                else
                {
                    sources.volume = CLIP[i].Volume * PlayerPrefs.GetFloat("options_sfx");

                    Pirate p = Engine.instance.OurShipDATA.Captain;

                    if (p != null)
                    {
                        if (p.IsCloseToTavern)
                        {
                            sources.volume *= 0.25f;
                            Debug.Log("Quiet down, some of us are trying to listen to Sam Harper over here!");
                        }
                    }
                }
                sources.pitch = _pitch;
                this.pitch[reff] = sources.pitch;
                this.vol[reff] = loop ? CLIP[i].Volume : sources.volume;
                sources.Play();
                return;
            }
        }
    }

    /// <summary>
    /// Takes its volume from the option for the given channel. vol stores the final volume even for
    /// loops, so Update's menu refresh multiplies an already scaled loop by the music option.
    /// </summary>
    public void PlaySoundChannel(string clipname, bool loop, Vector3 pos, float _pitch, Channels channel)
    {
        if (CLIP == null || !soundenabled)
        {
            return;
        }

        if (loop)
        {
            Debug.Log(string.Format("PlaySound() -> Playing looping sound '{0}'", clipname));
        }
        for (int i = 0; i < CLIP.Count; i++)
        {
            if (CLIP[i] != null && CLIP[i].CLIP != null && CLIP[i].CLIP.name == clipname)
            {
                int reff = this.reff();
                if (reff == -1)
                {
                    return;
                }
                AudioSource sources = this.sources[reff];
                if (pos == Vector3.zero)
                {
                    sources.maxDistance = 10000f;
                    sources.minDistance = 10000f;
                    sources.spread = 1f;
                }
                else
                {
                    sources.maxDistance = 30f;
                    sources.minDistance = 1f;
                    sources.spread = 0f;
                }
                sources.rolloffMode = AudioRolloffMode.Linear;
                sources.transform.position = pos;
                sources.clip = CLIP[i].CLIP;
                sources.name = sources.clip.name;
                sources.loop = loop;
                sources.volume = CLIP[i].Volume * GetSoundVolume(channel);
                sources.pitch = _pitch;
                this.pitch[reff] = sources.pitch;
                this.vol[reff] = sources.volume;
                sources.Play();
                return;
            }
        }
    }

    /// <summary>
    /// Unlike the PlayerPrefs reads in the other play methods, these default to 1 when the option
    /// has never been saved.
    /// </summary>
    float GetSoundVolume(Channels channel)
    {
        switch (channel)
        {
            case Channels.Default:
                return PlayerPrefs.GetFloat("options_sfx", 1);
            case Channels.Voice:
                return PlayerPrefs.GetFloat("options_voiceVolume", 1);
        }

        return 1f;
    }

    private void Update()
    {
        for (int i = 0; i < sources.Count; i++)
        {
            // Runs every frame: a base pitch of 1.1 at timeScale 0.5 plays at 0.55, and a
            // timeScale of 0 gives pitch 0.
            sources[i].pitch = (pitch[i] * Time.timeScale);
        }
        if (delay < Time.time)
        {
            // The raycast and the menu volume refresh run at most once every 0.25 seconds.
            delay = Time.time + 0.25f;

            RaycastHit hit;
            if (cam != null && Physics.Raycast(cam.transform.position, cam.transform.forward, out hit, 500.0f))
            {
                CENTER = hit.point;
                transform.position = CENTER;
            }
            if (Simulation.instance.menu)
            {
                float ef = PlayerPrefs.GetFloat("options_music");
                if (!Simulation.instance.pause)
                {
                    for (int i = 0; i < sources.Count; i++)
                    {
                        if (sources[i].loop)
                        {
                            // Sources named "-" are fading out and are skipped, so the refresh
                            // does not undo the fade.
                            if (sources[i].name != "-")
                            {
                                sources[i].volume = vol[i] * ef;
                            }
                        }
                    }
                }
            }
        }
    }

}
