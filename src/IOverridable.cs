/*
 * Lets an object be overridden from a Neuron node through one method.
 */
using DeepThought;

public interface IOverridable
{
	void Override( Neuron node );
}
