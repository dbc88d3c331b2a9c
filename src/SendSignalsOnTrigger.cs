/*
 * Fires its signals when a collider on the named layer enters this trigger; colliders on other
 * layers are ignored.
 */
using UnityEngine;

public class SendSignalsOnTrigger : MonoBehaviour
{
    public SignalSender signals;
    public string layer;

    private int _layer;

    private void Awake()
    {
        // The name is turned into a layer index only once, so later edits to the string have no
        // effect.
        _layer = LayerMask.NameToLayer(layer);
    }

    private void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.layer != _layer)
            return;

        signals.SendSignals(this);
    }
}
