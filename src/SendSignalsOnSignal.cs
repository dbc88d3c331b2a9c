/*
 * Whenever OnSignal is called on this object, fires its own configured signals in turn.
 */
using UnityEngine;

public class SendSignalsOnSignal : MonoBehaviour
{
    public SignalSender signals;

    private void OnSignal()
    {
        signals.SendSignals(this);
    }
}
