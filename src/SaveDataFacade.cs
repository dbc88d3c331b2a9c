using UnityEngine;
using System.Collections.Generic;
using DeepThought;

/// <summary>
/// Saves and loads the persistent branches of the brain (the children of the node its config
/// names: settings, earnings, purchases, levels...) and AudioFacade's settings, each as xml under
/// its own PlayerPrefs key, protected through an EncryptedNeuronHandler.
/// Loading writes the saved values into the live nodes, so the facades holding them see the
/// change, and ends with LOADALL_COMPLETE.
/// </summary>
[ObjectFactory("SaveDataFacade")]
public class SaveDataFacade : Neuron
{
	private const string PERSISTANT_ROOT_NEURON_NAME = "persistantRoot";
	private const string AUDIO_SETTINGS_NEURON_NAME = "audioSettings";
	private const string LOADALL_COMPLETE_MESSAGE = "LOADALL_COMPLETE";

	private Neuron persistantRoot;
	private List<Neuron> branches;

	public SaveDataFacade( Neuron parent, CreationParameters parameters ) : base( parent, parameters )
	{
		Facades<SaveDataFacade>.Register(this);
	}

	public override void onMessage( Neuron messageItem, Neuron resultItem )
	{
		base.onMessage( messageItem, resultItem );

		switch ( messageItem.getName() ) {
		case INITIALISE_STRING:
			// The facades holding the persistent data have initialised by now, as this comes last
			// in the config.
			persistantRoot = getNeuron( getNeuron( PERSISTANT_ROOT_NEURON_NAME ).Text );
			branches = new List<Neuron>( persistantRoot ) { getNeuron( getNeuron( AUDIO_SETTINGS_NEURON_NAME ).Text ) };
			LoadAll();
			break;
		}
	}

	public void LoadAll()
	{
		foreach ( Neuron branch in branches ) {
			string key = getKey( branch.getName() );
			if ( PlayerPrefs.HasKey( key ) ) {
				EncryptedNeuronHandler saved = new EncryptedNeuronHandler( Neuron.generate( PlayerPrefs.GetString( key ) ) as EncryptedNeuron );
				loadInto( branch, Neuron.generate( saved.safeString ) );
			}
		}

		onLoadComplete();
	}

	public void SaveAll()
	{
		foreach ( Neuron branch in branches ) {
			store( branch );
		}
		PlayerPrefs.Save();
	}

	public void Save( string name )
	{
		store( persistantRoot.getChild( name ) );
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Takes an account's save data (the persistent branches as children) in place of the local
	/// data, and keeps it locally.
	/// </summary>
	public void LoadFromServerData( Neuron serverData )
	{
		foreach ( Neuron savedBranch in serverData ) {
			Neuron branch = persistantRoot.tryGetChild( savedBranch.getName() );
			if ( branch != null ) {
				loadInto( branch, savedBranch );
			}
		}

		SaveAll();
		onLoadComplete();
	}

	private void store( Neuron branch )
	{
		EncryptedNeuron encrypted = Neuron.generate( "<EncryptedNeuron name=\"AES\" data=\"\"/>" ) as EncryptedNeuron;
		new EncryptedNeuronHandler( encrypted ).safeString = branch.toXml();
		PlayerPrefs.SetString( getKey( branch.getName() ), encrypted.toXml() );
	}

	private string getKey( string branchName )
	{
		return persistantRoot.getName() + "/" + branchName;
	}

	/// <summary>
	/// Copies the saved values onto the live nodes of the same name, adding saved nodes the live
	/// tree lacks; live nodes the save lacks keep their defaults.
	/// </summary>
	private static void loadInto( Neuron target, Neuron saved )
	{
		foreach ( Neuron savedChild in saved ) {
			Neuron targetChild = target.tryGetChild( savedChild.getName() );
			if ( targetChild == null ) {
				target.add( savedChild.toXml(), null );
				continue;
			}

			EncryptedNeuron encrypted = targetChild as EncryptedNeuron;
			if ( encrypted != null ) {
				encrypted.setData( ( savedChild as EncryptedNeuron ).getData() );
			} else {
				targetChild.Text = savedChild.Text;
			}
			loadInto( targetChild, savedChild );
		}
	}

	private void onLoadComplete()
	{
		getNeuron( "/" ).broadcast( Extensions.CreateNode( LOADALL_COMPLETE_MESSAGE, null, null, string.Empty ), null );
	}
}
