/*
 * Any collider entering this trigger sets every listed object, recursively, to enableState.
 */
using UnityEngine;

public class ObjectCullArea : MonoBehaviour {
	public ObjectCullList objectCullList;
	public bool enableState = true;
	
	
	void OnTriggerEnter(Collider other) {
		foreach (GameObject curObj in objectCullList.objectList)
		{
			curObj.SetActiveRecursively(enableState);
		}
	}
}
