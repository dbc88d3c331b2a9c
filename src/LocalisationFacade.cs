using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using DeepThought;

/// <summary>
/// Localised text by path ("Root/Key") from the English strings file. Once the strings are in, the
/// whole brain is sent "onLocalisationLoaded", which UserInputFacade waits for to read its key
/// bindings.
/// </summary>
[ObjectFactory("LocalisationFacade")]
public class LocalisationFacade : Neuron
{
	private const string STRINGS_RESOURCE_LOCATION = "Strings/English";
	private const string LOCALISATION_LOADED_STRING = "onLocalisationLoaded";

	private Dictionary<string, string> strings = new Dictionary<string, string>();

	/// <summary>
	/// Every path that has strings below it, so GetNode can tell a root that exists.
	/// </summary>
	private HashSet<string> nodePaths = new HashSet<string>();

	public LocalisationFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		// Loaded and registered here, so other facades can already ask for text on initialise.
		loadStrings();
		Facades<LocalisationFacade>.Register(this);
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);

		switch(messageItem.getName())
		{
		case INITIALISE_STRING:
			Facades<DeepThoughtRoot>.Instance.broadcast(Extensions.CreateNode(LOCALISATION_LOADED_STRING, null, null, string.Empty), null);
			break;
		}
	}

	private void loadStrings()
	{
		TextAsset stringsFile = Resources.Load(STRINGS_RESOURCE_LOCATION) as TextAsset;
		XmlDocument document = new XmlDocument();
		document.LoadXml(stringsFile.text);

		foreach(XmlElement stringElement in document.DocumentElement.GetElementsByTagName("s"))
		{
			string path = stringElement.GetAttribute("path");
			strings[path] = stringElement.InnerText;

			for(int i = path.IndexOf('/'); i > 0; i = path.IndexOf('/', i + 1))
			{
				nodePaths.Add(path.Substring(0, i));
			}
		}
		Debug.Log("LocalisationFacade: " + strings.Count + " strings loaded from " + STRINGS_RESOURCE_LOCATION);
	}

	/// <summary>
	/// A missing string is reported and its path shown instead.
	/// </summary>
	public string GetString(string path)
	{
		string text;
		if(strings.TryGetValue(path, out text))
		{
			return text;
		}
		Debug.LogWarning("LocalisationFacade: no string at [" + path + "]");
		return path;
	}

	public string GetStringOrEmpty(string path)
	{
		string text;
		if(strings.TryGetValue(path, out text))
		{
			return text;
		}
		return string.Empty;
	}

	/// <summary>
	/// Null when no string lies below the path.
	/// </summary>
	public LocalisationNode GetNode(string path)
	{
		if(!nodePaths.Contains(path))
		{
			return null;
		}
		return new LocalisationNode(this, path);
	}

	/// <summary>
	/// Null on a miss, for LocalisationNode.
	/// </summary>
	internal string TryGetString(string path)
	{
		string text;
		strings.TryGetValue(path, out text);
		return text;
	}
}
