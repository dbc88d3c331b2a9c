/*
 * Declares the callback signature that receives a Neuron parameter and XML text.
 */
using UnityEngine;
using DeepThought;

public delegate void OnXMLLoadComplete( Neuron parameter, string xml );
