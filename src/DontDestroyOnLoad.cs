using UnityEngine;

/// <summary>
/// Keeps its object alive through scene loads.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour {
	void Awake() {
		Object.DontDestroyOnLoad(gameObject);
	}
}
