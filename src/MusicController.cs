using UnityEngine;

/// <summary>
/// Persistent audio player shared by every scene through one AudioSource.
/// </summary>
public class MusicController : MonoBehaviour
{
    public static MusicController instance = null;

    public AudioClip backgroud;
    public AudioClip gameplay;
    public AudioClip coinRush;
    public AudioClip death;
    public AudioClip start;
    public AudioClip bite;

    [HideInInspector]
    public AudioSource audioSource;

    void Awake()
    {
        CreateInstance();
        // Assigned in Awake so other scripts can play through it from their own Start.
        audioSource = GetComponent<AudioSource>();
    }


    /// <summary>
    /// Keeps the first copy across scene loads; copies in later scenes destroy themselves so the
    /// audio is not doubled.
    /// </summary>
    void CreateInstance()
    {
        // Check if the instance has been assign or not
        if (instance != null)
        {
            // If true destroy other's instance
            Destroy(gameObject);
        }
        else
        {
            // else then assign it to be the first Instance
            instance = this;

            // then finally make this GameObject not to be destroyable
            DontDestroyOnLoad(gameObject);
        }
    }

    // A method that sort of play the background song
    public void PlayMainMenuBg()
    {
        if (backgroud)
        {
            audioSource.clip = backgroud;
            audioSource.loop = true;
            audioSource.Play();
        }

    }

    public void PlayGameplaySound()
    {
        if (gameplay)
        {
            audioSource.clip = gameplay;
            audioSource.loop = true;
            audioSource.Play();
        }

    }
    public void PlayCoinRush()
    {
        // Switches only while something is already playing.
        if (coinRush && audioSource.isPlaying)
        {
            audioSource.clip = coinRush;
            audioSource.loop = true;
            audioSource.Play();
        }

    }

    public void PlayDeathSound()
    {
        // Will not cut into a sound that is still playing, so callers stop the music first.
        if (death && !audioSource.isPlaying)
        {
            audioSource.clip = death;
            audioSource.loop = false;
            audioSource.Play();
        }

    }

    public void PlayStartSound()
    {
        if (start)
        {
            audioSource.clip = start;
            audioSource.loop = false;
            audioSource.Play();
        }

    }


    public void StopAllSounds()
    {
        if (audioSource.isPlaying)
        {
            audioSource.Stop();
        }
    }

    public void StopOrPlaySoundWhenAdsShow(bool condition)
    {
        // Mute keeps the clip's position, unlike Stop.
        audioSource.mute = condition;
    }




}
