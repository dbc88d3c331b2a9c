/*
 * Fires the configured signals once, as soon as this component awakens.
 */
using UnityEngine;

public class SendSignalsOnAwake : MonoBehaviour
{
    public SignalSender signals;

    private void Awake()
    {
        signals.SendSignals(this);
    }
}
