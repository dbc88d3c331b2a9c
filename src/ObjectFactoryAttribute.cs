using System;

namespace DeepThought
{
	/// <summary>
	/// Registers a Neuron class under a factory name: a config element with that name builds the
	/// class. The classes are found by reflection over this assembly on first use.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public class ObjectFactoryAttribute : Attribute
	{
		private string _name;

		public ObjectFactoryAttribute(string name)
		{
			_name = name;
		}

		public string Name
		{
			get { return _name; }
		}
	}
}
