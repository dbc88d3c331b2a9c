using UnityEngine;
using System.Collections;

/// <summary>
/// One receiver of a SignalSender: the message (action) sent to the receiver's object, now or
/// after a delay in seconds.
/// </summary>
[System.Serializable]
public class ReceiverItem {
	public GameObject receiver;
	public string action = "OnSignal";
	public float delay;

	public IEnumerator SendWithDelay(MonoBehaviour sender) {
		yield return new WaitForSeconds(delay);
		sendSignal(sender, this);
	}

	public static void sendSignal(MonoBehaviour sender, ReceiverItem item) {
		if(item.receiver == null) {
			Debug.LogWarning("ReceiverItem: [" + sender.name + "] has no receiver for [" + item.action + "].");
			return;
		}
		item.receiver.transform.SendMessage(item.action, SendMessageOptions.DontRequireReceiver);
	}
}
