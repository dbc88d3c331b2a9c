using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml;

namespace DeepThought
{
	/// <summary>
	/// A named node in the config tree. An element's name picks the class (see
	/// NeuronFactoryStore), its "name" attribute the node's name (default: the element name), its
	/// "value" attribute the value, and its child elements become children, built here in the
	/// base constructor so a subclass constructor can already read them. Nodes talk through
	/// onMessage: a message is a Neuron whose name is the id and whose children are the data.
	/// </summary>
	public class Neuron : IEnumerable<Neuron>
	{
		public const string INITIALISE_STRING = "initialise";
		public const string TICK_STRING = "tick";
		public const string UP_STRING = "up";
		public const string DOWN_STRING = "down";
		public const string ENABLED_STRING = "enabled";

		private const string NAME_ATTRIBUTE = "name";
		private const string VALUE_ATTRIBUTE = "value";

		/// <summary>
		/// Owns the elements made for nodes built in code.
		/// </summary>
		private static XmlDocument s_document = new XmlDocument();

		private string _name;
		private string _elementName;
		private Neuron _parent;
		private List<Neuron> _children = new List<Neuron>();
		private NeuronValue _value;

		public Neuron(Neuron parent, CreationParameters parameters)
		{
			XmlElement element = parameters == null ? null : parameters.element;

			_elementName = element == null ? string.Empty : element.Name;
			_name = element != null && element.HasAttribute(NAME_ATTRIBUTE) ? element.GetAttribute(NAME_ATTRIBUTE) : _elementName;
			_value = new NeuronValue(element == null ? string.Empty : element.GetAttribute(VALUE_ATTRIBUTE));

			// Attached first, so paths from the root already work while the children are built.
			if(parent != null)
			{
				_parent = parent;
				parent._children.Add(this);
			}

			if(element != null)
			{
				foreach(XmlNode child in element.ChildNodes)
				{
					if(child is XmlElement)
					{
						create((XmlElement)child, this, null);
					}
				}
			}
		}

		#region building

