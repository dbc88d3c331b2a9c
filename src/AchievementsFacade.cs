/*
 * Loads the achievements from the "Achievements" text asset when the initialise message arrives,
 * keyed by "category.name". A statistic change completes matching achievements and sends each
 * registered object an "onAchievementComplete" message naming the key. Completions are saved as
 * xml and loaded back through AddSaveData. Before initialise, the lookups return null or empty.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;

/// <summary>
/// Holds the achievements from the achievement data, completes them as their statistics change,
/// and tells each registered object with an "onAchievementComplete" message.
/// </summary>
[ObjectFactory("AchievementsFacade")]
public class AchievementsFacade : Neuron
{
	public const string ACHIEVEMENT_COMPLETE_MESSAGE = "onAchievementComplete";
	private const string ACHIEVEMENT_NAME_NEURON_NAME = "achievementName";
	private const string ACHIEVEMENT_DATA_LOCATION = "Achievements";
	private const string SAVE_ROOT_NAME = "achievements";
	private const string SAVE_ENTRY_TYPE = "achievement";

	private Dictionary<string, Achievement> achievementLookup = new Dictionary<string, Achievement>();
	/// <summary>
	/// Each object is held once, because RegisterNotificationObject skips duplicates.
	/// </summary>
	private List<Neuron> notificationObjects = new List<Neuron>();

	public AchievementsFacade( Neuron parent, CreationParameters parameters ) : base( parent, parameters )
	{
		Facades<AchievementsFacade>.Register(this);
	}

	public override void onMessage( Neuron messageItem, Neuron resultItem )
	{
		base.onMessage( messageItem, resultItem );

		switch ( messageItem.getName() ) {
		case INITIALISE_STRING:
			intialise();
			break;
		}
	}

	private void intialise()
	{
		// One child per category, each holding its achievements.
		TextAsset achievementData = Resources.Load( ACHIEVEMENT_DATA_LOCATION ) as TextAsset;
		foreach ( Neuron categoryNeuron in Neuron.generate( achievementData.text ) ) {
			foreach ( Neuron achievementNeuron in categoryNeuron ) {
				Achievement achievement = new Achievement( categoryNeuron.getName(), achievementNeuron );
				// A repeated "category.name" in the data makes Dictionary.Add throw, which stops
				// initialise.
				achievementLookup.Add( achievement.Key, achievement );
			}
		}
	}

	/// <summary>
	/// Keyed by "category.name".
	/// </summary>
	public Dictionary<string, Achievement> AchievementLookup
	{
		get { return achievementLookup; }
	}

	public Achievement GetAchievementByKey( string key )
	{
		Achievement achievement;
		// On a miss TryGetValue leaves achievement null, so an unknown key returns null.
		achievementLookup.TryGetValue( key, out achievement );
		return achievement;
	}

	public List<Achievement> GetAchievementsByCategory( string category )
	{
		List<Achievement> achievements = new List<Achievement>();
		// The list follows the dictionary's enumeration order, which is not a defined order.
		foreach ( Achievement achievement in achievementLookup.Values ) {
			if ( achievement.category == category ) {
				achievements.Add( achievement );
			}
		}
		return achievements;
	}

	public void RegisterNotificationObject( Neuron notificationObject )
	{
		if ( !notificationObjects.Contains( notificationObject ) ) {
			notificationObjects.Add( notificationObject );
		}
	}

	/// <summary>
	/// Called by the statistics facade after a statistic changes.
	/// </summary>
	public void statisticChanged( string category, string statisticName )
	{
		foreach ( Achievement achievement in achievementLookup.Values ) {
			// HasCompleted is checked first, so a completed achievement never fires again.
			// Progress is the statistic divided by the target and clamped to 0..1: with a target
			// of 5, a statistic of 5 gives 1.0 and completes, while 4 gives 0.8 and does not.
			if ( !achievement.HasCompleted && achievement.category == category && achievement.statisticName == statisticName && achievement.Progress >= 1.0f ) {
				achievement.HasCompleted = true;
				sendAchievementComplete( achievement );
			}
		}
	}

	private void sendAchievementComplete( Achievement achievement )
	{
		// The message carries one child, "achievementName", whose value is the achievement's key.
		Neuron message = Extensions.CreateNode( ACHIEVEMENT_COMPLETE_MESSAGE, null, null, string.Empty );
		message.addChild( null, ACHIEVEMENT_NAME_NEURON_NAME, achievement.Key );

		foreach ( Neuron notificationObject in notificationObjects ) {
			// Objects are called in the order they registered, with no result node.
			notificationObject.onMessage( message, null );
		}
	}

	/// <summary>
	/// Marks the saved achievements completed, without notifying. Replacing first clears every
	/// completion, as when a save is loaded.
	/// </summary>
	public void AddSaveData( string xml, bool doReplace )
	{
		// Without replace, saved completions are added to the current ones.
		if ( doReplace ) {
			foreach ( Achievement achievement in achievementLookup.Values ) {
				achievement.HasCompleted = false;
			}
		}

		foreach ( Neuron entry in Neuron.generate( xml ) ) {
			// Each entry's name is an achievement key, and keys not in the data are skipped.
			Achievement achievement = GetAchievementByKey( entry.getName() );
			if ( achievement != null ) {
				achievement.HasCompleted = true;
			}
		}
	}

	/// <summary>
	/// The completed achievements as xml, one entry per key.
	/// </summary>
	public string getCurrentPlayerAchievementsAsString()
	{
		Neuron saveRoot = Extensions.CreateNode( SAVE_ROOT_NAME, null, null, null );
		foreach ( Achievement achievement in achievementLookup.Values ) {
			if ( achievement.HasCompleted ) {
				// Each entry is named by its key, which is how AddSaveData finds the achievement
				// again.
				saveRoot.addChild( SAVE_ENTRY_TYPE, achievement.Key, null );
			}
		}
		return saveRoot.toXml();
	}
}
