/*
 * Plays the game's music and sound effects from a Neuron node. On the initialise message it
 * registers itself as the shared AudioFacade, obtains its music volume, sfx volume and mute
 * property neurons, and hooks a relay into the tick relay list so that tick messages drive Update.
 * Audio sources are found or created lazily under the scene's AudioListener: a looping music
 * source, a shared sfx source and a pool of positioned sources. Each tick, Update ramps the global
 * listener volume toward the mute state and steps any music fade using real time. playNewMusicClip
 * either switches tracks at once, fades the new track in, or queues it behind a fade-out that
 * Update later completes.
 */
using System;
using DeepThought;
using UnityEngine;


[ObjectFactory("AudioFacade")]
public class AudioFacade : Neuron
{
    /// <summary>
    /// Intialise sets these, and the musicVolume, sfxVolume and isMute properties read and write
    /// through them, so those properties need initialise to have run first.
    /// </summary>
    private Neuron musicVolumeNeuron;
    private Neuron sfxVolumeNeuron;
    private Neuron muteNeuron;

    private AudioListener audioListner;
    private Type audioListenerType = typeof (AudioListener);

    private AudioSource musicSource;
    private AudioSource sfxSource;

    /// <summary>
    /// The musicVolume getter scales the stored value by this: a stored 0.5 reaches the music
    /// source as 0.2.
    /// </summary>
    public const float MUSIC_MASTER_MODIFIER = 0.4f;
    public const float SFX_MASTER_MODIFIER = 1f;
    /// <summary>
    /// Seconds for the listener volume to ramp fully between 0 and 1 when mute changes.
    /// </summary>
    public const float MUTE_FADE_TIME = 0.75f;

    /// <summary>
    /// Slot used by the last pooled sound; playSFXFromPool advances it before use, so the first
    /// call plays from slot 1.
    /// </summary>
    private int currentPoolPos;
    private AudioSource[] sfxSourcePool = new AudioSource[5];

    private const string SFX_VOLUME_STRING = "SFXVolume";
	private const string MUSIC_VOLUME_STRING = "MusicVolume";
	private const string IS_MUTE_STRING = "IsMute";
	
    private const string SFX_SOURCE_STRING = "SFXSource";
    private const string MUSIC_SOURCE_STRING = "MusicSource";

    /// <summary>
    /// Seconds between the last two ticks, measured with realtimeSinceStartup so fades keep running
    /// when the time scale is zero. On the first tick lastFrameTime is 0, so the delta is the whole
    /// time since startup.
    /// </summary>
    public static float REAL_DELTA_TIME = 0;

    /// <summary>
    /// Clip waiting for the current fade-out to reach zero; Update then starts it.
    /// </summary>
    private AudioClip nextMusicClip;
    private float lastFrameTime;

    /// <summary>
    /// Multiplier from 0 to 1 applied to musicVolume while a fade runs.
    /// </summary>
    private float fadeRatio;
    private float fadeTime;
    /// <summary>
    /// Whether the queued clip fades in when it starts.
    /// </summary>
    private bool doFadeInNext;
    /// <summary>
    /// If both flags are set, Update fades in, because the step direction depends only on
    /// doFadeInMusic.
    /// </summary>
    private bool doFadeOutMusic;
    private bool doFadeInMusic;


    public AudioFacade(
        Neuron parent, CreationParameters parameters): base(parent, parameters)
    {
    }


    public override void onMessage(Neuron messageItem, Neuron resultItem)
    {
        // The base handler runs before the dispatch; only the initialise and tick messages are
        // acted on here.
        base.onMessage(messageItem, resultItem);

        switch (messageItem.getName())
        {
            case INITIALISE_STRING:
                Intialise();
                break;
            case TICK_STRING:
                Update();
                break;
            default:
                break;
        }
    }


