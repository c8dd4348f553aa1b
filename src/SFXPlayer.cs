/*
 * Plays one clip from a list on an AudioSource with a random pitch, fading in on play and out on
 * stop, and can fade a clip out just before its end. Awake records the source's starting volume
 * and pitch, which later fades and pitch factors are measured against, so it must run before any
 * Play. Each fade runs as one coroutine held in m_volumeFadeProcess, and each new play or stop
 * cancels the previous fade. The fade-to-end watcher is held separately in m_playWithFadeToEnd.
 * Sound only starts in a test scene or when the application is not the server.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.SceneManagement;

public class SFXPlayer : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[] audioClips;
    public bool playOnStart;

    /// <summary>
    /// Each Play picks a pitch factor in this range, applied to the starting pitch.
    /// </summary>
    public float minRndPitch, maxRndPitch;
    /// <summary>
    /// fadeTime sets how long each fade lasts and how long before the clip's end the fade-to-end
    /// begins.
    /// </summary>
    public float fadeTime;
    public float playDelay;

    private float m_startAudioSourceVolume, m_startAudioSourcePitch;
    private Coroutine m_volumeFadeProcess, m_playWithFadeToEnd;

    public virtual void Awake()
    {
        m_startAudioSourceVolume = audioSource.volume;
        m_startAudioSourcePitch = audioSource.pitch;
    }

    public void Start()
    {
        if (playOnStart)
        {
            Play();
        }
    }

    public void SetPitch( float pitchFactor )
	{
        // The factor multiplies the recorded starting pitch, so repeated calls do not compound.
        // For example, a starting pitch of 1.2 with a factor of 0.5 gives 0.6.
        audioSource.pitch = m_startAudioSourcePitch * pitchFactor;
    }

    public virtual void Play()
    {
        // With an empty array, Random.Range(0, 0) returns 0, and Play(int) then returns at its
        // guard.
        int audioClipId = Random.Range(0, audioClips.Length);
        Play(audioClipId);
    }

    public virtual void Play(int audioClipId, bool loop)
    {
        Play(audioClipId);
        // loop is set after the clip has already been scheduled to play.
        audioSource.loop = loop;
    }

    public virtual void Play(int audioClipId)
    {
        if(audioClips.Length == 0 || !enabled)
        {
            return;
        }
        
        // The fade-in starts at once even when playDelay holds back the audio itself.
        audioSource.clip = audioClips[audioClipId];
        if (m_volumeFadeProcess != null)
        {
            StopCoroutine(m_volumeFadeProcess);
        }
        m_volumeFadeProcess = StartCoroutine(VolumeFadeProcess(true, m_startAudioSourceVolume, 0));

		// This random pitch replaces any pitch set earlier through SetPitch until the next
		// SetPitch call.
		float pitchValue = Random.Range( minRndPitch, maxRndPitch );
        SetPitch(pitchValue);
        if (Utilities.IsTestScene())
        {
            audioSource.PlayDelayed(playDelay);
        }
        else if (!ApplicationManager.Instance.isServer)
        {
            audioSource.PlayDelayed(playDelay);
        }
    }

    public void PlayWithFadeToEnd()
    {
        PlayWithFadeToEnd(null);
    }

    public void PlayWithFadeToEnd(System.Action callback)
    {
        int audioClipId = Random.Range(0, audioClips.Length);
        PlayWithFadeToEnd(audioClipId, callback);
    }

    public void PlayWithFadeToEnd(int audioClipId)
    {
        PlayWithFadeToEnd(audioClipId, null);
    }

    public void PlayWithFadeToEnd(int audioClipId, System.Action callback)
    {
        // The clip is picked, faded in and scheduled by Play first. Any earlier end watcher is
        // then cancelled so only one callback fires.
        Play(audioClipId);
        if (m_playWithFadeToEnd != null)
        {
            StopCoroutine(m_playWithFadeToEnd);
        }
        m_playWithFadeToEnd = StartCoroutine(PlayWithFadeToEndProcess(callback));
    }

    public virtual void Stop()
    {
        Stop(0);
    }

    public virtual void Stop(float delay)
    {
        if (m_volumeFadeProcess != null)
        {
            StopCoroutine(m_volumeFadeProcess);
        }
        // The fade-out starts from the current volume, which may be partway through a fade-in,
        // after waiting delay seconds.
        m_volumeFadeProcess = StartCoroutine(VolumeFadeProcess(false, audioSource.volume, delay));
    }

    private IEnumerator PlayWithFadeToEndProcess(System.Action callback)
    {
        // The loop polls each frame. For a 3 second clip with a fadeTime of 0.5, Stop starts at
        // 2.5 s, so the fade ends about when the clip does. The callback then runs as soon as the
        // fade begins.
        while(audioSource.time < audioSource.clip.length - fadeTime)
        {
            yield return null;
        }
        Stop();
        if (callback != null)
        {
            callback();
        }
    }

    private IEnumerator VolumeFadeProcess(bool volumeDirection, float volume, float stopDelay)
    {
        yield return new WaitForSeconds(stopDelay);
        // progress falls from 1 to 0 over fadeTime. On fade-in the volume is volume * (1 -
        // progress), rising from 0. On fade-out it is volume * progress, falling to 0. For
        // example, with fadeTime 0.5, 0.1 s into a fade-in the progress is 0.8, giving 20% of the
        // volume.
        float direction = volumeDirection ? 1 : 0;
        float start_time = Time.time;
        // With a fadeTime of 0 the loop never runs, so there is no division by zero and the volume
        // jumps straight to the end value.
        while (Time.time < start_time + fadeTime)
        {
            var progress = (start_time + fadeTime - Time.time) / fadeTime;
            var currentVolume = volume * ((1 * direction) + (volumeDirection ? -progress : progress));
            audioSource.volume = currentVolume;
            yield return null;
        }
        // On fade-out the source's volume is put back to its pre-fade value just before stopping,
        // ready for the next Play.
        audioSource.volume = volume;
        if (!volumeDirection)
        {
            audioSource.Stop();
        }
    }
}
