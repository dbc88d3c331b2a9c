using System.Xml;

namespace DeepThought
{
	/// <summary>
	/// What a Neuron is built from: the config element (its name, value, other attributes and
	/// children) and an optional object handed in by whoever adds the node, such as the GUIEd_Screen
	/// that a GUIScreenDock stands for.
	/// </summary>
	public class CreationParameters
	{
		/// <summary>
		/// The source element; null for a node built in code, which then has no name or value.
		/// </summary>
		public XmlElement element;

		public object param;

		public CreationParameters()
		{
		}

		public CreationParameters(object param)
		{
			this.param = param;
		}

		public CreationParameters(XmlElement element, object param)
		{
			this.element = element;
			this.param = param;
		}
	}
}