    private void Intialise()
    {
        // Lets other code, such as SceneMusicStarter, reach this node through
        // Facades<AudioFacade>.Instance.
        Facades<AudioFacade>.Register(this);
        // The defaults 0.5, 0.5 and false are passed to VerifyProperty as text.
        this.musicVolumeNeuron = Extensions.VerifyProperty(this, MUSIC_VOLUME_STRING, "0.5");
        this.sfxVolumeNeuron = Extensions.VerifyProperty(this, SFX_VOLUME_STRING, "0.5");
        this.muteNeuron = Extensions.VerifyProperty(this, IS_MUTE_STRING, "false");

        // The listener may not exist yet; the result is ignored because every play method retries
        // the search.
        this.FindMainAudioListener();

        // Setup the tick relay for updating
        Neuron tickRelayList = Facades<DeepThoughtRoot>.Instance.GetTickRelayList();
        Relay tickRelay = Extensions.CreateNode(getName() + "_relay", "relay", tickRelayList, string.Empty) as Relay;
        tickRelay.SetTarget(this);
    }


    private void Update()
    {
        // Example: ticks at 10.0 s and 10.1 s give 0.1 s.
        REAL_DELTA_TIME = Time.realtimeSinceStartup - lastFrameTime;
        lastFrameTime = Time.realtimeSinceStartup;

        // Handle mute state
        if (isMute && AudioListener.volume > 0)
        {
            // Example: a 0.25 s delta removes 0.25 / 0.75 = 1/3 of the volume, so a full mute
            // takes 0.75 s.
            AudioListener.volume = Mathf.Clamp01(AudioListener.volume - (REAL_DELTA_TIME / MUTE_FADE_TIME));
        }
        else if (!isMute && AudioListener.volume < 1)
        {
            AudioListener.volume = Mathf.Clamp01(AudioListener.volume + (REAL_DELTA_TIME / MUTE_FADE_TIME));
        }

        // Update music fading
        if (doFadeOutMusic || doFadeInMusic)
        {
            // With no music source there is nothing to fade, so the request is dropped.
            if (musicSource == null)
            {
                doFadeOutMusic = false;
                doFadeInMusic = false;
            }
            else
            {
                // Example: with fadeTime 0.5 and a 0.1 s delta, the ratio moves by 0.2 per tick. A
                // fadeTime of 0 makes the step infinite once any time has passed, so the clamp
                // finishes the fade in that tick.
                fadeRatio = Mathf.Clamp01(fadeRatio + REAL_DELTA_TIME / fadeTime * (doFadeInMusic ? 1 : -1));
                musicSource.volume = musicVolume * fadeRatio;

                // The fade-out has finished. Because the source is stopped here, playNewMusicClip
                // takes its immediate path for the queued clip, reusing the same fadeTime.
                if (fadeRatio <= 0)
                {
                    doFadeOutMusic = false;
                    musicSource.Stop();
                    musicSource.clip = null;

                    if (nextMusicClip != null)
                    {
                        playNewMusicClip(nextMusicClip, doFadeInNext, fadeTime);
                        nextMusicClip = null;
                    }
                }
                else if (fadeRatio >= 1)
                {
                    doFadeInMusic = false;
                }
            }
        }
    }


    private bool FindMainAudioListener()
    {
        // A cached listener means the sources and the pool already exist.
        if (audioListner != null)
        {
            return true;
		}
		
		// Takes whichever active AudioListener Unity returns first.
		audioListner = UnityEngine.Object.FindObjectOfType( audioListenerType ) as AudioListener;

        if (audioListner == null)
        {
            return false;
        }

        // The music and sfx sources live as named children of the listener's object and are reused
        // if they are already there.
        GetSourceChild(audioListner.transform, out musicSource, MUSIC_SOURCE_STRING);
        musicSource.loop = true;

        GetSourceChild(audioListner.transform, out sfxSource, SFX_SOURCE_STRING);

        // Only empty slots are filled. Linear rolloff gives full volume within 10 units and
        // silence at 20.
        for (int i = 0; i < sfxSourcePool.Length; i++)
        {
            if (sfxSourcePool[i] == null)
            {
                sfxSourcePool[i] = new GameObject("sfxPool", typeof(AudioSource)).audio;
                sfxSourcePool[i].transform.parent = audioListner.transform;
                sfxSourcePool[i].rolloffMode = AudioRolloffMode.Linear;
                sfxSourcePool[i].minDistance = 10;
                sfxSourcePool[i].maxDistance = 20;
            }
        }

        return audioListner != null;
    }


