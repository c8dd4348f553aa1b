/*
 * Maps stored slider values through a volume curve onto the exposed parameters of an audio mixer.
 * The first instance registers itself statically, and the static setters need that instance to
 * exist. Start applies the saved levels once, and each setter applies a new level and saves the
 * raw value so the next Start uses the same mapping.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioManager : MonoBehaviour
{
    static AudioManager m_instance;

    public AudioMixer audioMixer;
    public AnimationCurve volumeCurve;

    public void Awake()
    {
        if (m_instance == null)
            m_instance = this;
    }

    public void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }

    public void Start()
    {
        if (audioMixer == null) return;
        
        // Uses the registered instance's curve with this component's mixer; saved values default
        // to 0.75, and voice defaults to 1.0.
        audioMixer.SetFloat("Master", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("master", 0.75f)));
        audioMixer.SetFloat("ShipSystems", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("ship-systems", 0.75f)));
        audioMixer.SetFloat("Music", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("music", 0.75f)));
        audioMixer.SetFloat("SFX", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("sfx", 0.75f)));
        audioMixer.SetFloat("Voice", m_instance.volumeCurve.Evaluate(PlayerPrefs.GetFloat("voice", 1.0f)));
    }
    
    /// <summary>
    /// The raw slider value is what gets saved, and the curve output goes to the mixer, so Start
    /// can reapply it the same way.
    /// </summary>
    public static void SetMasterLevel(float value)
    {
        m_instance.audioMixer.SetFloat("Master", m_instance.volumeCurve.Evaluate(value));
        PlayerPrefs.SetFloat("master", value);
    }

    public static void SetSystemLevel(float value)
    {
        m_instance.audioMixer.SetFloat("ShipSystems", m_instance.volumeCurve.Evaluate(value));
        PlayerPrefs.SetFloat("ship-systems", value);
    }

    public static void SetMusicLevel(float value)
    {
        m_instance.audioMixer.SetFloat("Music", m_instance.volumeCurve.Evaluate(value));
        PlayerPrefs.SetFloat("music", value);
    }

    public static void SetVoiceLevel(float value)
    {
        m_instance.audioMixer.SetFloat("Voice", m_instance.volumeCurve.Evaluate(value));
        PlayerPrefs.SetFloat("voice", value);
    }

    public static void SetSFXLevel(float value)
    {
        m_instance.audioMixer.SetFloat("SFX", m_instance.volumeCurve.Evaluate(value));
        PlayerPrefs.SetFloat("sfx", value);
    }
}
