/*
 * Fires its signals when the component awakens, and exposes a serialized list that pairs language
 * codes with message textures.
 */
using UnityEngine;

[System.Serializable]
public class LangAndTexture
{
	public string langCode;
	public Texture2D messageTexture;
}

public class SendSignalsOnAwakeCheckPlatform : MonoBehaviour
{
	public LangAndTexture[] langCodeMessage;
    public SignalSender signals;
	
    private void Awake()
    {
        signals.SendSignals(this);
    }
}
