using UnityEngine;

/// <summary>
/// Throws a loose body part out from where it was torn off, then lets it fall.
/// </summary>
public class Exploder : MonoBehaviour {
	private Vector3 velocity;

	void Start() {
		velocity = new Vector3(Random.Range(-3f, 3f), Random.Range(3f, 6f), Random.Range(-3f, 3f));
	}

	void Update() {
		velocity += Physics.gravity * Time.deltaTime;
		transform.position = transform.position + velocity * Time.deltaTime;
	}
}
