using UnityEngine;

/// <summary>
/// A sound and how loud it plays, as a fraction of the sfx volume.
/// </summary>
[System.Serializable]
public class AudioAndVolume {
	public AudioClip soundEffect;
	public float volumeRatio = 1.0f;
}
