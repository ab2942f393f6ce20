/*
 * Plays the game's music and one-shot sounds through two audio sources that Init creates once and
 * keeps across scenes; Init also starts the lobby theme. Clips are loaded lazily from
 * Resources/Audio and found by name. The PlayerPrefs ints "Music" and "Sound" gate playback, with
 * 0 meaning on. SwitchAudioVar flips them from a UI button and has Settings update the button's
 * look.
 */
using System;
using UnityEngine;

public class SoundController : MonoBehaviour
{

  public static AudioSource musicSource = null;
  public static AudioSource soundSource;
  static AudioClip[] sounds;

    public static void Init()
    {
        if (musicSource == null)
        {
            // Music loops at priority 128 and effects play once at 255. In Unity lower numbers
            // win, so music keeps its voice when channels run short.
            DontDestroyOnLoad((musicSource = CreateSource("MusicSource", true, 1, 128)).gameObject);
            Play("theme_lobby");
        }
        if (soundSource == null)
        {
            DontDestroyOnLoad((soundSource = CreateSource("SoundSource", false, 1, 255)).gameObject);
        }
    }

    static AudioSource CreateSource(string _name, bool _loop, float _volume, int _priority)
    {
        AudioSource _source = new GameObject(_name).AddComponent<AudioSource>();
        _source.loop = _loop;
        _source.volume = _volume;
        _source.priority = _priority;
        return _source;
    }

    static AudioClip GetClip(string clipName)
    {
        if(sounds == null)
            sounds = Resources.LoadAll<AudioClip>("Audio");
        for (int i = 0; i < sounds.Length; i++)
        {
            if (sounds[i].name == clipName)
                return sounds[i];
        }
        return null;
    }

    public void SwitchAudioVar(UnityEngine.UI.Image _sender)
    {
        // A button named "MusicButton" toggles the key "Music", and the value flips between 0 (on)
        // and 1 (off).
        var data_var = _sender.name.Replace("Button", string.Empty);
        var newVar = PlayerPrefs.GetInt(data_var) == 0 ? 1 : 0;
        PlayerPrefs.SetInt(data_var, newVar);
        if(data_var == "Music")
        {
            if (newVar == 0)
            {
                // Turning music back on restarts the lobby theme, whatever was playing before.
                Play("theme_lobby");
            }
            else
            {
                musicSource.Stop();
            }
        }
        
        Settings.Instance.SetButtonStatus(_sender, data_var);
  }

  public static bool Play(string clipName, ulong delay = 0)
  {
    if (PlayerPrefs.GetInt("Music") == 0)
    {
            if (musicSource)
            {
                musicSource.clip = GetClip(clipName);
            }
      // AudioSource.Play counts this delay in samples.
      musicSource.Play(delay);
      return true;
    }
    return false;
  }

  public static bool PlayOneShot(AudioClip _clip, float volume = 1.0f) {
    if (PlayerPrefs.GetInt("Sound") == 0) return ExecuteOneShot(_clip, volume);
    else return false;
  }
  public static bool PlayOneShot(string SoundName, float volume = 1.0f) {
    if (PlayerPrefs.GetInt("Sound") == 0) {
      var _clip = GetClip(SoundName);
      if (_clip != null) return ExecuteOneShot(_clip, volume);
      else
      {
        Debug.LogWarning(SoundName + " sound is not found!");
        return false;
      }
    }
    else return false;
  }

  static bool ExecuteOneShot(AudioClip _clip, float volume)
  {
    soundSource.PlayOneShot(_clip, volume);
    return true;
  }

  public static bool ContainsSound(string _soundName)
  {
    if (sounds == null)
        sounds = Resources.LoadAll<AudioClip>("Audio");
    for (int i = 0; i < sounds.Length; i++)
    {
      if (sounds[i].name == _soundName) return true;
    }
    return false;
  }
}
