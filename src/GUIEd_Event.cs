using System;
using System.Xml;

/// <summary>
/// One event target as set up on a component (SendEventsOnSignal): the node that gets the
/// message, the message id, and its data as name and value pairs.
/// </summary>
[Serializable]
public class GUIEd_Event
{
	/// <summary>
	/// The target node; a leading '/' starts at the root.
	/// </summary>
	public string	path = string.Empty;
	public string	message = string.Empty;
	/// <summary>
	/// The message's data: a child named dataNames[i] with the value dataValues[i].
	/// </summary>
	public string[]	dataNames = new string[0];
	public string[]	dataValues = new string[0];

	/// <summary>
	/// The Synapse xml for the events under one name, e.g.
	/// &lt;Synapse name="n"&gt;&lt;target path="/GameFacade" message="m"&gt;&lt;key value="v"/&gt;&lt;/target&gt;&lt;/Synapse&gt;.
	/// </summary>
	public static string GetEventXml(string name, GUIEd_Event[] events)
	{
		XmlDocument document = new XmlDocument();
		XmlElement synapse = document.CreateElement("Synapse");
		synapse.SetAttribute("name", name);

		if(events != null)
		{
			foreach(GUIEd_Event guiEvent in events)
			{
				XmlElement target = document.CreateElement("target");
				target.SetAttribute("path", guiEvent.path);
				target.SetAttribute("message", guiEvent.message);
				for(int i = 0; guiEvent.dataNames != null && i < guiEvent.dataNames.Length; i++)
				{
					XmlElement data = document.CreateElement(guiEvent.dataNames[i]);
					if(guiEvent.dataValues != null && i < guiEvent.dataValues.Length)
					{
						data.SetAttribute("value", guiEvent.dataValues[i]);
					}
					target.AppendChild(data);
				}
				synapse.AppendChild(target);
			}
		}

		return synapse.OuterXml;
	}
}
