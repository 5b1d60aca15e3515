/*
 * Plays the game's music and sound effects through one scene object reached via a lazily cached
 * Instance. The music volume is the user's music volume times a fade multiplier, and Update
 * advances any fade started by PlayMenuMusic or StopMenuMusic. Effects play as one-shots on the
 * caller's AudioSource, scaled by the effects volume read from Preferences on each call. Start
 * reads the music volume from Preferences, so Preferences.Instance must exist by then; later
 * changes arrive through SetMusicVolume.
 */
using UnityEngine;

public class SoundHandler : MonoBehaviour
{
    // Variables

    private static SoundHandler m_Instance;

    // Definitions

    private enum MusicFadeState
    {
        /// <summary>
        /// No fade is in progress, so Update leaves the music volume untouched.
        /// </summary>
        None,
        In,
        Out
    }

    // Editor Variables

    public AudioClip m_MenuMusicAudio;
    public AudioClip m_ButtonAudio;
    public AudioClip m_PropTransform;
    public AudioClip[] m_PropFootstep;
    public AudioClip[] m_HunterFootstep;
    public AudioClip[] m_HunterFire;
    public AudioClip m_Explosion;
    public AudioClip m_Grenade;
    public AudioSource m_MusicAudioSource;

    // Member Variables

    private AudioSource m_AudioSource;
    private AudioListener m_AudioListener;
    private MusicFadeState m_MusicFadeState;
    private float m_MusicVolume;
    /// <summary>
    /// Fade multiplier from 0 to 1. It starts at 1, so music plays at the full user volume until a
    /// fade begins.
    /// </summary>
    private float m_MusicOffsetVolume = 1.0f;

    // Properties

    public static SoundHandler Instance
    {
        get
        {
            // Looks the component up once and caches it. Returns null while no SoundHandler exists
            // in the scene.
            if (m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType<SoundHandler>();
            }

            return m_Instance;
        }
    }

    #region - User Functions -

    public void Awake()
    {
        // Get audio source.
        m_AudioSource = GetComponent<AudioSource>();
        m_MusicFadeState = MusicFadeState.None;
    }

    public void Start()
    {
        // Set Preferences.
        m_MusicVolume = Preferences.Instance.MusicVolume;
    }

    public void Update()
    {
        if (m_MusicFadeState == MusicFadeState.In)
        {
            // Fading in from 0 takes four seconds. With a music volume of 0.8, two seconds in the
            // offset is 0.5 and the source volume 0.4.
            m_MusicOffsetVolume += (Time.deltaTime * 0.25f);
            if (m_MusicOffsetVolume >= 1.0f)
            {
                m_MusicOffsetVolume = 1.0f;
                m_MusicFadeState = MusicFadeState.None;
            }

            m_MusicAudioSource.volume = (m_MusicVolume * m_MusicOffsetVolume);
        }
        else if (m_MusicFadeState == MusicFadeState.Out)
        {
            // Fading out takes one second from full, or less when it starts mid fade-in, because
            // it continues from the current offset.
            m_MusicOffsetVolume -= (Time.deltaTime);
            if (m_MusicOffsetVolume <= 0.0f)
            {
                // The offset goes back to 1 once the music stops, so the volume set below and the
                // next unfaded play are at full user volume.
                m_MusicOffsetVolume = 1.0f;
                m_MusicFadeState = MusicFadeState.None;
                m_MusicAudioSource.Stop();
            }

            m_MusicAudioSource.volume = (m_MusicVolume * m_MusicOffsetVolume);
        }
    }

    #endregion

    #region - API Functions -

    public void PlayMenuMusic(bool p_Fade = false)
    {
        // Does nothing while music is already playing, so a fade in is not restarted; a fade out
        // turns back into a fade in, so the music the caller asks for is not stopped.
        if (m_MusicAudioSource.isPlaying == true)
        {
            if (m_MusicFadeState == MusicFadeState.Out)
            {
                m_MusicFadeState = MusicFadeState.In;
            }

            return;
        }

        m_MusicAudioSource.clip = m_MenuMusicAudio;
        m_MusicAudioSource.Play();

        if (p_Fade == true)
        {
            // Starting from silence keeps the first frame of a fading start from playing at full
            // volume.
            m_MusicOffsetVolume = 0.0f;
            m_MusicAudioSource.volume = 0.0f;
            m_MusicFadeState = MusicFadeState.In;
        }
    }

    public void StopMenuMusic(bool p_Fade = false)
    {
        if (m_MusicAudioSource.isPlaying == false)
        {
            return;
        }

        if (p_Fade == true)
        {
            m_MusicFadeState = MusicFadeState.Out;
        }
        else
        {
            m_MusicAudioSource.Stop();
        }
    }

    public void SetMusicVolume(float p_Value)
    {
        m_MusicVolume = p_Value;
        // Applies the fade multiplier, so a volume change during a fade keeps the fade's
        // proportion.
        m_MusicAudioSource.volume = (m_MusicVolume * m_MusicOffsetVolume);
    }

    public void PlayButtonClicked()
    {
        m_AudioSource.PlayOneShot(m_ButtonAudio, Preferences.Instance.SFXVolume);
    }

    public void PlayPropTransformSound(AudioSource p_Source)
    {
        p_Source.PlayOneShot(m_PropTransform, Preferences.Instance.SFXVolume);
    }

    public void PlayPropFootstepSound(AudioSource p_Source, float p_Volume)
    {
        // Random.Range with integer bounds excludes the maximum, so the length covers every clip.
        p_Source.PlayOneShot(m_PropFootstep[Random.Range(0, m_PropFootstep.Length)], p_Volume * Preferences.Instance.SFXVolume);
    }

    public void PlayHunterFootstepSound(AudioSource p_Source, float p_Volume)
    {
        p_Source.PlayOneShot(m_HunterFootstep[Random.Range(0, m_HunterFootstep.Length)], p_Volume * Preferences.Instance.SFXVolume);
    }

    public void PlayHunterPropFire(AudioSource p_Source)
    {
        // Picks one fire clip at random and plays it at the plain effects volume, with no per-call
        // scale.
        p_Source.PlayOneShot(m_HunterFire[Random.Range(0, m_HunterFire.Length)], Preferences.Instance.SFXVolume);
    }

    public void PlayExplosion(AudioSource p_Source)
    {
        p_Source.PlayOneShot(m_Explosion, Preferences.Instance.SFXVolume);
    }

    public void PlayGrenade(AudioSource p_Source)
    {
        p_Source.PlayOneShot(m_Grenade, Preferences.Instance.SFXVolume);
    }

    public void SetAudioListenerSelf()
    {
        SetAudioListener(this.GetComponent<AudioListener>());
    }

    public void SetAudioListener(AudioListener p_AudioListener)
    {
        // Disables the previously chosen listener first, so only the one set here stays enabled
        // through this method.
        if (m_AudioListener != null)
        {
            m_AudioListener.enabled = false;
        }

        m_AudioListener = p_AudioListener;
        m_AudioListener.enabled = true;
    }

    #endregion
}
