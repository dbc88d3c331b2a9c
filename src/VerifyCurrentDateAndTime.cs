/*
 * Reports the current time to a callback after a delay, using a coroutine hosted on a hidden,
 * temporary GameObject. verifyDateAndTime creates the host and starts the coroutine. The coroutine
 * reads DateTime.Now and waits two seconds. It then passes on the time it read before the wait and
 * destroys the host.
 */
using UnityEngine;
using System.Collections;
using System;

public class VerifyCurrentDateAndTime
{
	public delegate void OnCompleteFunction(DateTime currentTime);

	public VerifyCurrentDateAndTime()
	{

	}

	public static void verifyDateAndTime(OnCompleteFunction onCompleteFunction)
	{
		// A coroutine needs a MonoBehaviour to run on, so the DontDestroyOnLoad component added
		// here hosts it.
		GameObject verifyDateAndTimeMonoHox = new GameObject();
		verifyDateAndTimeMonoHox.hideFlags = HideFlags.HideInHierarchy;
		DontDestroyOnLoad hoxScript = verifyDateAndTimeMonoHox.AddComponent<DontDestroyOnLoad>();
		hoxScript.StartCoroutine(verifyDateAndTimeCoroutine(verifyDateAndTimeMonoHox, onCompleteFunction));
	}

	private static IEnumerator verifyDateAndTimeCoroutine(GameObject coroutineObject, OnCompleteFunction onCompleteFucntion)
	{
		DateTime dateTimeToReturn = DateTime.Now;

		yield return new WaitForSeconds(2);

		onCompleteFucntion(dateTimeToReturn);
		UnityEngine.Object.Destroy(coroutineObject);
	}
}
