// Stand-in for the studio kit's sound controller: plays each sound's clip on the AudioSource of
// its object in the scene. The clips are blank placeholders named after the sound.
using UnityEngine;

public enum SoundType
{
    MenusMusic,
    ButtonPressed,
    LevelComplete,
    LevelFailed
}

public class GDK_SFXController : MonoBehaviour
{
    private static GDK_SFXController instance;

    public static GDK_SFXController Instance => instance != null ? instance : instance = FindObjectOfType<GDK_SFXController>();

    /// <summary>Loops the sound's clip until StopMusicLoop.</summary>
    public void PlayMusicLoop(SoundType sound)
    {
        var source = GetComponent<AudioSource>();
        source.clip = new AudioClip { name = sound.ToString() };
        source.loop = true;
        source.Play();
    }

    public void StopMusicLoop() => GetComponent<AudioSource>().Stop();

    public void PlaySingleSFX(SoundType sound) => GetComponent<AudioSource>().PlayOneShot(new AudioClip { name = sound.ToString() });
}
