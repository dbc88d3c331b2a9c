using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using DeepThought;

/// <summary>
/// Moves between screens. Each location is a screen (its dock has the location's name) with named
/// links to other locations, read from the flow file. Following a link hides the current screen
/// and shows the target's, except that an overlay screen is shown over the current one, which
/// stays up. The locations passed through are kept, so GoBack can return along the same way.
/// </summary>
[ObjectFactory("FlowFacade")]
public class FlowFacade : Neuron
{
	private const string FLOW_RESOURCE_LOCATION = "Flow";

	/// <summary>
	/// Location name to its links, each link name to its target location.
	/// </summary>
	private Dictionary<string, Dictionary<string, string>> locations = new Dictionary<string, Dictionary<string, string>>();

	private List<string> history = new List<string>();

	private string currentLocation;

	/// <summary>
	/// The screen that the next tick shows: its callers follow a link and then set up what the
	/// screen's onShow reads (as the HUD's wave banner), so the screen shows only once they are done.
	/// </summary>
	private GUIScreenDock dockToShow;

	public FlowFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		loadFlow();
		Facades<FlowFacade>.Register(this);
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		base.onMessage(messageItem, resultItem);

		switch(messageItem.getName())
		{
			case INITIALISE_STRING:
				Relay tickRelay = Extensions.CreateNode(getName() + "_relay", "relay", Facades<DeepThoughtRoot>.Instance.GetTickRelayList(), string.Empty) as Relay;
				tickRelay.SetTarget(this);
				break;
			case TICK_STRING:
				GUIScreenDock dock = dockToShow;
				dockToShow = null;
				if(dock != null)
				{
					dock.active = true;
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// The start location is only named here: its screen shows itself once it has loaded.
	/// </summary>
	private void loadFlow()
	{
		TextAsset flowFile = Resources.Load(FLOW_RESOURCE_LOCATION) as TextAsset;
		XmlDocument document = new XmlDocument();
		document.LoadXml(flowFile.text);

		currentLocation = document.DocumentElement.GetAttribute("start");

		foreach(XmlElement locationElement in document.DocumentElement.GetElementsByTagName("location"))
		{
			Dictionary<string, string> links = new Dictionary<string, string>();
			foreach(XmlElement linkElement in locationElement.GetElementsByTagName("link"))
			{
				links[linkElement.GetAttribute("name")] = linkElement.GetAttribute("to");
			}
			locations[locationElement.GetAttribute("name")] = links;
		}
	}

	/// <summary>
	/// Setting it moves there, as a link would.
	/// </summary>
	public string CurrentLocation
	{
		get
		{
			return currentLocation;
		}
		set
		{
			if(value != currentLocation)
			{
				history.Add(currentLocation);
				moveTo(value, "set");
			}
		}
	}

	/// <summary>
	/// Where GoBack would return to: the location this one was reached from. Null at the start.
	/// </summary>
	public string PreviousLocation
	{
		get
		{
			return history.Count > 0 ? history[history.Count - 1] : null;
		}
	}

	public void FollowLink(string link)
	{
		Dictionary<string, string> links;
		string target;
		if(!locations.TryGetValue(currentLocation, out links) || !links.TryGetValue(link, out target))
		{
			Debug.LogError("Flow: no link \"" + link + "\" from " + currentLocation);
			return;
		}

		history.Add(currentLocation);
		moveTo(target, link);
	}

	/// <summary>
	/// Returns to the named location on the way here, or, given an empty name, to the previous one.
	/// </summary>
	public void GoBack(string location)
	{
		if(history.Count == 0)
		{
			Debug.LogError("Flow: nowhere to go back to from " + currentLocation);
			return;
		}

		string target = history[history.Count - 1];
		history.RemoveAt(history.Count - 1);
		while(location.Length > 0 && target != location && history.Count > 0)
		{
			target = history[history.Count - 1];
			history.RemoveAt(history.Count - 1);
		}
		moveTo(target, "back");
	}

	/// <summary>
	/// The location changes before any screen is told, so the screens' onHide and onShow already
	/// see the new CurrentLocation. The old screen hides at once; the new one shows on the next tick.
	/// </summary>
	private void moveTo(string target, string reason)
	{
		string from = currentLocation;
		GUIScreenDock fromDock = Facades<GUILayoutFacade>.Instance.GetDock(from);
		GUIScreenDock toDock = Facades<GUILayoutFacade>.Instance.GetDock(target);

		Debug.Log("Flow: " + from + " -> " + target + " (" + reason + ")");
		currentLocation = target;

		if(toDock == null)
		{
			Debug.LogError("Flow: no screen for location " + target);
		}

		if(fromDock != null && fromDock.active && (toDock == null || !toDock.overlay))
		{
			fromDock.active = false;
		}

		// A screen still up under an overlay is not shown again; one not yet shown is left unshown.
		dockToShow = toDock != null && !toDock.active ? toDock : null;
	}
}
