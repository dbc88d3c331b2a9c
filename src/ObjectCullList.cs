/*
 * Holds the objects that ObjectCullArea triggers switch on or off together.
 */
using UnityEngine;

public class ObjectCullList : MonoBehaviour {
	public GameObject[] objectList;
}
