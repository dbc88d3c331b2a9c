namespace DeepThought
{
	/// <summary>
	/// Passes the ticks it gets on to its target. Relays under the root's tick relay list are
	/// ticked every frame.
	/// </summary>
	[ObjectFactory("relay")]
	public class Relay : Neuron
	{
		private Neuron _target;

		public Relay(Neuron parent, CreationParameters parameters) : base(parent, parameters)
		{
		}

		public void SetTarget(Neuron target)
		{
			_target = target;
		}

		public override void onMessage(Neuron messageItem, Neuron resultItem)
		{
			base.onMessage(messageItem, resultItem);

			if(messageItem.getName() == TICK_STRING && _target != null)
			{
				_target.onMessage(messageItem, resultItem);
			}
		}
	}
}