		/// <summary>
		/// Builds the node for an element, and its subtree, under the parent (null: detached).
		/// </summary>
		public static Neuron create(XmlElement element, Neuron parent, object param)
		{
			try
			{
				return (Neuron)System.Activator.CreateInstance(NeuronFactoryStore.get(element.Name), parent, new CreationParameters(element, param));
			}
			catch(TargetInvocationException e)
			{
				// The constructor's own exception is passed on, not the reflection wrapper.
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		/// <summary>
		/// Builds a node in code: the factory type is the element name (empty: the name is).
		/// </summary>
		public static Neuron create(string factoryType, string name, string value, Neuron parent)
		{
			XmlElement element = s_document.CreateElement(string.IsNullOrEmpty(factoryType) ? name : factoryType);
			if(name != null)
			{
				element.SetAttribute(NAME_ATTRIBUTE, name);
			}
			if(value != null)
			{
				element.SetAttribute(VALUE_ATTRIBUTE, value);
			}
			return create(element, parent, null);
		}

		/// <summary>
		/// Builds a detached node, and its subtree, from xml.
		/// </summary>
		public static Neuron generate(string xml)
		{
			return create(parse(xml), null, null);
		}

		/// <summary>
		/// Builds a node from xml as the last child of this one; parameters.param, if given, is
		/// handed to its constructor.
		/// </summary>
		public Neuron add(string xml, CreationParameters parameters)
		{
			return create(parse(xml), this, parameters == null ? null : parameters.param);
		}

		public Neuron addChild(string factoryType, string name, string value)
		{
			return create(factoryType, name, value, this);
		}

		/// <summary>
		/// Sets the number of the named child, creating the child if it is missing.
		/// </summary>
		public void setValue(string child, float value)
		{
			Neuron node = tryGetChild(child);
			if(node == null)
			{
				node = addChild(null, child, null);
			}
			node.Number = value;
		}

		/// <summary>
		/// Removes this node from its parent and disposes its children.
		/// </summary>
		public virtual void Dispose()
		{
			if(_parent != null)
			{
				_parent._children.Remove(this);
				_parent = null;
			}
			while(_children.Count > 0)
			{
				_children[_children.Count - 1].Dispose();
			}
		}

		private static XmlElement parse(string xml)
		{
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);
			return document.DocumentElement;
		}

		#endregion
		#region messages

		/// <summary>
		/// Handles a message. The base does nothing, so overrides may call it first.
		/// </summary>
		public virtual void onMessage(Neuron messageItem, Neuron resultItem)
		{
		}

		/// <summary>
		/// Sends the message to this node and then to every node below it, parents before children.
		/// Nodes added on the way get it too; the children are listed when their parent is done.
		/// </summary>
		public void broadcast(Neuron messageItem, Neuron resultItem)
		{
			onMessage(messageItem, resultItem);

			List<Neuron> children = new List<Neuron>(_children);
			foreach(Neuron child in children)
			{
				child.broadcast(messageItem, resultItem);
			}
		}

		#endregion
		#region tree

		public string getName()
		{
			return _name;
		}

		public Neuron getParent()
		{
			return _parent;
		}

		public int numChildren
		{
			get { return _children.Count; }
		}

		public void getChildren(List<Neuron> children)
		{
			children.AddRange(_children);
		}

		/// <summary>
		/// The children of that factory type (element name), such as the "camera" nodes, or of
		/// that name.
		/// </summary>
		public void getChildren(string name, List<Neuron> children)
		{
			foreach(Neuron child in _children)
			{
				if(child._elementName == name || child._name == name)
				{
					children.Add(child);
				}
			}
		}

		public Neuron tryGetChild(string name)
		{
			foreach(Neuron child in _children)
			{
				if(child._name == name)
				{
					return child;
				}
			}
			return null;
		}

		public Neuron getChild(string name)
		{
			Neuron child = tryGetChild(name);
			if(child == null)
			{
				throw new KeyNotFoundException("DeepThought: [" + _name + "] has no child [" + name + "]");
			}
			return child;
		}

		/// <summary>
		/// Follows a '/' path of child names; a leading '/' starts at the root. Null on a miss.
		/// </summary>
		public Neuron tryGetNeuron(string path)
		{
			return findNeuron(path, false);
		}

		public Neuron getNeuron(string path)
		{
			return getNeuron(path, false);
		}

		/// <summary>
		/// With create set, missing nodes on the path are made as plain Neurons; without it a miss
		/// throws.
		/// </summary>
		public Neuron getNeuron(string path, bool create)
		{
			Neuron node = findNeuron(path, create);
			if(node == null)
			{
				throw new KeyNotFoundException("DeepThought: no neuron at [" + path + "] from [" + _name + "]");
			}
			return node;
		}

		private Neuron findNeuron(string path, bool create)
		{
			Neuron node = this;
			if(path.StartsWith("/"))
			{
				while(node._parent != null)
				{
					node = node._parent;
				}
			}

			foreach(string name in path.Split('/'))
			{
				if(name.Length == 0)
				{
					continue;
				}
				Neuron child = node.tryGetChild(name);
				if(child == null)
				{
					if(!create)
					{
						return null;
					}
					child = node.addChild(null, name, null);
				}
				node = child;
			}
			return node;
		}

		public IEnumerator<Neuron> GetEnumerator()
		{
			return _children.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
		#region value

		public NeuronValue getValue()
		{
			return _value;
		}

		public string Text
		{
			get { return _value.getText(); }
			set { _value.setText(value); }
		}

		public float Number
		{
			get { return _value.getNumber(); }
			set { _value.setNumber(value); }
		}

		public bool Boolean
		{
			get { return _value.getBoolean(); }
			set { _value.setBoolean(value); }
		}

		/// <summary>
		/// False when the child is missing.
		/// </summary>
		public bool getBoolean(string child)
		{
			Neuron node = tryGetChild(child);
			return node != null && node.Boolean;
		}

		#endregion
		#region xml

		/// <summary>
		/// This node and its subtree as xml that generate() and add() read back.
		/// </summary>
		public string toXml()
		{
			return writeXml(new XmlDocument()).OuterXml;
		}

		/// <summary>
		/// Subclasses add the attributes they read in their constructor.
		/// </summary>
		protected virtual XmlElement writeXml(XmlDocument document)
		{
			XmlElement element = document.CreateElement(_elementName);
			if(_name != _elementName)
			{
				element.SetAttribute(NAME_ATTRIBUTE, _name);
			}
			if(Text.Length > 0)
			{
				element.SetAttribute(VALUE_ATTRIBUTE, Text);
			}
			foreach(Neuron child in _children)
			{
				element.AppendChild(child.writeXml(document));
			}
			return element;
		}

		#endregion
	}
}
