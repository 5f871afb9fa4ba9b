/*
 * Keeps a single lazily created GameObject with two AudioSources: a looping music source that
 * starts at 0.7 volume and an effects source. Both play clips loaded by name from Resources under
 * sgry/sound/. GetInstance creates the object on its first call, and Unity runs Awake during
 * AddComponent, so both sources exist before the instance is returned.
 */
using UnityEngine;

/// <summary>
/// Background music and sound effects, loaded from sgry/sound/. ChangeBGM("NULL") stops the music;
/// SetVolume sets the music's volume.
/// </summary>
public class AudioManager : MonoBehaviour
{
    static AudioManager _instance;
    AudioSource bgm;
    AudioSource sound;
    string bgmName;

    public static AudioManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new GameObject("AudioManager").AddComponent<AudioManager>();
        }
        return _instance;
    }

    void Awake()
    {
        bgm = gameObject.AddComponent<AudioSource>();
        bgm.loop = true;
        bgm.volume = 0.7f;
        sound = gameObject.AddComponent<AudioSource>();
    }

    public AudioClip GetSound(string name)
    {
        return Resources.Load<AudioClip>("sgry/sound/" + name);
    }

    public void PlaySound(string name)
    {
        // There is only one effects source, so a new effect cuts off any effect still playing.
        sound.clip = GetSound(name);
        sound.Play();
    }

    public void ChangeBGM(string name)
    {
        // Asking for the current track again leaves it playing from where it is, and a repeated
        // "NULL" does nothing.
        if (name == bgmName) return;
        bgmName = name;
        bgm.Stop();
        if (name == "NULL") return;
        bgm.clip = GetSound(name);
        bgm.Play();
    }

    public void SetVolume(float v)
    {
        bgm.volume = v;
    }

    public void PauseBGM()
    {
        bgm.Pause();
    }

    public void ContinueBGM()
    {
        bgm.Play();
    }
}
