/*
 * Plays voice lines by id on a single audio source, taking the clips from ScriptableObject
 * containers grouped by faction. PlayVoice is the static entry point and works through the
 * Instance set in Awake. It drops duplicates, calls made while the source is busy, and calls that
 * fail a random chance, then asks GetVoiceReference. That method searches the last container that
 * matched, then each container of the faction, then the default container. A VoiceReference holds
 * the clips for one id and picks one at random.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using FXV;

[CreateAssetMenu(fileName = "Data", menuName = "Voices/Voice container", order = 1)]
public class VoiceContainer : ScriptableObject
{
    [Header("Voice list")]
    public List<VoiceReference> voices;

    [Header("Faction")]
    public Faction faction;

    [Header("Is default voice")]
    public bool defaulVoice;
}

public class VoiceController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; when there are several controllers, the last one to wake is the one used.
    /// </summary>
    public static VoiceController Instance;

    private static string lastVoiceId = string.Empty;

    [SerializeField]
    private List<VoiceContainer> voices;

    [SerializeField]
    private AudioSource voiceSource;

    /// <summary>
    /// Found on first need as the first container flagged defaulVoice, then kept. If no container
    /// is flagged, the search repeats on every miss.
    /// </summary>
    private VoiceContainer defaultVoice;

    /// <summary>
    /// Container of the last successful lookup, tried first on the next one. Any match replaces it,
    /// including a match from the default container.
    /// </summary>
    private VoiceContainer cachedVoice;

    void Awake() {
        Instance = this;
    }
    
    /// <summary>
    /// Linear search by id in one container; first match wins and becomes cached unless cache is
    /// false.
    /// </summary>
    private VoiceReference FindReference(string voiceId, VoiceContainer container, bool cache = true)
    {
        VoiceReference result = null;

        foreach (VoiceReference reference in container.voices)
        {
            if (reference.GetId() == voiceId)
            {
                result = reference;

                if (cache)
                    cachedVoice = container;

                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Scans the faction's containers in list order. The first container holding the id wins, and
    /// found also ends the outer loop.
    /// </summary>
    private VoiceReference FindReference(string voiceId, Faction faction, bool cache = true)
    {
        VoiceReference result = null;
        bool found = false;

        foreach (VoiceContainer container in voices)
        {
            if (container.faction == faction)
            {
                foreach (VoiceReference reference in container.voices)
                {
                    if (reference.GetId() == voiceId)
                    {
                        result = reference;

                        if (cache)
                            cachedVoice = container;

                        found = true;

                        break;
                    }
                }

                if (found)
                    break;
            }
        }

        return result;
    }

    public VoiceReference GetVoiceReference(string voiceId, Faction faction)
    {
        VoiceReference reference = null;

        if (cachedVoice != null)
        {
            reference = FindReference(voiceId, cachedVoice);

            if (reference != null)
                return reference;
        }

        reference = FindReference(voiceId, faction);

        if (reference == null)
        {
            if (defaultVoice == null)
            {
                defaultVoice = voices.Find(x => x.defaulVoice);
            }

            if (defaultVoice != null)
            {
                reference = FindReference(voiceId, defaultVoice);
            }
        }

        return reference;
    }

    public AudioSource GetVoiceSource()
    {
        return voiceSource;
    }

    /// <summary>
    /// chance is the play probability from 0 to 1; at 1 or above it always plays and at 0 almost
    /// never does.
    /// </summary>
    public static void PlayVoice(string voiceId, Faction faction, float chance = 1, bool muteDuplicates = true)
    {
        if (Instance == null)
            return;

        if (muteDuplicates)
        {
            // With muteDuplicates, the same id twice in a row is dropped even long after it
            // finished.
            if (lastVoiceId == voiceId)
                return;
        }

        AudioSource source = Instance.GetVoiceSource();

        // A line that is still playing blocks the new one rather than overlapping it.
        if (source.isPlaying == true)
            return;

        float rand = Random.Range(0.0f, 1.0f);

        // Example: with chance 0.3, a roll of 0.5 drops the line.
        if (rand > chance)
            return;

        VoiceReference voiceReference = Instance.GetVoiceReference(voiceId, faction);

        if (voiceReference == null)
            return;

        source.PlayOneShot(voiceReference.GetRandomClip());

        // Recorded only after a clip actually plays, so dropped attempts don't count as the last
        // voice.
        lastVoiceId = voiceId;
    }
}

[System.Serializable]
public class VoiceReference
{
    [SerializeField]
    private List<AudioClip> voiceClips;

    [SerializeField]
    private string voiceId;

    public List<AudioClip> GetClip()
    {
        return voiceClips;
    }

    public AudioClip GetRandomClip()
    {
        // The int overload of Random.Range excludes its max, giving indices 0 to Count-1. With an
        // empty list the index is 0 and the access throws.
        return voiceClips[Random.Range(0, voiceClips.Count)];
    }

    public string GetId()
    {
        return voiceId;
    }
}
