/*
 * Plays UI music and sound effects through one AudioSource, held by the most recently created
 * instance, which the static members use.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public AudioSource uiAudio;

    private static AudioManager instance;
    /// <summary>
    /// The static members depend on this assignment, so an AudioManager must exist before they are
    /// called; each does nothing when uiAudio is unset.
    /// </summary>
    public AudioManager()
    {
        instance = this;
    }
    void Start()
    {
    }
    void Update()
    {

    }

    public static float Volume
    {
        set
        {
            if (instance.uiAudio != null)
            {
                instance.uiAudio.volume = value;
            }
            
        }
    }

    public static void PlayMusic(string music)
    {
        if (instance.uiAudio == null)
        {
            return;
        }
        instance.uiAudio.clip = Reses.Load(music);        
        instance.uiAudio.Play();
    }

    public static void PlayEffect(string effect)
    {
        if (instance.uiAudio == null)
        {
            return;
        }
        // PlayOneShot overlays the effect without replacing the clip that PlayMusic set.
        instance.uiAudio.PlayOneShot(Reses.Load(effect));
    }
}
