using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using DeepThought;

/// <summary>
/// Sits on the boot scene and lives for the whole game. On Start it builds the tree from the
/// brain config and initialises it, then loads the boot resource groups one entry a frame; it
/// ticks the tree every frame and loads further groups on request.
/// </summary>
public class DeepThoughtBehaviour : MonoBehaviour
{
	public delegate void ReturnFunction();

	/// <summary>
	/// Set by the copyright screen while its logos fade; loading waits, and HAS_PAUSED tells the
	/// screen that it has stopped.
	/// </summary>
	public static bool DO_PAUSE_ASSET_LOADING = false;

	public static bool HAS_PAUSED = false;

	/// <summary>
	/// The boot groups: 0 to 1 while they load, then IsLoadFinished.
	/// </summary>
	public static float LoadProgress = 0f;

	public static bool IsLoadFinished = false;

	private const string BRAIN_CONFIG_NAME = "Brain";
	private const string RESOURCE_GROUPS_NAME = "resourceGroups";
	private const string BOOT_GROUPS_ATTRIBUTE = "boot";
	private const string VIEW_ENTRY = "view";
	private const string PATH_ATTRIBUTE = "path";

	private DeepThoughtRoot _root;
	private Neuron _tickMessage;
	private XmlElement _resourceGroups;
	private List<string> _loadedGroups = new List<string>();

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);

		DO_PAUSE_ASSET_LOADING = false;
		HAS_PAUSED = false;
		LoadProgress = 0f;
		IsLoadFinished = false;
	}

	/// <summary>
	/// Start rather than Awake, so the other boot scene objects (ResourceLoader) are awake
	/// before the facades initialise.
	/// </summary>
	private void Start()
	{
		TextAsset brain = Resources.Load(BRAIN_CONFIG_NAME) as TextAsset;
		XmlDocument config = new XmlDocument();
		config.LoadXml(brain.text);

		DeepThoughtRoot root = Neuron.create(config.DocumentElement, null, null) as DeepThoughtRoot;
		foreach(Neuron child in root)
		{
			if(child.GetType() != typeof(Neuron))
			{
				Debug.Log("DeepThought: created " + child.getName());
			}
		}

		root.broadcast(Extensions.CreateNode(Neuron.INITIALISE_STRING, null, null, string.Empty), null);
		Debug.Log("DeepThought: initialised");

		// Ticks start only once the whole tree has initialised.
		_tickMessage = Extensions.CreateNode(Neuron.TICK_STRING, null, null, string.Empty);
		_root = root;

		_resourceGroups = config.DocumentElement[RESOURCE_GROUPS_NAME];
		string[] bootGroups = _resourceGroups.GetAttribute(BOOT_GROUPS_ATTRIBUTE).Split(',');
		StartCoroutine(loadGroups(bootGroups, true, null));
	}

	private void Update()
	{
		if(_root == null)
		{
			return;
		}

		// Listed first, as a tick may add or remove relays.
		List<Neuron> relays = new List<Neuron>();
		_root.GetTickRelayList().getChildren(relays);
		foreach(Neuron relay in relays)
		{
			relay.onMessage(_tickMessage, null);
		}
	}

	/// <summary>
	/// Loads the named group, one entry a frame, then calls done. A group that is already loaded
	/// is not loaded again; done is still called.
	/// </summary>
	public void loadResourceGroup(string groupName, ReturnFunction done)
	{
		StartCoroutine(loadGroups(new string[] { groupName }, false, done));
	}

	private IEnumerator loadGroups(string[] groupNames, bool isBoot, ReturnFunction done)
	{
		List<XmlElement> entries = new List<XmlElement>();
		foreach(string groupName in groupNames)
		{
			if(_loadedGroups.Contains(groupName))
			{
				continue;
			}
			_loadedGroups.Add(groupName);

			XmlElement group = findGroup(groupName);
			if(group == null)
			{
				Debug.LogWarning("DeepThought: no resource group [" + groupName + "]");
				continue;
			}

			Debug.Log("DeepThought: loading resource group " + groupName);
			foreach(XmlNode entry in group.ChildNodes)
			{
				if(entry is XmlElement)
				{
					entries.Add((XmlElement)entry);
				}
			}
		}

		for(int i = 0; i < entries.Count; i++)
		{
			// Nothing loads while the copyright screen fades a logo.
			while(DO_PAUSE_ASSET_LOADING)
			{
				HAS_PAUSED = true;
				yield return null;
			}
			HAS_PAUSED = false;

			loadEntry(entries[i]);

			if(isBoot)
			{
				LoadProgress = (float)(i + 1) / entries.Count;
			}
			yield return null;
		}

		if(isBoot)
		{
			LoadProgress = 1f;
			IsLoadFinished = true;
			Debug.Log("DeepThought: load finished");
		}

		if(done != null)
		{
			done();
		}
	}

	private XmlElement findGroup(string groupName)
	{
		foreach(XmlNode group in _resourceGroups.ChildNodes)
		{
			if(group is XmlElement && ((XmlElement)group).GetAttribute("name") == groupName)
			{
				return (XmlElement)group;
			}
		}
		return null;
	}

	/// <summary>
	/// A view entry is a GUI layout view: &lt;view path="Views/Name"/&gt;.
	/// </summary>
	private void loadEntry(XmlElement entry)
	{
		switch(entry.Name)
		{
		case VIEW_ENTRY:
			Facades<GUILayoutFacade>.Instance.LoadView(entry.GetAttribute(PATH_ATTRIBUTE));
			break;
		default:
			Debug.LogWarning("DeepThought: unknown resource entry [" + entry.Name + "]");
			break;
		}
	}
}
