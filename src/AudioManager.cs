/*
 * Plays the game's sound effects and background music through one long-lived object.
 * GetSharedInstance creates the object lazily, along with both static collections, so it must be
 * called before any other method. Effect sources are kept in a dictionary by caller key and music
 * sources in a list by index, each on its own GameObject, with its clip loaded from Resources by
 * path. One-shot sounds use a separate AudioSource on the manager itself. Volume and mute setters
 * apply one value to every source in a collection.
 */
using UnityEngine;
using System.Collections.Generic;


public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Set only inside GetSharedInstance; PlaySimpleSound reads the one-shot AudioSource from this
	/// object.
	/// </summary>
	private static AudioManager											_audioManager;
	/// <summary>
	/// Music sources in the order they were added, so the first AddBgmAudioClip call is index 0;
	/// PlayBGM, PauseBGM, ResumeBGM and SetBGMLoop all take an index into this list.
	/// </summary>
	private static List<AudioSource>									_bgmAudioSourceList;
    /// <summary>
    /// Effect sources by key; both Add3DAudioClip overloads call Dictionary.Add, so reusing a key
    /// throws ArgumentException, while Add2DAudioClip returns the existing clip instead.
    /// </summary>
    private static Dictionary<string, AudioSource> _audioSourceDictionary;


    /// <summary>
    /// PlayBGM reapplies this value every time a track starts, so a volume set on a music source
    /// some other way is overwritten when the track plays.
    /// </summary>
    public float _bgmVolume = 1f;
    public float _sfxVolume = 1f;

    public bool _isBGMPlay = true;
    public bool _isSEPlay = true;


	public static AudioManager GetSharedInstance()
	{
        // Unity objects compare equal to null once destroyed, so a destroyed manager is rebuilt
        // here with fresh, empty collections.
        if (_audioManager == null)
        {

            GameObject go = new GameObject();

            go.name = "AudioManager";

            go.AddComponent<AudioManager>();

            _audioManager = go.GetComponent<AudioManager>();

            _audioSourceDictionary = new Dictionary<string, AudioSource>();

			_bgmAudioSourceList = new List<AudioSource>();


			// This source belongs to neither collection, so SetMute, SetBgmVolume and SetSfxVolume
			// never change it.
			go.AddComponent<AudioSource>();
            // Sources parented to this object's transform survive scene loads along with it.
            DontDestroyOnLoad(go);
        }
		return _audioManager;
	}
	
	
	// 사운드 이니셜 및 로드 
	public AudioClip Add2DAudioClip(string audioClipName, string key, bool isLoop = false)
	{
		// An existing key returns early: no object is created, and this call's path and isLoop are
		// ignored.
		if(_audioSourceDictionary.ContainsKey(key))
			return _audioSourceDictionary[key].clip;
			
		AudioClip audioClip = null;
		// Resources.Load returns null when no asset exists at the path, but the source is still
		// registered; PlayAudioSource later logs that key and returns null.
		audioClip = (AudioClip)Resources.Load(audioClipName);
		GameObject go = new GameObject();
		go.AddComponent<AudioSource>();
		go.GetComponent<AudioSource>().clip = audioClip;
		go.GetComponent<AudioSource>().loop = isLoop;
		go.name = key;
		// A spatialBlend of 0 makes the source fully 2D, so its loudness does not depend on where
		// the listener is.
		go.GetComponent<AudioSource>().spatialBlend = 0;
		go.transform.parent = transform;
		
		_audioSourceDictionary.Add(key, go.GetComponent<AudioSource>());


        
        return audioClip;
    }

    // 사운드 변경
    public AudioClip Change2DAudioCip(string audioClipName, string key, bool isLoop = false)
    {
        // GetAudioSource indexes the dictionary directly, so the key must already be registered or
        // a KeyNotFoundException is thrown.
        AudioSource audioSource = GetAudioSource(key);
        audioSource.clip = (AudioClip)Resources.Load(audioClipName);
        audioSource.loop = isLoop;
        audioSource.name = key;
        audioSource.spatialBlend = 0;

        return audioSource.clip;
    }

    /// <summary>
    /// Looks the key up in the effect dictionary, not in the music list, and repeats the same steps
    /// as Change2DAudioCip.
    /// </summary>
    public AudioClip ChangeBGM(string audioClipName, string key, bool isLoop = false)
    {
        AudioSource audioSource = GetAudioSource(key);
        audioSource.clip = (AudioClip)Resources.Load(audioClipName);
        audioSource.loop = isLoop;
        audioSource.name = key;
        audioSource.spatialBlend = 0;

        return audioSource.clip;
    }

    /// <summary>
    /// No duplicate check: each call appends a new source at index equal to the previous count, so
    /// a third call gets index 2.
    /// </summary>
    public AudioSource AddBgmAudioClip(string audioClipName, string key, bool isLoop = false)
    {
        AudioClip audioClip = null;
        audioClip = (AudioClip)Resources.Load(audioClipName);
        GameObject go = new GameObject();
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().clip = audioClip;
        go.GetComponent<AudioSource>().loop = isLoop;
        // These flags keep music playing while AudioListener.pause is set and exempt it from
        // AudioListener.volume, so SetSfxMute and SetListenerVolume leave music untouched.
        go.GetComponent<AudioSource>().ignoreListenerPause = true;
        go.GetComponent<AudioSource>().ignoreListenerVolume = true;


        go.GetComponent<AudioSource>().spatialBlend = 0;
        go.transform.parent = transform;
        go.name = key;

        _bgmAudioSourceList.Add(go.GetComponent<AudioSource>());

        return go.GetComponent<AudioSource>();
    }

    public void SetMute(bool isMute)
    {
        // Mutes or unmutes only the music sources; effects use SetSfxMute.
        foreach (AudioSource audio in _bgmAudioSourceList)
        {
            audio.mute = isMute;
        }
    }

    public void SetSfxMute(bool isMute)
    {
        // Zeroes the global listener volume, which silences the effect and one-shot sources but
        // not music, since music ignores listener volume. Unmuting sets it to 1 and discards any
        // level set through SetListenerVolume.
        AudioListener.volume = isMute ? 0 : 1;
    }


    public void SetBgmVolume(float volume)
    {
        _bgmVolume = volume;

        foreach (AudioSource audio in _bgmAudioSourceList)
        {
            audio.volume = volume;
        }

    }

    public void SetSfxVolume(float volume)
    {
        _sfxVolume = volume;

        // sfx audio

        foreach (KeyValuePair<string, AudioSource> _audioSource in _audioSourceDictionary)
        {
            // Applies to 2D and 3D entries alike; SetVolume can then change a single key.
            _audioSource.Value.volume = volume;
        }



    }



    
    
    // 인게임 3D Audio
    public void Add3DAudioClip(string audioClipName, string key, Vector3 position, bool isLoop = false)
   	{
        AudioClip audioClip = null;
        audioClip = (AudioClip)Resources.Load(audioClipName);
        GameObject go = new GameObject();
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().clip = audioClip;
        go.GetComponent<AudioSource>().loop = isLoop;
        go.name = key;

        go.transform.parent = transform;
        // Because position is set after parenting, it is a world position and does not depend on
        // where the manager's transform sits.
        go.transform.position = position;
        
        _audioSourceDictionary.Add(key, go.GetComponent<AudioSource>());
	}
	
    public void Add3DAudioClip(string audioClipName, string key, Transform parent, bool isLoop = false)
    {
        // The object becomes a child of parent, not of the manager, so it moves and is destroyed
        // with parent. Its dictionary entry remains until Remove3DAudioClip is called.
        AudioClip audioClip = null;
        audioClip = (AudioClip)Resources.Load(audioClipName);
        GameObject go = new GameObject();
        go.AddComponent<AudioSource>();
        go.GetComponent<AudioSource>().clip = audioClip;
        go.GetComponent<AudioSource>().loop = isLoop;
        // A doppler level of 0 keeps pitch constant while the parent moves.
        go.GetComponent<AudioSource>().dopplerLevel = 0;
        go.name = key;
   
        go.GetComponent<AudioSource>().minDistance = 5;
        go.transform.parent = parent;
        // A local position of zero places the source exactly at the parent's origin.
        go.transform.localPosition = Vector3.zero;

        _audioSourceDictionary.Add(key, go.GetComponent<AudioSource>());
    }

	// 일회성 사운드 재생
	public void PlaySimpleSound(string path, float vol = 1f)
	{
		// The clip is loaded from Resources on every call; this class keeps no cache of one-shot
		// clips.
		AudioClip audioClip = (AudioClip)Resources.Load(path);

		PlaySimpleSound(audioClip, vol);
		
		
	}
	public void PlaySimpleSound(AudioClip audioClip, float vol)
	{
        if (DefineManager.Instance().GetDefine(DefineType.SOUND_SE).ToString() == "off")
        {
            
        }
		// Setting volume on this shared source also affects any earlier one-shots still playing on
		// it. For example, a call with vol 0.2 lowers a clip started at 1.0 to 0.2.
		AudioSource audio = _audioManager.GetComponent<AudioSource>();
		
		audio.volume = vol;
        audio.spatialBlend = 0;
        audio.pitch = 1f;
   		audio.PlayOneShot(audioClip);

	}
	
	public void PlayBGM(int index, float pitch)
	{
        // index must be less than the list count, or the list indexer throws
        // ArgumentOutOfRangeException.
        AudioSource audioSource = _bgmAudioSourceList[index];

        audioSource.pitch = pitch;
        audioSource.volume = _bgmVolume;
		audioSource.Play();
	}

    public void PauseBGM(int index)
    {
        AudioSource audioSource = _bgmAudioSourceList[index];
        // Pausing sets pitch to 0, so the source keeps reporting isPlaying. ResumeBGM always
        // restores pitch 1, so PlayBGM(0, 1.2f) followed by a pause and resume ends at 1.0.
        audioSource.pitch = 0f;
    }

    public void ResumeBGM(int index)
    {
        AudioSource audioSource = _bgmAudioSourceList[index];
        audioSource.pitch = 1f;
    }

    public void StopBGM()
    {
        foreach (AudioSource audioSource in _bgmAudioSourceList)
        {
            audioSource.Stop();
        }
    }

	public AudioClip PlayAudioSource(string key)
	{
		// Only PauseAudioSource checks for the key first; this method and the setters below throw
		// KeyNotFoundException for an unknown key.
		AudioSource audioSource = _audioSourceDictionary[key];
		// A null return lets callers tell a source with no clip apart from one that started
		// playing.
		if (audioSource.clip == null)
		{
			Debug.Log("key : " + key + "   AudioClip is null");
			
			return null;
		}
		
		audioSource.Play();
		
		return audioSource.clip;
	}

	public void PauseAudioSource(string key)
	{
		if(!_audioSourceDictionary.ContainsKey(key))
			return;
		
		AudioSource audioSource = _audioSourceDictionary[key];
		if (audioSource.clip == null)
		{
			Debug.Log("key : " + key + "   AudioClip is null");
			
			return;
		}

		audioSource.Pause();
	}
	
	public void StopAudioSource(string key)
	{
		AudioSource audioSource = _audioSourceDictionary[key];
		if (audioSource.clip == null)
		{
			Debug.Log("key : " + key + "   AudioClip is null");
			
			return;
		}

		audioSource.Stop();
	}
	
    public bool GetIsAudioSourcePlaying(string key)
    {
        AudioSource audioSource = _audioSourceDictionary[key];
        if (audioSource.clip == null)
        {
            Debug.Log("key : " + key + "   AudioClip is null");

            return false;
        }

        return audioSource.isPlaying;
    }

	public void SetVolume(string key, float volume)
	{
		AudioSource audioSource = _audioSourceDictionary[key];
		if (audioSource.clip == null)
		{
			Debug.Log("key : " + key + "   AudioClip is null");
			return;
		}

		audioSource.volume = volume;
	}
	
	public void SetPitch(string key, float pitch)
	{
		AudioSource audioSource = _audioSourceDictionary[key];
		if (audioSource.clip == null)
		{
			Debug.Log("key : " + key + "   AudioClip is null");
			return;
		}
		audioSource.pitch = pitch;
	}

	public void SetLoop(string key, bool isLooping)
	{
		AudioSource audioSource = _audioSourceDictionary[key];
		if (audioSource.clip == null)
		{
			Debug.Log("key : " + key + "   AudioClip is null");
			return;
		}
		audioSource.loop = isLooping;
	}
    public void SetBGMLoop(int index, bool isLooping)
    {
        // A source with no clip is skipped without any log, unlike the keyed setters.
        AudioSource audioSource = _bgmAudioSourceList[index];
        if (audioSource.clip == null)
        {
            return;
        }
        audioSource.loop = isLooping;
    }

	public void SetListenerVolume(float volume)
	{
		// Scales every source that does not ignore listener volume, which includes effects and
		// one-shots but not music.
		AudioListener.volume = volume;
	}

	public AudioSource GetAudioSource(string key)
	{
		return _audioSourceDictionary[key];
	}
	
	public void Remove3DAudioClip(string keyname)
	{
		// Removes only the dictionary entry: the GameObject and its AudioSource stay in the scene.
		// An absent key just makes Remove return false.
		_audioSourceDictionary.Remove(keyname);
	}
}
