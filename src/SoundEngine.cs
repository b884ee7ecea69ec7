/*
 * Static front end over the Wwise AkSoundEngine API, with shared state held in static fields.
 * Initialise creates the ClientSoundSettings component and the sound engine object, SetListener
 * builds the listener object, and one-shot sound objects share a lazily created parent. Initialise
 * must run before the settings-based members, and SetListener before UI sounds, advice and
 * SoundListenerPosition, since these use the fields directly. Only the two volume setters call
 * Initialise themselves. Main menu music loads its own bank and unloads it when the start event
 * ends.
 */
using System;
using UnityEngine;

public static class SoundEngine
{
    public static string GetGrazerActionButtonSound(string capabilityName)
    {
        return ms_soundSettings.GetGrazerActionButtonSound(capabilityName);
    }

    public static string GetStructureActionButtonSound(string capabilityName)
    {
        return ms_soundSettings.GetStructureActionButtonSound(capabilityName);
    }

    public static string GetStructureActionDeferredSound(string capabilityName)
    {
        return ms_soundSettings.GetStructureActionDeferredSound(capabilityName);
    }

    public static void SetCurrentLanguage(string value)
    {
        AkSoundEngine.SetCurrentLanguage(value);
    }

    public static Vector3 SoundListenerPosition
    {
        get { return ms_soundListener.transform.position; }
    }

    /// <summary>
    /// Each read draws a fresh random value between the configured minimum and maximum, so two
    /// reads give different values.
    /// </summary>
    public static float BattleVocalIdleHumanTime
    {
        get
        {
            return UnityEngine.Random.Range(ms_soundSettings.BattleVocalIdleHumanMinTime, ms_soundSettings.BattleVocalIdleHumanMaxTime);
        }
    }

    public static float BattleVocalIdleHorseTime
    {
        get
        {
            return UnityEngine.Random.Range(ms_soundSettings.BattleVocalIdleHorseMinTime, ms_soundSettings.BattleVocalIdleHorseMaxTime);
        }
    }

    public static float BattleVocalChargeHumanTime
    {
        get
        {
            return UnityEngine.Random.Range(ms_soundSettings.BattleVocalChargeHumanMinTime, ms_soundSettings.BattleVocalChargeHumanMaxTime);
        }
    }

    public static float BattleVOFightingTime
    {
        get
        {
            return UnityEngine.Random.Range(ms_soundSettings.BattleVOFightingMinTime, ms_soundSettings.BattleVOFightingMaxTime);
        }
    }

    public static float BattleVOTauntingTime
    {
        get
        {
            return UnityEngine.Random.Range(ms_soundSettings.BattleVOTauntingMinTime, ms_soundSettings.BattleVOTauntingMaxTime);
        }
    }

    public static float BattleMaxAnimationDistance
    {
        get
        {
            return ms_soundSettings.MaxAnimationDistance;
        }
    }

    public static float BattleNumberOfAnimationSoldiers
    {
        get
        {
            return ms_soundSettings.NumberOfAnimationSoldiers;
        }
    }

    /// <summary>
    /// Repeat calls return at once, because ms_soundEngineInstance is already set. The settings
    /// instance goes under the client's setups group when one exists.
    /// </summary>
    public static void Initialise()
    {
        if (ms_soundEngineInstance != null)
        {
            return;
        }

        ms_soundSettings = ((GameObject)UnityEngine.Object.Instantiate(Resources.Load("ClientSoundSettings"))).GetComponent<ClientSoundSettings>();
        ms_soundEngineInstance = UnityEngine.Object.Instantiate(ms_soundSettings.SoundEngineObject);

        Transform setupsGroup = KingdomsClient.Client.Instance.SetupsGroup;
        if (setupsGroup != null)
        {
            ms_soundSettings.gameObject.transform.parent = setupsGroup.transform;
        }
    }

    /// <summary>
    /// The flag is set after both loads whatever they return, so later calls do nothing.
    /// </summary>
    public static void LoadGlobalBanks()
    {
        if (!ms_loadedGlobalBanks)
        {
            LoadBank("Global.bnk");
            LoadBank("GlobalLocalised.bnk");
            ms_loadedGlobalBanks = true;
        }
    }

    public static void LoadBank(string bankName)
    {
        uint bankId;
        // Loads into the default pool; the returned bank id is not kept, and a non-success result
        // is not reported.
        AKRESULT result = AkSoundEngine.LoadBank(bankName, AkSoundEngine.AK_DEFAULT_POOL_ID, out bankId);
        if (result != AKRESULT.AK_Success)
        {
        }
    }

