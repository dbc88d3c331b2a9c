/*
 * Node-tree tests: Probe records each message node it receives and its child count at
 * construction, and when its ticked value is true it hooks a relay into the root's tick relay list
 * on initialise. The tests build trees from XML with Neuron.generate, after registering Probe
 * under the "probe" tag, then check path lookup, synapse sends, relay filtering, stat rules, csv
 * merging, dates and encrypted data. InCulture swaps the current culture around an action and
 * restores it afterwards, so one test's culture never leaks into the next.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DeepThought;
using Xunit;

/// <summary>
/// A node that notes the messages it gets and its children when built. With ticked="true" it asks
/// for ticks on initialise, as the facades do.
/// </summary>
public class Probe : Neuron
{
	/// <summary>
	/// Every message node passed to onMessage, in arrival order; Count filters it by name.
	/// </summary>
	public List<Neuron> Received = new List<Neuron>();
	public int ChildrenWhenBuilt;

	public Probe(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		// The tree test expects 3 here for a probe with three child elements, so the XML children
		// are already counted when this runs.
		ChildrenWhenBuilt = numChildren;
	}

	public int Count(string message)
	{
		return Received.FindAll(m => m.getName() == message).Count;
	}

	public override void onMessage(Neuron messageItem, Neuron resultItem)
	{
		Received.Add(messageItem);
		if(messageItem.getName() == INITIALISE_STRING && getBoolean("ticked"))
		{
			// The relay lives under the root's tick relay list and forwards ticks to this probe,
			// as the facades do for themselves.
			Relay relay = Extensions.CreateNode(getName() + "_relay", "relay", Facades<DeepThoughtRoot>.Instance.GetTickRelayList(), string.Empty) as Relay;
			relay.SetTarget(this);
		}
	}
}

public class DeepThoughtTests
{
	[Fact]
	public void TreeFromXmlPicksClassesAndFollowsPaths()
	{
		// Registering before generate makes "probe" elements build as Probe; an unregistered tag
		// such as "plain" builds as a plain Neuron.
		NeuronFactoryStore.add<Probe>("probe");
		Neuron root = Neuron.generate("<DeepThoughtRoot><probe name='p' value='1.5'><stat name='s' type='int' value='2'/><camera name='c1'/><camera name='c2'/></probe><plain/></DeepThoughtRoot>");

		Assert.IsType<DeepThoughtRoot>(root);
		Probe probe = Assert.IsType<Probe>(root.getNeuron("p"));
		Assert.Equal(3, probe.ChildrenWhenBuilt);
		Assert.Equal(1.5f, probe.Number);
		Assert.IsType<StatNeuron>(root.getNeuron("p/s"));
		Assert.Equal(typeof(Neuron), root.getNeuron("plain").GetType());
		// A path starting with "/" resolves from the root, not from the node it is called on.
		Assert.Same(probe, root.getNeuron("p/s").getNeuron("/p"));
		List<Neuron> cameras = new List<Neuron>();
		probe.getChildren("camera", cameras);
		Assert.Equal(2, cameras.Count);
		Assert.Null(root.tryGetNeuron("p/missing"));
		// tryGetNeuron gives null for a missing path, while getNeuron throws.
		Assert.Throws<KeyNotFoundException>(() => root.getNeuron("p/missing"));

		// Defaults and saved values come in through these.
		Assert.Equal("2", probe.VerifyProperty("s", "9").Text);
		// "s" already exists, so its 2 wins over the default; "t" does not, so it is created with
		// 9.
		Assert.Equal("9", probe.VerifyProperty("t", "9").Text);
		probe.setValue("u", 3f);
		Assert.Equal(3f, root.getNeuron("p/u").Number);
		Neuron added = probe.add("<probe name='v'/>", null);
		Assert.Same(added, root.getNeuron("p/v"));
		// Dispose detaches the added child, so the same path no longer resolves.
		added.Dispose();
		Assert.Null(root.tryGetNeuron("p/v"));
	}

	[Fact]
	public void SynapseSendsItsMessageToTheNodesItNames()
	{
		NeuronFactoryStore.add<Probe>("probe");
		Neuron root = Neuron.generate("<DeepThoughtRoot><events><Synapse name='e'><target path='/gone' message='hello'/><target path='/p' message='hello'><who value='x'/></target></Synapse></events></DeepThoughtRoot>");
		// Added after the synapse: targets are looked up on each send.
		Probe probe = (Probe)root.add("<probe name='p'/>", null);

		((Synapse)root.getNeuron("events/e")).Send();

		// The "/gone" target names no node and does not stop the send; "/p" gets exactly one
		// message, which carries the target's "who" child.
		Neuron message = Assert.Single(probe.Received);
		Assert.Equal("hello", message.getName());
		Assert.Equal("x", message.getChild("who").Text);
	}

	[Fact]
	public void RelayForwardsOnlyTicks()
	{
		// Built with no parent and no parameters, outside any tree.
		Probe probe = new Probe(null, null);
		Relay relay = (Relay)Extensions.CreateNode("r", "relay", null, string.Empty);
		relay.SetTarget(probe);

		relay.onMessage(Extensions.CreateNode(Neuron.INITIALISE_STRING, null, null, string.Empty), null);
		relay.onMessage(Extensions.CreateNode(Neuron.TICK_STRING, null, null, string.Empty), null);

		// The relay drops the initialise message and passes only the tick.
		Assert.Equal(Neuron.TICK_STRING, Assert.Single(probe.Received).getName());
	}

	// Run in a culture with a decimal comma: stats read and write the same everywhere.
	[Theory]
	[InlineData("Increment", "int", "5", EStatisticsRule.NO_RULE, new float[] { 2.6f }, "8")]
	[InlineData("Increment", "float", "5", EStatisticsRule.OVERRIDE_ALWAYS, new float[] { 2.5f }, "2.5")]
	[InlineData("KeepHighest", "float", "5", EStatisticsRule.NO_RULE, new float[] { 3f }, "5")]
	[InlineData("KEEP_LOWEST", "float", "5", EStatisticsRule.NO_RULE, new float[] { 3.5f }, "3.5")]
	[InlineData("Multiply", "float", "5", EStatisticsRule.NO_RULE, new float[] { 3f }, "15")]
	[InlineData("KeepIfDirty", "float", "5", EStatisticsRule.NO_RULE, new float[] { 3f, 4f }, "3")]
	[InlineData("", "float", "5", EStatisticsRule.NO_RULE, new float[] { 3f }, "3")]
	public void ModifyStatAppliesTheRule(string rule, string type, string start, EStatisticsRule given, float[] values, string expected)
	{
		// de-DE writes decimals with a comma, yet the expected texts use a point, so stat text
		// does not follow the culture.
		InCulture("de-DE", () =>
		{
			StatNeuron stat = (StatNeuron)Neuron.generate("<stat name='s' rule='" + rule + "' type='" + type + "' value='" + start + "'/>");
			foreach(float value in values)
			{
				// A given rule other than NO_RULE beats the stat's own: the Increment row given
				// OVERRIDE_ALWAYS ends at 2.5, not 7.5. An int stat at 5 plus 2.6 ends at 8, not
				// 7. KeepIfDirty takes 3 and then keeps it against 4.
				stat.ModifyStat(value, given);
			}
			Assert.Equal(expected, stat.Value.getText());
		});
	}

	[Fact]
	public void OverrideStatIgnoresTheRule()
	{
		StatNeuron stat = (StatNeuron)Neuron.generate("<stat name='s' rule='KeepHighest' type='int' value='5'/>");
		stat.OverrideStat(2);
		Assert.Equal(2, stat.GetSafeInt());
		stat.OverrideStat(2.9999f);
		// 2.9999 reads back as 3, so GetSafeInt rounds rather than truncates.
		Assert.Equal(3, stat.GetSafeInt());
	}

	// NO_RULE takes the other stat's rule, then this one's; OverrideAlways replaces, others merge.
	[Theory]
	[InlineData("Increment", "Increment", EStatisticsRule.NO_RULE, "a,b,c")]
	[InlineData("Increment", "OverrideAlways", EStatisticsRule.NO_RULE, "b,c")]
	[InlineData("OverrideAlways", "", EStatisticsRule.NO_RULE, "b,c")]
	[InlineData("OverrideAlways", "OverrideAlways", EStatisticsRule.INCREMENT, "a,b,c")]
	public void CsvStatsMergeByRule(string rule, string otherRule, EStatisticsRule given, string expected)
	{
		// The empty entry in "a,,b" is dropped, and merging with "b,c" adds no second "b": the
		// Increment row gives "a,b,c".
		StatNeuron stat = (StatNeuron)Neuron.generate("<stat name='s' rule='" + rule + "' type='csv' values='a,,b'/>");
		StatNeuron other = (StatNeuron)Neuron.generate("<stat name='o' rule='" + otherRule + "' type='csv' values='b,c'/>");

		// A given INCREMENT merges even when both stats say OverrideAlways, as the last row's
		// "a,b,c" shows.
		stat.ModifyCSVStat(other, given);

		Assert.Equal(expected, string.Join(",", stat.GetStringValues()));
		// Saved and loaded back as the same list.
		Assert.Equal(expected, string.Join(",", ((StatNeuron)Neuron.generate(stat.toXml())).GetStringValues()));
	}

	[Fact]
	public void DateStatsRoundTripInAnyCulture()
	{
		StatNeuron stat = (StatNeuron)Neuron.generate("<stat name='d' rule='OverrideAlways' type='date' value='0'/>");
		// A value of 0 reads as DateTime.MinValue.
		Assert.Equal(DateTime.MinValue, stat.GetDateTime());

		DateTime date = new DateTime(2014, 3, 15, 10, 30, 0, DateTimeKind.Utc);
		InCulture("de-DE", () => stat.SetDateTime(date));
		// Written under de-DE and read under en-US, the date comes back unchanged.
		InCulture("en-US", () => Assert.Equal(date, stat.GetDateTime()));
		// A timestamp never reads as 0 (unset).
		Assert.Equal((float)(date - DateTime.UnixEpoch).TotalSeconds, stat.Value.getNumber());
	}

	[Fact]
	public void EncryptedNeuronKeepsItsDataEncrypted()
	{
		EncryptedNeuron neuron = (EncryptedNeuron)Neuron.generate("<EncryptedNeuron name='AES' data='coins=120'/>");
		Assert.Equal("coins=120", neuron.getData());

		neuron.setData("coins=5");
		string xml = neuron.toXml();
		// The saved XML does not hold the plain text, yet generate reads it back to the same data.
		Assert.DoesNotContain("coins", xml);
		Assert.Equal("coins=5", ((EncryptedNeuron)Neuron.generate(xml)).getData());
	}

	private static void InCulture(string name, Action action)
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo(name);
		try
		{
			action();
		}
		finally
		{
			// Restored in finally, so a failing assertion inside the action still puts the culture
			// back.
			CultureInfo.CurrentCulture = culture;
		}
	}
}
