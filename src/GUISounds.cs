using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Persistent singleton that plays interface sounds by clip name through the AudioFacade.
/// </summary>
public class GUISounds : MonoBehaviour
{
    
    #region Public Members

    /// <summary>
    /// Sound clips used to help optimise our sound assets.
    /// </summary>
    public AudioClip[] audioClips;
  
    /// <summary>
    /// Shared instance for ease of access.
    /// </summary>
    public static GUISounds Instance;

    #endregion

    #region Private Members

    /// <summary>
    /// Dictionary to store audioclips with linked key values.
    /// </summary>
    private Dictionary<string, AudioClip> _clipLookup;

    /// <summary>
    /// Dictionary to store existing audioandvolume groupings.
    /// </summary>
    private Dictionary<string, AudioAndVolume> _avLookup;

    #endregion

    #region UnityCallBacks

    private void Awake()
    {
        if (Instance == null)
        {
            // The first instance survives scene loads; later copies destroy themselves so one
            // lookup exists.
            DontDestroyOnLoad(gameObject);
            Instance = this;

            _clipLookup = new Dictionary<string, AudioClip>();
            int clipCount = audioClips.Length;

            for (int i = 0; i < clipCount; i++)
            {
                // Clips are keyed by asset name; a duplicate name keeps the last clip in the
                // array.
                _clipLookup[audioClips[i].name] = audioClips[i];
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }

    #endregion

    #region Sound management methods

    /// <summary>
    /// Adds a new audioclip and default volume to the AudioandVolume dictionary
    /// and calls the playSFX method on the AudioFacade object.
    /// </summary>
    /// <param name="clipName">
    /// A <see cref="System.String"/>
    /// </param>
    public void PlaySound(string clipName)
    {
        if(_avLookup == null)
        {
            _avLookup = new Dictionary<string, AudioAndVolume>();
        }

        // Each name is wrapped once and cached at full volume ratio; an unknown name caches a null
        // clip.
        if(!_avLookup.ContainsKey(clipName))
        {
            AudioAndVolume newAv = new AudioAndVolume();
            newAv.soundEffect = GetAudioClip(clipName);
            newAv.volumeRatio = 1.0f;
            _avLookup[clipName] = newAv;
        }

        // Plays on this object's own AudioSource rather than the facade's shared one.
        Facades<AudioFacade>.Instance.playSFX(_avLookup[clipName], GetAudioSource());
    }

    /// <summary>
    /// Gets the cached audioclip for a key.
    /// </summary>
    /// <param name="clipName">
    /// A <see cref="System.String"/>
    /// </param>
    /// <returns>
    /// A <see cref="AudioClip"/>
    /// </returns>
    public AudioClip GetAudioClip(string clipName)
    {
        if(_clipLookup.ContainsKey(clipName))
        {
            return _clipLookup[clipName];
        }

        return null;
    }

    /// <summary>
    /// Gets the audiosource on the sound controller.
    /// </summary>
    /// <returns>
    /// A <see cref="AudioSource"/>
    /// </returns>
    public AudioSource GetAudioSource()
    {
        return audio;
    }

    #endregion
}