    private void GetSourceChild(Transform parent, out AudioSource source, string name)
    {
        Transform treeChild = parent.Find(name);

        if (treeChild == null)
        {
            treeChild = new GameObject().transform;
            treeChild.parent = parent;
            treeChild.localRotation = Quaternion.identity;
            // The new child sits up to 0.01 units behind the parent on local z.
            treeChild.localPosition = new Vector3(0, 0, -UnityEngine.Random.value * 0.01f);
            treeChild.gameObject.name = name;

            source = treeChild.gameObject.AddComponent<AudioSource>();
        }
        else
        {
            // An existing child that has no AudioSource gets one added.
            source = treeChild.gameObject.GetComponent<AudioSource>();

            if (source == null)
            {
                source = treeChild.gameObject.AddComponent<AudioSource>();
            }
        }
    }


    /// <summary>
    /// Returns false only when no listener can be found; it returns true when the clip is already
    /// playing, when it is queued, or when it starts.
    /// </summary>
    public bool playNewMusicClip(AudioClip newMusicClip, bool doFadeIn, float fadeTime = 0.5f, bool doFadeoutCurrent = false)
    {
        if (!FindMainAudioListener())
        {
            if (Debug.isDebugBuild == true)
            {
                Debug.Log("AUDIO FACADE: Unable to find audio listner. Cannot play new music track [" + newMusicClip.name + "].");
            }
            return false;
        }

        // The same clip is left running, and its fade state is untouched.
        if (musicSource.isPlaying == true && musicSource.clip == newMusicClip)
        {
            if (Debug.isDebugBuild == true)
            {
                Debug.Log("AUDIO FACADE: Already playing music track [" + newMusicClip.name + "].");
            }
            return true;
        }

        // The new clip is only queued here; Update starts it once the fade-out reaches zero, and
        // both fades take the fadeTime passed in.
        if (musicSource.isPlaying == true && doFadeoutCurrent)
        {
            this.fadeTime = fadeTime;
            doFadeOutMusic = true;
            doFadeInMusic = false;
            doFadeInNext = doFadeIn;
            nextMusicClip = newMusicClip;
            
            if (Debug.isDebugBuild == true)
            {
                Debug.Log("AUDIO FACADE: Fading out current track.");
            }
            return true;
        }

        // Stop old track then play new track
        doFadeOutMusic = false;
        musicSource.Stop();
       
        musicSource.clip = newMusicClip;

        if (doFadeIn)
        {
            this.fadeTime = fadeTime;
            // Starts silent; Update raises fadeRatio to 1 over fadeTime.
            musicSource.volume = 0;
            fadeRatio        = 0;
            doFadeInMusic = true;

            if (Debug.isDebugBuild == true)
            {
                Debug.Log("AUDIO FACADE: Fading in new track.");
            }
        }
        else
        {
            if (Debug.isDebugBuild == true)
            {
                Debug.Log("AUDIO FACADE: Playing new track.");
            }
            musicSource.volume = musicVolume;
            // A ratio of 1 keeps later fades and volume changes consistent with full volume.
            fadeRatio = 1;
        }

        musicSource.Play();
        return true;
    }

    /// <summary>
    /// A fadeTime of zero or less stops the music at once. Otherwise Update fades from the current
    /// fadeRatio: at 0.4 with fadeTime 0.5, the fade-out takes 0.2 s.
    /// </summary>
    public void fadeOutMusic(float fadeTime = 0.5f)
    {
        if (fadeTime <= 0)
        {
            musicSource.Stop();
            musicSource.clip = null;
            return;
        }

        // Any clip already queued by playNewMusicClip stays queued and still starts when this fade
        // ends.
        this.fadeTime = fadeTime;
        doFadeOutMusic = true;
        doFadeInMusic = false;
    }


