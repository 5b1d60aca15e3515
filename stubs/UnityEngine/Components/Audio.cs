// Stand-in for UnityEngine audio: AudioSource, AudioClip, AudioListener (no sound device: sources only keep their state).
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;

        // Playing from Play until Stop (nothing is heard, so a clip never runs out here).
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // As the engine, a disabled source or one without a clip does not start.
            isPlaying = clip != null && enabled && gameObject.activeInHierarchy;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        // A one-shot plays over whatever is playing and leaves isPlaying as it was.
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}
