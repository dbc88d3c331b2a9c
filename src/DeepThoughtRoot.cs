namespace DeepThought
{
	/// <summary>
	/// The root of the tree built from the brain config. Its children are the facades, the tick
	/// relay list and the "events" node.
	/// </summary>
	[ObjectFactory("DeepThoughtRoot")]
	public class DeepThoughtRoot : Neuron
	{
		private const string TICK_RELAY_LIST_NAME = "tickRelays";

		public DeepThoughtRoot(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
			// Registered once the children are built, so facade constructors cannot reach it yet;
			// they do so on initialise.
			Facades<DeepThoughtRoot>.Register(this);
		}

		/// <summary>
		/// The node whose relays are ticked every frame.
		/// </summary>
		public Neuron GetTickRelayList()
		{
			return getNeuron(TICK_RELAY_LIST_NAME, true);
		}
	}
}
