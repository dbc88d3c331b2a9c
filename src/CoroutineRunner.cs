/*
 * Lets code without its own MonoBehaviour start Unity coroutines on this component.
 */
using UnityEngine;
using System.Collections;

public class CoroutineRunner : MonoBehaviour {

	public void runCoroutine(IEnumerator coroutineToRun) {
		StartCoroutine(coroutineToRun);
	}
}
