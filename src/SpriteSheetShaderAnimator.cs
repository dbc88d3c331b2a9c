/*
 * Keeps one persistent instance. While doUpdates is set, every delay seconds it steps each
 * material's _Settings frame: z counts up to x, then wraps and bumps w, which wraps at y. With
 * x=4, y=2, (z,w) runs (1,0)…(3,0),(0,1)…(3,1),(0,0). OnDestroy zeroes z and w.
 */
using UnityEngine;

public class SpriteSheetShaderAnimator : MonoBehaviour {

	public static SpriteSheetShaderAnimator Instance;

	private float _lastUpdateTime;
	public Material[] materialsToAnimate;
	public float delay = 0.05f;
	public bool doUpdates = false;

	private void Awake()
	{
		// A later duplicate destroys its own GameObject, so the first instance stays.
		if(Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		Instance = this;
		_lastUpdateTime = 0f;
		DontDestroyOnLoad(gameObject);
	}

	private void Update ()
	{
		if(!doUpdates) return;

		if(Time.time < _lastUpdateTime + delay)
		{
			return;
		}
		_lastUpdateTime = Time.time;
		for(int i=0;i<materialsToAnimate.Length;i++)
		{
			Vector4 p = materialsToAnimate[i].GetVector("_Settings");
			p.z++;
			if(p.z>=p.x)
			{
				p.z = 0;
				p.w++;
				if(p.w>=p.y)
				{
					p.w=0;
				}
			}
			materialsToAnimate[i].SetVector("_Settings",p);
		}
	}

	/**
	 * When the game ends animations should stop
	 */
	private void OnDestroy()
	{
		for(int i=0;i<materialsToAnimate.Length;i++)
		{
			if(materialsToAnimate[i].HasProperty("_Settings"))
			{
				Vector4 p = materialsToAnimate[i].GetVector("_Settings");
				p.z = 0;
				p.w=0;
				materialsToAnimate[i].SetVector("_Settings",p);
			}
		}
	}
}
