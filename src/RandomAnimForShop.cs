/*
 * Plays random clips from this object's Animation for a shop display, crossfading in each new clip
 * half a second before the current one ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class RandomAnimForShop : MonoBehaviour
{
    private float updateTime;
    private List<AnimationClip> animationClips;
	
	void Start ()
	{
		if (animation == null || animation.GetClipCount() == 0) {
            return;
        }

        animationClips = new List<AnimationClip>();

        foreach (AnimationState state in animation) {
            animationClips.Add(state.clip);
        }

        startNewAnim();
	}
	
	void Update ()
	{
        if (animation == null || animation.GetClipCount() == 0) {
            return;
        }

        updateTime -= Time.deltaTime;
        if (updateTime <= 0) {
            startNewAnim();
        }
	}

    private void startNewAnim() {
        AnimationClip chosenClip = animationClips[Random.Range(0, animationClips.Count)];
        // A 3 s clip schedules the next pick after 2.5 s; clips under 0.5 s cause a new pick on
        // the next frame.
        updateTime = chosenClip.length - 0.5f;
        animation.CrossFade(chosenClip.name, 0.5f);
    }
}

[System.Serializable]
public class AnimAndTime {
    public AnimationClip clip;
    public float playTime;
}
