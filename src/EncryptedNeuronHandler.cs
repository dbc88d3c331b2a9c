/*
 * Gives typed access to a value kept as a string in an EncryptedNeuron: each setter stores the
 * value's ToString text, and each getter reads that text back and parses it.
 */
using System;
using DeepThought;


public class EncryptedNeuronHandler {
	private EncryptedNeuron _encryptedNeuron;
	/// <summary>
	/// Builds a new neuron from markup, with the value placed in its data attribute.
	/// </summary>
	public EncryptedNeuronHandler( string value )
	{
		_encryptedNeuron = Neuron.generate(String.Format("<EncryptedNeuron name=\"AES\" data=\"{0}\"/>",value)) as EncryptedNeuron;
		
	}
	public EncryptedNeuronHandler( EncryptedNeuron encryptedNeuron )
	{
		_encryptedNeuron = encryptedNeuron;
	}
	
	public bool safeBool {
		get {
			return getBool();
		}
		set {
			setBool( value );
		}
	}
	
	public int safeInt {
		get {
			return getInt();
		}
		set {
			setInt( value );
		}
	}
	
	public float safeFloat {
		get {
			return getFloat();
		}
		set {
			setFloat( value );
		}
	}
	
	public string safeString {
		get {
			return getString();
		}
		set {
			setString( value );
		}
	}
	
	public bool getBool()
	{
		bool result = false;
		// TryParse failures leave the default, so unreadable text reads as false here and as zero
		// in getInt and getFloat.
		bool.TryParse(_encryptedNeuron.getData(), out result);
		return result;
	}
	
	public int getInt()
	{
		int result =0;
		int.TryParse(_encryptedNeuron.getData(),out result);
		
		return result;
	}
	
	public float getFloat()
	{
		float result =0;
		float.TryParse(_encryptedNeuron.getData(),out result);
		
		return result;
	}
	
	public string getString()
	{
		return _encryptedNeuron.getData();
	}
	
	public void setBool(bool newValue)
	{
		_encryptedNeuron.setData(newValue.ToString());
	}
	
	public void setInt( int newValue )
	{
		_encryptedNeuron.setData(newValue.ToString());
	}
	
	public void setFloat( float newValue )
	{
		// float ToString and TryParse both use the current culture, so the text round-trips only
		// under the same culture.
		_encryptedNeuron.setData(newValue.ToString());
	}
	
	public void setString( string newValue )
	{
		_encryptedNeuron.setData(newValue);
	}
	
}