    /// <summary>
    /// Object.Destroy takes effect at the end of the frame, so the old and new listener briefly
    /// coexist.
    /// </summary>
    public static void SetListener(GameObject camera, CameraType type)
    {
        if (ms_soundListener != null)
        {
            UnityEngine.Object.Destroy(ms_soundListener);
        }

        ms_soundListener = new GameObject("Sound Listener");
        ms_soundListener.transform.parent = camera.transform;
        ms_soundListener.transform.position = camera.transform.position;
        ms_soundListener.transform.rotation = camera.transform.rotation;

        // Translate works in the listener's own space, so the offset moves it along the camera's
        // forward axis. CameraType.None gets no offset.
        switch (type)
        {
            case CameraType.Battle:
                {
                    ms_soundListener.transform.Translate(0.0f, 0.0f, ms_soundSettings.ListenerOffsetBattle);
                    break;
                }

            case CameraType.Realm:
                {
                    ms_soundListener.transform.Translate(0.0f, 0.0f, ms_soundSettings.ListenerOffsetRealm);
                    break;
                }
        }

        ms_soundListener.AddComponent(typeof(AkAudioListener));
    }

    // getters
    public static Transform SoundGroupNode
    {
        get
        {
            // Unity's overloaded null check treats a destroyed node as null, so a new one is made
            // on the next access.
            if (ms_soundGroupNode == null)
            {
                ms_soundGroupNode = new GameObject("Sounds").transform;
            }
            return ms_soundGroupNode;
        }
    }

    // sound playing
    public static void TriggerOneShotSound(uint soundEvent, Vector3 position)
    {
        // Each call adds a new GameObject under SoundGroupNode at the given position and passes
        // the event to its AkOneShotSound component.
        GameObject soundDummy = new GameObject("One Shot Sound");
        soundDummy.transform.parent = SoundGroupNode;
        soundDummy.transform.position = position;

        var oneShotSound = soundDummy.AddComponent<AkOneShotSound>();
        oneShotSound.soundEvent = soundEvent;
    }

    public static void TriggerOneShotSound(string soundEvent, Vector3 position)
    {
        // The event name appears in the object name and is converted to its numeric id for the
        // component.
        GameObject soundDummy = new GameObject("One Shot Sound(" + soundEvent + ")");
        soundDummy.transform.parent = SoundGroupNode;
        soundDummy.transform.position = position;

        var oneShotSound = soundDummy.AddComponent<AkOneShotSound>();
        oneShotSound.soundEvent = AkSoundEngine.GetIDFromString(soundEvent);
    }

    public static void TriggerUISound(uint soundEvent)
    {
        // Posted on the listener object, so SetListener must have run first.
        AkSoundEngine.PostEvent(soundEvent, ms_soundListener);
    }

    public static void TriggerUISound(string soundEvent)
    {
        AkSoundEngine.PostEvent(soundEvent, ms_soundListener);
    }

    public static void TriggerAdvice(string name)
    {
        // For example, name "intro" posts the event "play_intro".
        AkSoundEngine.PostEvent(string.Format("play_{0}", name), ms_soundListener);
    }

    public static void StopAdvice()
    {
        AkSoundEngine.PostEvent("global_stop_advice", ms_soundListener);
    }

    public static void SetListenerMusicPercent(int value)
    {
        // Calls Initialise first so volume can be set before other setup. The value goes to a
        // global parameter, not to one object.
        Initialise();
        AkSoundEngine.SetRTPCValue("global_music_volume", value);
    }

    public static void SetListenerSoundPercent(int value)
    {
        Initialise();
        AkSoundEngine.SetRTPCValue("global_sfx_volume", value);
    }

    public static void PlayMainMenuMusic()
    {
        // Only StopMainMenuMusic clears this flag, so after the event ends by itself, further
        // calls stay ignored until Stop is called.
        if (ms_playingMainMenuMusic)
        {
            return;
        }

        AkBankManager.LoadBank("MenuMusic.bnk");

        // The end-of-event callback unloads the bank once this event finishes.
        AkSoundEngine.PostEvent("global_music_menu_start", ms_soundEngineInstance, (uint) AkCallbackType.AK_EndOfEvent, UnloadMenuMusicBank, null);
        ms_playingMainMenuMusic = true;
    }

    public static void StopMainMenuMusic()
    {
        if (ms_playingMainMenuMusic)
        {
            AkSoundEngine.PostEvent("global_music_menu_stop", ms_soundEngineInstance);
            ms_playingMainMenuMusic = false;
        }
    }

    /// <summary>
    /// Matches the Ak callback signature; its arguments are ignored.
    /// </summary>
    private static void UnloadMenuMusicBank(object in_cookie, AkCallbackType in_type, object in_info)
    {
        AkBankManager.UnloadBank("MenuMusic.bnk");
    }

    private static GameObject ms_soundListener = null;
    private static Transform ms_soundGroupNode;
    private static bool ms_loadedGlobalBanks;
    private static ClientSoundSettings ms_soundSettings;
    private static GameObject ms_soundEngineInstance;
    private static bool ms_playingMainMenuMusic;

    public enum CameraType
    {
        Battle = 0,
        Realm = 1,
        None = 2,
    }
}
