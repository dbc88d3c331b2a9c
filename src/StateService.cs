/*
 * Declares the event delegate type that carries a Neuron as its data.
 */
using DeepThought;
using UnityEngine;

public delegate void StateServiceEvent( Neuron eData );