    public float musicVolume
    {
        get
        {
            return musicVolumeNeuron.Number * MUSIC_MASTER_MODIFIER;
        }
        set
        {
            // Example: 1.5 is stored as 1, and the getter then returns 0.4.
            float musicVolume = Mathf.Clamp01(value);
            this.musicVolumeNeuron.Number = musicVolume;

            if (musicSource != null)
            {
                // During a fade the current ratio is kept, so a volume change does not jump past
                // the fade.
                musicSource.volume = doFadeOutMusic || doFadeInMusic ? this.musicVolume * fadeRatio : this.musicVolume;
            }
        }
    }


    public float sfxVolume
    {
        get
        {
            return sfxVolumeNeuron.Number * SFX_MASTER_MODIFIER;
        }
        set
        {
            float sfxVolume = Mathf.Clamp01(value);
            this.sfxVolumeNeuron.Number = sfxVolume;

            if (sfxSource != null)
            {
                sfxSource.volume = sfxVolume;
            }
        }
    }


    public bool isMute
    {
        get
        {
            // Setting this only changes the flag; Update ramps the listener volume over the
            // following ticks.
            return muteNeuron.Boolean;
        }
        set
        {
            this.muteNeuron.Boolean = value;
        }
    }


    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so every element can be chosen
    /// with equal chance.
    /// </summary>
    public void playSFX(AudioAndVolume[] possibleSFX, AudioSource source = null)
    {
        if (possibleSFX == null || possibleSFX.Length == 0)
        {
            return;
        }

        playSFX(possibleSFX[UnityEngine.Random.Range(0, possibleSFX.Length)], source);
    }


    public void playSFX(AudioAndVolume sfx, AudioSource source = null)
    {
        if (source == null)
        {
            // Falls back to the shared sfx source, searching for the listener if that source is
            // not set yet.
            if (sfxSource == null
                && !FindMainAudioListener())
            {
                Debug.LogWarning("AudioFacade: Unable to find any sfx sources. Cannot play sfx.");
                return;
            }
            source = sfxSource;
        }

        // A disabled source skips the sound without any log.
        if (source.enabled == false)
        {
            return;
        }

        // This changes minDistance on any source used, including one passed in by the caller, and
        // the change stays after the call.
        source.minDistance = 5;

        // Example: sfxVolume 0.5 and volumeRatio 0.8 give 0.4.
        source.volume = sfxVolume * sfx.volumeRatio;
        source.PlayOneShot(sfx.soundEffect);
    }


    public void playSFXFromPool(AudioAndVolume[] possibleSFX, Vector3 pos)
    {
        // The pool is built with the listener, which may come after initialise.
        if (!FindMainAudioListener())
        {
            return;
        }

        // With five slots the order is 1, 2, 3, 4, 0, 1 and so on, so a sixth overlapping sound
        // restarts the slot used five calls earlier.
        currentPoolPos++;
        if (currentPoolPos >= sfxSourcePool.Length)
        {
            currentPoolPos = 0;
        }

        sfxSourcePool[currentPoolPos].transform.position = pos;
        // Passing oneShot as false sets the slot's clip and plays it, so each slot holds one sound
        // at a time.
        this.playSFXNoMinDist(possibleSFX, sfxSourcePool[currentPoolPos], false);
    }


    public void playSFXNoMinDist(AudioAndVolume[] possibleSFX, AudioSource source = null, bool oneShot = true)
    {
        if (possibleSFX == null || possibleSFX.Length == 0)
        {
            return;
        }
        playSFXNoMinDist(possibleSFX[UnityEngine.Random.Range(0, possibleSFX.Length)], source, oneShot);
    }


    public void playSFXNoMinDist(AudioAndVolume sfx, AudioSource source = null, bool oneShot = true)
    {
        if (source == null)
        {
            if (sfxSource == null
                && !FindMainAudioListener())
            {
                Debug.LogWarning("AudioFacade: Unable to find any sfx sources. Cannot play sfx.");
                return;
            }
            source = sfxSource;
        }

        // Unlike playSFX, this does not check whether the source is enabled and leaves minDistance
        // unchanged.
        source.volume = sfxVolume * sfx.volumeRatio;
        if (oneShot == true)
        {
            source.PlayOneShot(sfx.soundEffect);
        }
        else
        {
            source.clip = sfx.soundEffect;
            source.Play();
        }
    }
}
