using UnityEngine;
using System;
using DeepThought;

public class SendEventsOnSignal : MonoBehaviour
{
    public string eventRoot = "/events";
    public GUIEd_Event[] events;
    private Neuron _eventRoot;
    private Synapse _event;

    /// <summary>
    /// A thrown lookup is treated the same as a missing root. _event stays null, so every later
    /// signal tries again.
    /// </summary>
    private void AddEventsToSystem()
    {
        // find the event root.
        try { _eventRoot = Facades<DeepThoughtRoot>.Instance.getNeuron(eventRoot); }
        catch (Exception) { _eventRoot = null; }

        // simple error control
        if (_eventRoot == null)
        {
            Debug.LogWarning("Could not find event root at : " + eventRoot);
            return;
        }

        // build an xml string out of the event information
        string eventXml = GUIEd_Event.GetEventXml(name, events);

        // attempt to add the event
        _event = _eventRoot.add(eventXml, null) as Synapse;

        // simple error control
        if (_event == null)
        {
            Debug.LogWarning("Could not create event at " + eventRoot + " with following xml string:");
            Debug.Log(eventXml);
        }
    }

    /// <summary>
    /// The event is built on the first signal and reused for all later ones.
    /// </summary>
    private void OnSignal()
    {
        // if this the first time we send the event, add it to the system.
        if (_event == null) AddEventsToSystem();

        // simple error control
        if (_event == null)
        {
            Debug.LogWarning("Could not call event " + name);
            return;
        }

        _event.Send();
    }
}
