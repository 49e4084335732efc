/*
 * Serializable voice settings: a normal voice and a death voice, each with two counts and two
 * pitch values, plus a special string.
 */
using UnityEngine;

[System.Serializable]
public class MiscData {
    public string Voice;
    public int VoiceCount_A;
    public int VoiceCount_B;
    public float VoicePitch_A;
    public float VoicePitch_B;
    public string Death_Voice;
    public int Death_VoiceCount_A;
    public int Death_VoiceCount_B;
    public float Death_VoicePitch_A;
    public float Death_VoicePitch_B;
    public string special;
}
