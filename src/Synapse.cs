using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace DeepThought
{
	/// <summary>
	/// An event. Send() delivers a message to each node that its xml names. The xml (written by
	/// GUIEd_Event.GetEventXml) is:
	///
	///   &lt;Synapse name="eventName"&gt;
	///     &lt;target path="/GameFacade" message="onAchievementComplete"&gt;
	///       &lt;achievementName value="category.name"/&gt;
	///     &lt;/target&gt;
	///     ...
	///   &lt;/Synapse&gt;
	///
	/// Each target names a node by path (a leading '/' starts at the root, otherwise the path is
	/// relative to the synapse) and the message id; its child elements become the message's data.
	/// </summary>
	[ObjectFactory("Synapse")]
	public class Synapse : Neuron
	{
		private const string TARGET_ELEMENT = "target";
		private const string PATH_ATTRIBUTE = "path";
		private const string MESSAGE_ATTRIBUTE = "message";

		private List<XmlElement> _targets = new List<XmlElement>();

		public Synapse(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
			if(parameters == null || parameters.element == null)
			{
				return;
			}

			foreach(XmlNode child in parameters.element.ChildNodes)
			{
				if(child is XmlElement && child.Name == TARGET_ELEMENT)
				{
					_targets.Add((XmlElement)child);
				}
			}
		}

		/// <summary>
		/// Targets are looked up on each send, so a node added later is reached; a missing one is
		/// skipped with a warning.
		/// </summary>
		public void Send()
		{
			foreach(XmlElement target in _targets)
			{
				string path = target.GetAttribute(PATH_ATTRIBUTE);
				Neuron node = tryGetNeuron(path);
				if(node == null)
				{
					Debug.LogWarning("Synapse " + getName() + ": no neuron at " + path);
					continue;
				}

				Neuron message = Extensions.CreateNode(target.GetAttribute(MESSAGE_ATTRIBUTE), null, null, string.Empty);
				foreach(XmlNode data in target.ChildNodes)
				{
					if(data is XmlElement)
					{
						create((XmlElement)data, message, null);
					}
				}
				node.onMessage(message, null);
			}
		}
	}
}
