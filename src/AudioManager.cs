/*
 * Keeps one audio player alive across scene loads: the first instance's Awake claims the static
 * instance, and later ones destroy their own object. Awake reads the three saved volumes and
 * indexes soundClips by name, so PlaySound2D plays only the clips known then and ignores other
 * names. Music plays through a looping source at music volume times master volume. The setters
 * round, clamp and save their steps, and refresh the music volume at once.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One instance kept across scenes. Plays named clips at effects volume and the music tracks at music
/// volume, both times master. Volumes are set in whole slider steps 0-10 and stored so they last.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioClip[] musicTracks;
    public AudioClip[] soundClips;

    public float masterVolume { get; private set; }
    public float musicVolume { get; private set; }
    public float effectsVolume { get; private set; }

    private AudioSource musicSource;
    private AudioSource effectsSource;
    private Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();

    private void Awake()
    {
        if (instance != null)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        // A volume that was never saved defaults to step 10, which is full volume.
        masterVolume = PlayerPrefs.GetInt("master volume", 10) / 10f;
        musicVolume = PlayerPrefs.GetInt("music volume", 10) / 10f;
        effectsVolume = PlayerPrefs.GetInt("effects volume", 10) / 10f;

        musicSource = gameObject.AddComponent<AudioSource>();
        musicSource.loop = true;
        effectsSource = gameObject.AddComponent<AudioSource>();

        foreach (AudioClip clip in soundClips)
        {
            clips[clip.name] = clip;
        }
    }

    public void SetMusicTrack(int track)
    {
        musicSource.clip = musicTracks[track];
    }

    public void PlayMusic()
    {
        musicSource.volume = musicVolume * masterVolume;
        musicSource.Play();
    }

    /// <summary>
    /// Scales the music to percent (0-1) of its set volume.
    /// </summary>
    public void FadeMusic(float percent)
    {
        // With music 0.8, master 0.5 and percent 0.5, the source gets 0.2. A percent above 1 gives
        // the full set volume.
        musicSource.volume = musicVolume * masterVolume * Mathf.Clamp01(percent);
    }

    public void PlaySound2D(string soundName)
    {
        AudioClip clip;
        if (clips.TryGetValue(soundName, out clip))
        {
            effectsSource.PlayOneShot(clip, effectsVolume * masterVolume);
        }
    }

    public void StopSound2D()
    {
        effectsSource.Stop();
    }

    public void SetMasterVolume(float steps)
    {
        masterVolume = SaveVolume("master volume", steps);
        musicSource.volume = musicVolume * masterVolume;
    }

    public void SetMusicVolume(float steps)
    {
        musicVolume = SaveVolume("music volume", steps);
        musicSource.volume = musicVolume * masterVolume;
    }

    public void SetEffectsVolume(float steps)
    {
        // Only later PlaySound2D calls use the new effects volume.
        effectsVolume = SaveVolume("effects volume", steps);
    }

    private float SaveVolume(string key, float steps)
    {
        // A slider at 7.6 is saved as 8 and gives 0.8, and a value of 12 is saved as 10.
        int step = Mathf.Clamp(Mathf.RoundToInt(steps), 0, 10);
        PlayerPrefs.SetInt(key, step);
        return step / 10f;
    }
}
