/*
 * Holds the receivers that a host behaviour fires, each either at once or after its delay; when
 * onlyOnce is set, calls after the first do nothing.
 */
using UnityEngine;

[System.Serializable]
public class SignalSender
{
    public bool onlyOnce;
    public ReceiverItem[] receivers;

    private bool hasFired;

    public void SendSignals(MonoBehaviour sender)
    {
        if (!hasFired || !onlyOnce)
        {
            for (int i = 0; i < receivers.Length; i++)
            {
				// StartCoroutine fails on an inactive object, so the sender is activated before
				// any receiver is sent to.
				sender.gameObject.SetActive(true);
				sender.active = true;
                if (receivers[i].delay <= 0)
                {
                    ReceiverItem.sendSignal(sender, receivers[i]);
                }
                else
                {
                    sender.StartCoroutine(receivers[i].SendWithDelay(sender));
                }
            }

            // The flag is set even when the list is empty, so an onlyOnce sender with no receivers
            // is still spent.
            hasFired = true;
        }
    }
}
