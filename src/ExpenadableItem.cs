/*
 * Base for expendable items whose owned count lives in a Neuron supplied by Init; numberOwned
 * reads it truncated to int, and subclasses supply name, use and icon.
 */
using UnityEngine;
using DeepThought;

public class ExpenadableItem
{
	protected Neuron _numberOwnedNeuron;
	
	public int numberOwned
	{
		get
		{
			return (int) _numberOwnedNeuron.Number;
		}
		set
		{
			_numberOwnedNeuron.Number = value;
		}
	}

	public virtual string GetName()
	{
		return "defaultItem";
	}
	
	public virtual void Init( Neuron numberOwnedNeuron )
	{
		_numberOwnedNeuron = numberOwnedNeuron;
	}
	
	public virtual void UseItem(Actor playerActor, Transform aimTarget)
	{
		
	}
	
	public virtual Texture2D GetIcon()
	{
		return null;
	}
}
