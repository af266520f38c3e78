/*
 * Plays sound effects and background music through one lazily created controller that survives
 * scene loads, reusing AudioSource objects from a pool. The SoundPlay overloads apply a per-name
 * limit and a per-parent limit against playingSoundSourceDict. PlayClip then gets a playing source
 * from GetAudioSource, places it, and registers it under its name and parent. Sources leave that
 * registry through SoundStop, SoundAllStop, BGMStop or the end-of-clip coroutine, which pass the
 * object to CollectAudioSource so a later request for the same name can reuse it. Loaded clips are
 * cached by name in ClipSoureDict, so a successful Resources.Load is not repeated for that name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class AudioController : MonoBehaviour 
{
	/// <summary>
	/// Set only by the Instance getter.
	/// </summary>
	static private AudioController instance;
	/// <summary>
	/// Clip cache keyed by the sound name string, or by clip.name for clips passed in directly.
	/// LoadSoungResource and GetAudioSource fill it, and only Clear empties it.
	/// </summary>
	private Dictionary<string, AudioClip> ClipSoureDict = new Dictionary<string, AudioClip>();
	/// <summary>
	/// Registry of sounds attributed to a parent, as clip name to (parent transform to source). A
	/// parent holds at most one source per name. Entries go stale when a source object is
	/// destroyed, so readers check for null and remove such entries.
	/// </summary>
	private Dictionary<string, Dictionary<Transform, AudioSource>> playingSoundSourceDict = new Dictionary<string, Dictionary<Transform, AudioSource>>();
	/// <summary>
	/// Pool of stopped sound objects keyed by name. An object is reused only for a request with the
	/// same name, which is why a reused source keeps its original clip.
	/// </summary>
	private Dictionary<string, List<GameObject>> collectSourceDict = new Dictionary<string, List<GameObject>>();
    private Transform CollectedSourceParent;
    private Transform TwoDSourceParent;
    private Transform BGMParent;
    /// <summary>
    /// Per-name cap used by the SoundPlay checks. A new instance is admitted while Count &lt;= 2,
    /// so up to three instances of one name can be registered at once.
    /// </summary>
    private const int MaxAudioCount = 2;

    private const string ResourcePath = "Audio/";
    private const string StreamingAssetsPath = "";
    private AudioSource BGMAudioSource;
    /// <summary>
    /// lastBGM and currBGM hold the previous and current track for PlayLastBGM; ResetBGM sets both
    /// to AudioName.Null.
    /// </summary>
    private AudioName lastBGM;
    private AudioName currBGM;

    /// <summary>
    /// Max distance given to every newly created source. With linear rolloff, a 3D sound is silent
    /// beyond 35 units from the listener.
    /// </summary>
    private float Max3Distance = 35;

	static public AudioController Instance
	{
		get
		{
			if (instance == null)
			{
				// Creates the host object on first access and keeps it across scene loads, so the
				// pool, cache and registry persist between scenes.
				instance = new GameObject("AudioController").AddComponent<AudioController>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

    public void SoundPlay(AudioName name, Transform audioParent, bool loop = false, bool autoKill = true, float threeD = 1, bool unTimeScale = false, float volume = 1)
    {
        if (audioParent == null)
        {
            return;
        }

        // When XmlOperation.IsUnVoise() is true, nothing is played or registered.
        if(XmlOperation.IsUnVoise())
        {
            return;
        }

        // The enum member name is the lookup key. It is also the file name under Audio/ when the
        // clip has to be loaded.
        string audioname = name.ToString();
	    SoundPlay(audioname, audioParent, loop, autoKill, threeD, unTimeScale, volume);
    }

    public void SoundPlay(AudioClip clip, Transform audioParent, bool loop = false, bool autoKill = true, float threeD = 1, bool unTimeScale = false, float volume = 1)
    {
        if (XmlOperation.IsUnVoise())
        {
            return;
        }

        // Plays when the name is not registered yet, or when at most two instances are registered
        // and this parent has none; otherwise the request is dropped silently. The parent check
        // also keeps the Dictionary.Add in PlayClip from meeting a duplicate key.
        if (!playingSoundSourceDict.ContainsKey(clip.name)
            || (playingSoundSourceDict[clip.name].Count <= MaxAudioCount && !playingSoundSourceDict[clip.name].ContainsKey(audioParent)))
        {
            PlayClip(clip, loop, volume, autoKill, threeD, audioParent, unTimeScale);
        }
    }

    /// <summary>
    /// Uses the same admission rule as the clip overload but has no IsUnVoise check; the AudioName
    /// overload makes that check before forwarding here.
    /// </summary>
    public void SoundPlay(string audioname, Transform audioParent, bool loop = false, bool autoKill = true, float threeD = 1, bool unTimeScale = false, float volume = 1)
    {
        if (!playingSoundSourceDict.ContainsKey(audioname))
        {
            PlayClip(audioname, loop, volume, autoKill, threeD, audioParent, unTimeScale);
        }
        else if (playingSoundSourceDict[audioname].Count <= MaxAudioCount && !playingSoundSourceDict[audioname].ContainsKey(audioParent))
        {
            PlayClip(audioname, loop, volume, autoKill, threeD, audioParent, unTimeScale);
        }
    }

    /// <summary>
    /// Pauses only the source registered for this name and parent, and the entry stays registered.
    /// An entry whose source object has been destroyed is removed instead.
    /// </summary>
    public void SoundPause(string audioname, Transform audioParent)
    {
        if (playingSoundSourceDict.ContainsKey(audioname) && playingSoundSourceDict[audioname].ContainsKey(audioParent))
        {
            AudioSource source = playingSoundSourceDict[audioname][audioParent];
            if (source != null)
            {
                Debug.Log(string.Format("停止{0} 的{1} 音效", audioParent, audioname));
                source.Pause();
            }
            else
            {
                playingSoundSourceDict[audioname].Remove(audioParent);
            }
        }
    }

    /// <summary>
    /// Pauses every registered source but keeps the registry entries, so SoundAllResume can call
    /// Play on them again.
    /// </summary>
    public void SoundAllPause()
    {
        var player = playingSoundSourceDict.Keys;
        foreach (var audioname in player)
        {
            var sorc = playingSoundSourceDict[audioname].Keys;
            // The keys are copied into the list field first so that entries with a destroyed
            // parent or source can be removed during the loop without iterating the collection
            // being changed.
            list = new List<Transform>(sorc);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    playingSoundSourceDict[audioname].Remove(list[i]);
                    continue;
                }
                AudioSource source = playingSoundSourceDict[audioname][list[i]];
                if (source == null)
                {
                    playingSoundSourceDict[audioname].Remove(list[i]);
                    continue;
                }
                source.Pause();
            }
        }
    }

    /// <summary>
    /// Counterpart of SoundAllPause: it prunes destroyed entries the same way and calls Play on
    /// every remaining source.
    /// </summary>
    public void SoundAllResume()
    {
        var player = playingSoundSourceDict.Keys;
        foreach (var audioname in player)
        {
            var sorc = playingSoundSourceDict[audioname].Keys;
            list = new List<Transform>(sorc);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    Debug.Log(string.Format("List[{0}]IsNull", i));
                    playingSoundSourceDict[audioname].Remove(list[i]);
                    continue;
                }
                AudioSource source = playingSoundSourceDict[audioname][list[i]];
                if (source == null)
                {
                    Debug.Log(string.Format("source:[{0}][{1}] IsNull", audioname, i));
                    playingSoundSourceDict[audioname].Remove(list[i]);
                    continue;
                }
                source.Play();
            }
        }


    }

    /// <summary>
    /// Unlike the pause methods, this empties every name's inner dictionary. Live sources go to the
    /// pool, and every entry is removed whether or not its source still exists. The outer name keys
    /// remain with empty inner dictionaries.
    /// </summary>
    public void SoundAllStop()
    {
        var player = playingSoundSourceDict.Keys;
        foreach (var audioname in player)
        {
            var sorc = playingSoundSourceDict[audioname].Keys;
            list = new List<Transform>(sorc);
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] == null)
                {
                    Debug.Log(string.Format("List[{0}]IsNull", i));
                    playingSoundSourceDict[audioname].Remove(list[i]);
                    continue;
                }
                AudioSource source = playingSoundSourceDict[audioname][list[i]];
                if (source == null)
                {
                    Debug.Log(string.Format("source:[{0}][{1}] IsNull", audioname, i));
                }
                else
                {
                    CollectAudioSource(audioname, source.gameObject);
                }
                playingSoundSourceDict[audioname].Remove(list[i]);
            }
        }
    }

    /// <summary>
    /// A null parent is looked up as the shared 2D parent. An entry whose source was destroyed is
    /// removed as a side effect and reported as absent.
    /// </summary>
    public bool HasSound(AudioName name, Transform parent)
    {
        string audioname = name.ToString();
        if (parent == null)
        {
            parent = Get2DParent();
        }
        if (playingSoundSourceDict.ContainsKey(audioname) && playingSoundSourceDict[audioname].ContainsKey(parent))
        {
            AudioSource source = playingSoundSourceDict[audioname][parent];
            if (source != null)
            {
                return true;
            }
            playingSoundSourceDict[audioname].Remove(parent);
        }
        return false;
    }

    /// <summary>
    /// Preloads a clip into the cache so later plays skip Resources.Load. A name that is already
    /// cached, or not found under Audio/, leaves the cache unchanged.
    /// </summary>
    public void LoadSoungResource(AudioName name)
    {
        string audioname = name.ToString();
        if (ClipSoureDict.ContainsKey(audioname))
        {
            return;
        }
        String path = ResourcePath + audioname;
        var obj = Resources.Load<AudioClip>(path);
        if (obj == null)
        {
            return;
        }
        ClipSoureDict.Add(audioname, obj);
    }

 #region SoundControl

    public void SoundStop(AudioName name, Transform audioParent)
    {
        string audioname = name.ToString();
	    SoundStop(audioname, audioParent);
    }

    /// <summary>
    /// Pools the source registered for this name and parent and removes the entry. If the stopped
    /// source was an audible loop, another registered source of that name is unmuted so one loop
    /// keeps sounding, because PlayClip mutes loops started after the first.
    /// </summary>
    public void SoundStop(string audioname, Transform audioParent)
    {
        if (audioParent == null)
        {
            audioParent = Get2DParent();
        }
        if (playingSoundSourceDict.ContainsKey(audioname) && playingSoundSourceDict[audioname].ContainsKey(audioParent))
        {

            AudioSource source = playingSoundSourceDict[audioname][audioParent];
            bool loop = source != null && source.loop;
            bool mute = source != null && source.mute;
            if (source != null)
            {
                GameObject soundobj = source.gameObject;
                if (soundobj != null)
                {
                    CollectAudioSource(audioname, soundobj);
                }
            }
            playingSoundSourceDict[audioname].Remove(audioParent);
            if (loop && !mute)
            {
                SetOnlyOneLoopSoundActive(audioname);
            }
        }
    }

    /// <summary>
    /// Unmutes the first non-null source met while enumerating the name's dictionary and mutes
    /// every later one, so one of several same-name loops is heard. Example: with parents A, B and
    /// C registered and A stopped, B (first in enumeration) is unmuted and C muted.
    /// </summary>
    private void SetOnlyOneLoopSoundActive(string audioname)
    {
        if (playingSoundSourceDict.ContainsKey(audioname) && playingSoundSourceDict[audioname].Count > 0)
        {
            bool isActive = false;
            var player = playingSoundSourceDict[audioname].Keys;
            foreach (var parent in player)
            {
                AudioSource source = playingSoundSourceDict[audioname][parent];
                if (source != null)
                {
                    if(!isActive)
                    {
                        source.mute = false;
                        isActive = true;
                    }
                    else
                    {
                        source.mute = true;
                    }
                }
            }
        }
    }

    #endregion


 #region  BgmControl

    public void BGMSetVolume(float volume)
    {
        if (BGMAudioSource !=null)
        {
            BGMAudioSource.volume = volume;
        }
    }

    /// <summary>
    /// Replays the previous track, looping at full volume. The BGMPlay(AudioName) bookkeeping
    /// decides what lastBGM holds.
    /// </summary>
    public void PlayLastBGM()
    {
        BGMPlay(lastBGM, 1, true);
    }

    public void ResetBGM()
    {
        lastBGM = AudioName.Null;
        currBGM = AudioName.Null;
    }

    /// <summary>
    /// Restarts the current track by name with default volume and looping, without changing lastBGM
    /// or currBGM.
    /// </summary>
    public void BGMPlay()
    {
        if (currBGM == AudioName.Null)
        {
            return;
        }
        BGMPlay(currBGM.ToString());
    }

    /// <summary>
    /// Plays only when the name differs from currBGM, then shifts the history. Example: from reset,
    /// playing A gives last=A, curr=A; playing B gives last=A, curr=B; PlayLastBGM then plays A,
    /// giving last=B, curr=A. Requesting the current track again plays nothing and sets lastBGM to
    /// that same track.
    /// </summary>
    public void BGMPlay(AudioName name, float volume = 1,bool isLoop = true)
    {
        if (name == AudioName.Null)
        {
            return;
        }
        if (name != currBGM)
        {
            BGMPlay(name.ToString(), volume, isLoop);
        }

        if (lastBGM == AudioName.Null)
        {
            lastBGM = name;
        }
        else
        {
            lastBGM = currBGM;
        }
        currBGM = name;
    }


    /// <summary>
    /// When XmlOperation.IsUnMusic() is true it returns before BGMStop, so a track already playing
    /// is left alone. Otherwise the previous BGM source is pooled before the new track starts.
    /// </summary>
    public void BGMPlay(string bgmname = "BGM", float volume = 1, bool isLoop = true)
    {
        if(XmlOperation.IsUnMusic())
        {
            return;
        }

        BGMStop();
        if (bgmname != null)
        {
            PlayBGMSource(bgmname, volume, isLoop);
        }
    }

    public void BGMPause()
    {
        if (BGMAudioSource != null)
        {
            BGMAudioSource.Pause();
        }
    }

    /// <summary>
    /// The object's name is used as the pool key. Objects created by GetAudioSource are named after
    /// their sound, so a pooled BGM object can serve a later request for the same track. currBGM is
    /// cleared only when record is true.
    /// </summary>
    public void BGMStop(bool record = false)
    {
        if (BGMAudioSource != null && BGMAudioSource.gameObject)
        {
            if (record)
            {
                currBGM = AudioName.Null;
            }
            CollectAudioSource(BGMAudioSource.name, BGMAudioSource.gameObject);
            BGMAudioSource = null;
        }
    }

    public void BGMReplay()
    {
        if (BGMAudioSource != null)
        {
            BGMAudioSource.Play();
        }
    }

    #endregion

 #region audiosource control

    /// <summary>
    /// Returns an active, already playing source object for a clip passed in directly. A pooled
    /// object with the same name is reused with its own clip; otherwise a new object named after
    /// the clip is built with fixed pitch, spread and max distance. It returns null when the pooled
    /// object taken has no AudioSource.
    /// </summary>
    GameObject GetAudioSource(AudioClip clip, float volume, bool loop, float threeD, out AudioSource source)
    {
        GameObject soundobj = null;
        source = null;
        if (HaveSourceInPool(clip.name))
        {
            GameObject sourceObjInPool = GetAudioSourceInPool(clip.name);
            if (sourceObjInPool != null)
            {
                source = sourceObjInPool.GetComponent<AudioSource>();
                if (source != null)
                {
                    sourceObjInPool.SetActive(true);
                    soundobj = sourceObjInPool;
                    clip = source.clip;
                    source.enabled = true;
                    source.mute = false;
                    source.volume = volume;
                    source.Play();
                    source.loop = loop;
                    source.spatialBlend = threeD;
                    source.rolloffMode = AudioRolloffMode.Linear;
                }
            }
        }
        else
        {
            // Caches the passed clip under its name so later string-based plays of that name find
            // it without Resources.Load.
            if (!ClipSoureDict.ContainsKey(clip.name))
            {
                ClipSoureDict.Add(clip.name, clip);
            }
            GameObject newSourceObj = new GameObject(clip.name);
            source = newSourceObj.AddComponent<AudioSource>();
            soundobj = newSourceObj;
            source.enabled = true;
            source.mute = false;
            source.pitch = 1;                        //可调节音调
            source.spread = 1;                        //设置立体声
            source.maxDistance = Max3Distance;                     //声音线性衰减最大值
            source.volume = volume;
            source.clip = clip;
            source.Play();
            source.loop = loop;
            source.spatialBlend = threeD;
            source.rolloffMode = AudioRolloffMode.Linear;
        }

        return soundobj;
    }

    /// <summary>
    /// String-based counterpart. It reuses a pooled object of that name; otherwise it takes the
    /// clip from the cache, or loads it from Audio/ under a Resources folder and caches it on
    /// success. A missing resource returns null with a null clip, which PlayClip and PlayBGMSource
    /// treat as nothing to play.
    /// </summary>
    GameObject GetAudioSource(string audioName, float volume, bool loop, float threeD, out AudioClip clip, out AudioSource source)
    {
        GameObject soundobj = null;
        clip = null;
        source = null;
        if (HaveSourceInPool(audioName))
        { 
            GameObject sourceObjInPool = GetAudioSourceInPool(audioName);
            if (sourceObjInPool != null)
            {
                source = sourceObjInPool.GetComponent<AudioSource>();
                if (source != null)
                {
                    sourceObjInPool.SetActive(true);
                    soundobj = sourceObjInPool;
                    clip = source.clip;
                    source.enabled = true;
                    source.mute = false;
                    source.volume = volume;
                    source.Play();
                    source.loop = loop;
                    source.spatialBlend = threeD;
                    source.rolloffMode = AudioRolloffMode.Linear;
                }
            }
        }
        else
        {
            if(ClipSoureDict.ContainsKey(audioName))
            {
                clip = ClipSoureDict[audioName];
            }
            else
            {
                string soundpath = ResourcePath + audioName;
                clip = Resources.Load<AudioClip>(soundpath);
                if (clip == null)
                {
                    return soundobj;
                }
                ClipSoureDict.Add(audioName, clip);
            }
            GameObject newSourceObj = new GameObject(audioName);
            source = newSourceObj.AddComponent<AudioSource>();
            soundobj = newSourceObj;
            source.enabled = true;
            source.mute = false;
            source.pitch = 1;                        //可调节音调
            source.spread = 1;                        //设置立体声
			source.maxDistance = Max3Distance;                     //声音线性衰减最大值
            source.volume = volume;
            source.clip = clip;
            source.Play();
            source.loop = loop;
            source.spatialBlend = threeD;
            source.rolloffMode = AudioRolloffMode.Linear;
        }

        return soundobj;
    }

    private void PlayBGMSource(string bgmName, float volume = 1, bool isloop = false)
    {
        AudioClip clip = null;
        AudioSource source = null;
        // threeD is passed as 0, so the BGM source has a spatialBlend of 0 and is fully 2D.
        GameObject soundobj = GetAudioSource(bgmName, volume, isloop, 0, out clip, out source);
        if (soundobj == null)
        {
            return;
        }
        // The BGM object goes under the BGM parent, which is kept across scene loads.
        ScriptHelper.LocalReset(soundobj.transform, GetBGMParent());

        BGMAudioSource = source;
    }


    /// <summary>
    /// Starts a sound and registers it under the clip name and audioParent. A sound with non-zero
    /// threeD is placed under audioParent; a pure 2D sound goes under the shared 2D parent but is
    /// still registered under audioParent.
    /// </summary>
    private void PlayClip(AudioClip clip, bool loop, float volume, bool autoKill, float threeD, Transform audioParent, bool unTimeScale)
    {
        AudioSource source = null;
        GameObject soundobj = GetAudioSource(clip, volume, loop, threeD, out source);
        if (soundobj == null || source == null || clip == null)
        {
            return;
        }
        if (threeD != 0)
        {
            ScriptHelper.LocalReset(soundobj.transform, audioParent);
        }
        else
        {
            ScriptHelper.LocalReset(soundobj.transform, Get2DParent());
        }
        // Only non-looping sounds with autoKill get the end-of-clip coroutine. Loops, and sounds
        // with autoKill false, stay registered until stopped explicitly.
        if(!loop && autoKill )
        {
            Coroutine co = StartCoroutine(PlayClipEndDestroy(source, clip, soundobj, clip.name, audioParent, autoKill, unTimeScale));
        }

        if (!playingSoundSourceDict.ContainsKey(clip.name))
        {
            playingSoundSourceDict.Add(clip.name, new Dictionary<Transform, AudioSource>());
        }
        playingSoundSourceDict[clip.name].Add(audioParent, source);

        // A loop added while another instance of the name is registered starts muted, so
        // overlapping loops of one name are not heard together. Count > 1 means this one was not
        // the first.
        if (loop && playingSoundSourceDict[clip.name].Count > 1)
        {
            source.mute = true;
        }
    }

    private void PlayClip(string audioName, bool loop, float volume, bool autoKill, float threeD, Transform audioParent, bool unTimeScale)
    {
        AudioClip clip = null;
        AudioSource source = null;
        GameObject soundobj = GetAudioSource(audioName, volume, loop, threeD, out clip, out source);
        if (soundobj == null || source == null || clip == null)
        {
            return;
        }
        if (threeD != 0)
        {
            ScriptHelper.LocalReset(soundobj.transform, audioParent);
        }
        else
        {
            ScriptHelper.LocalReset(soundobj.transform, Get2DParent());
        }
        if (!loop && autoKill)
        {
            Coroutine co = StartCoroutine(PlayClipEndDestroy(source, clip, soundobj, audioName, audioParent, autoKill, unTimeScale));
        }

        if (!playingSoundSourceDict.ContainsKey(audioName))
        {
            playingSoundSourceDict.Add(audioName, new Dictionary<Transform, AudioSource>());
        }
        playingSoundSourceDict[audioName].Add(audioParent, source);
        if (loop && playingSoundSourceDict[clip.name].Count > 1)
        {
            source.mute = true;
        }
    }

    private void ReplayClip(string audioName, Transform audioParent, bool autoKill, bool unTimeScale)
    {
        var audiotarget = audioParent.transform.Find(audioName);
        if (audiotarget == null)
        {
            return;
        }
        var source = audiotarget.GetComponent<AudioSource>();
        if (source == null)
        {
            return;
        }
        AudioClip clip = source.clip;
        if(clip == null)
        {
            return;
        }
        source.Play();
        PlayClipEndDestroy(source, clip, audiotarget.gameObject, audioName, audioParent, autoKill, unTimeScale);
    }

    /// <summary>
    /// Waits for the clip's length, then pools the source and drops its entry. It does this only if
    /// the entry for this name and parent still points at this same source, so a newer sound
    /// registered there after a stop is left alone.
    /// </summary>
    IEnumerator PlayClipEndDestroy(AudioSource theSource, AudioClip clip, GameObject soundobj, string audioName, Transform audioParent, bool autoKill, bool unTimeScale)
    {
        if (soundobj == null || !autoKill)
        {
            yield break;
        }
        if (unTimeScale)
        {
            // Real-time wait of clip.length seconds, unaffected by Time.timeScale.
            yield return GetYieldTimeWithoutTimeScale(clip.length);
        }
        else
        {
            // Waits, through Yielders.GetWaitForSeconds, for clip.length × Time.timeScale clamped
            // to at least 0.25. Example: a 2 s clip at timeScale 0.5 gives 1; a 0.1 s clip at
            // timeScale 1 gives 0.25.
            float duration = Mathf.Clamp(clip.length * Time.timeScale, 0.25f, float.MaxValue);
            yield return Yielders.GetWaitForSeconds(duration);
        }
        bool stillOwned = playingSoundSourceDict.ContainsKey(audioName) && playingSoundSourceDict[audioName].ContainsKey(audioParent)
            && playingSoundSourceDict[audioName][audioParent] == theSource;
        if (theSource != null && stillOwned)
        {
            GameObject soundObj = theSource.gameObject;
            if (soundObj != null)
            {
                CollectAudioSource(audioName, soundObj);
            }
        }

        //删除
        if (stillOwned)
        {
            playingSoundSourceDict[audioName].Remove(audioParent);
        }
    }

    private void SetCurrSound(string audioName)
    {
        if (playingSoundSourceDict.ContainsKey(audioName) && playingSoundSourceDict[audioName].Count > 0)
        {
            float maxTime = -1;
            AudioSource theSource = null;
            var player = playingSoundSourceDict[audioName].Values;
            foreach (var source in player)
            {
                if (source == null)
                {
                    continue;
                }
                if (source.isPlaying && source.time > 0)
                {
                    if (source.time > maxTime)
                    {
                        theSource = source;
                    }
                }
            }
            theSource.mute = false;
        }
    }


    #endregion      

    //获取背景音乐播放器父物体
    private Transform GetBGMParent()
    {
        // Created once and kept across scene loads, like the controller itself.
        if (BGMParent == null)
        {
            BGMParent = new GameObject("BGMParent").transform;
            DontDestroyOnLoad(BGMParent.gameObject);
        }
        return BGMParent;
    }

    //获取2D声音播放器父物体
    private Transform Get2DParent()
    {
        // Not kept across scene loads, so after a scene change Unity's null comparison becomes
        // true and the parent is created again on first use.
        if (TwoDSourceParent == null)
        {
            TwoDSourceParent = new GameObject("TwoDSourceParent").transform;
        }
        return TwoDSourceParent;
    }

    /// <summary>
    /// Scratch list that the SoundAll methods reuse for their key snapshot.
    /// </summary>
    List<Transform> list;

    #region 回收复用
    //回收复用声音播放器
    private void CollectAudioSource(string audioName, GameObject obj)
    {
        // When the pool parent has to be created (first use, or after a scene load destroyed it),
        // the pool is emptied so nothing collected under an earlier parent is handed out.
        if(CollectedSourceParent == null)
        {
            CollectedSourceParent = new GameObject("CollectedSourceParent").transform;
            collectSourceDict.Clear();
        }

        if (obj == null)
        {
            return;
        }
        ScriptHelper.LocalReset(obj.transform, CollectedSourceParent, false);

        if (!collectSourceDict.ContainsKey(audioName))
        {
            collectSourceDict.Add(audioName, new List<GameObject>());
        }
        collectSourceDict[audioName].Add(obj);
    }

    /// <summary>
    /// Precondition: HaveSourceInPool(audioName) is true. It takes the oldest pooled object at
    /// index 0 and removes it from the pool.
    /// </summary>
    GameObject GetAudioSourceInPool(string audioName)
    {
        GameObject newObj = collectSourceDict[audioName][0];
        collectSourceDict[audioName].Remove(newObj);
        return newObj;
    }

    private bool HaveSourceInPool(string audioName)
    {
        bool have = false;

        // Only index 0 is checked, because GetAudioSourceInPool hands out that entry. A destroyed
        // object there makes the name count as empty, so a new object is built and the list is
        // left unchanged.
        if (collectSourceDict != null && collectSourceDict.ContainsKey(audioName))
        {
            List<GameObject> objList = collectSourceDict[audioName];
            if (objList != null && objList.Count > 0
                && objList[0] != null)
            {
                have = true;
            }
        }

        return have;
    }
    #endregion

    /// <summary>
    /// Forgets every registered, pooled and cached entry without stopping or destroying any source
    /// object.
    /// </summary>
    public void Clear()
    {
        playingSoundSourceDict.Clear();
        collectSourceDict.Clear();
        ClipSoureDict.Clear();
    }


    /// <summary>
    /// Polls Time.realtimeSinceStartup once per frame until time seconds have passed, so the wait
    /// also proceeds at timeScale 0.
    /// </summary>
    private IEnumerator GetYieldTimeWithoutTimeScale(float time)
    {
        float startTime = Time.realtimeSinceStartup;
        float targetTime = startTime + time;
        while (Time.realtimeSinceStartup < targetTime)
        {
            yield return null;
        }
    }
}
