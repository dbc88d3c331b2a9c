using System;
using System.Collections.Generic;

namespace DeepThought
{
	/// <summary>
	/// Maps factory names (config element names) to Neuron classes. [ObjectFactory] classes are
	/// found on first use; add&lt;T&gt; registers more. An unknown name builds a plain Neuron.
	/// </summary>
	public static class NeuronFactoryStore
	{
		private static Dictionary<string, Type> _types;

		public static void add<T>(string name) where T : Neuron
		{
			types[name] = typeof(T);
		}

		public static Type get(string name)
		{
			Type type;
			if(name != null && types.TryGetValue(name, out type))
			{
				return type;
			}
			return typeof(Neuron);
		}

		private static Dictionary<string, Type> types
		{
			get
			{
				if(_types == null)
				{
					_types = new Dictionary<string, Type>();
					foreach(Type type in typeof(Neuron).Assembly.GetTypes())
					{
						ObjectFactoryAttribute factory = Attribute.GetCustomAttribute(type, typeof(ObjectFactoryAttribute), false) as ObjectFactoryAttribute;
						if(factory != null && typeof(Neuron).IsAssignableFrom(type))
						{
							_types[factory.Name] = type;
						}
					}
				}
				return _types;
			}
		}
	}
}
