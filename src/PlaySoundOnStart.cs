using UnityEngine;

public class PlaySoundOnStart : MonoBehaviour
{
    public AudioAndVolume sound;

	// Use this for initialization
	void Start () 
	{
		// Plays through this object's own AudioSource so the sound is positioned here.
		Facades<AudioFacade>.Instance.playSFX(sound, audio);
	}
}
