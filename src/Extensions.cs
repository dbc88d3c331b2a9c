namespace DeepThought
{
	public static class Extensions
	{
		/// <summary>
		/// Returns the named child, creating it with the default value if it is missing. This is how
		/// config and saved properties get their defaults.
		/// </summary>
		public static Neuron VerifyProperty(this Neuron neuron, string name, string defaultValue)
		{
			Neuron property = neuron.tryGetChild(name);
			if(property == null)
			{
				property = neuron.addChild(null, name, defaultValue);
			}
			return property;
		}

		/// <summary>
		/// Builds a node of the given factory type (empty: a plain Neuron) under the parent, or
		/// detached when the parent is null, as a message is.
		/// </summary>
		public static Neuron CreateNode(string name, string factoryType, Neuron parent, string value)
		{
			return Neuron.create(factoryType, name, value, parent);
		}
	}
}
