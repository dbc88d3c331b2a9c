using UnityEngine;

/// <summary>
/// An object and its squared distance from another, taken once when made.
/// </summary>
public class GameObjectAndDistance {
	public GameObject objectInQuestion;
	public float squareDistanceToObject;

	public GameObjectAndDistance(GameObject objectInQuestion, GameObject distanceFrom) {
		this.objectInQuestion = objectInQuestion;
		squareDistanceToObject = (objectInQuestion.transform.position - distanceFrom.transform.position).sqrMagnitude;
	}
}
