using UnityEngine;
using System.Collections.Generic;
using DeepThought;

/// <summary>
/// Keeps the player's statistics: one set under "Global" and one per level, each stat applying
/// new values by its rule. Their string form, the change log, is xml of that tree.
/// </summary>
[ObjectFactory("StatisticsFacade")]
public class StatisticsFacade : Neuron
{
	private const string RULES_NEURON_NAME = "rules";
	private const string STATISTICS_NEURON_NAME = "statistics";
	private const string DEFAULT_RULE = "Increment";
	private const string STAT_XML = "<stat name=\"{0}\" rule=\"{1}\" type=\"float\" value=\"0\"/>";

	private Neuron rulesRoot;
	private Neuron statisticsRoot;

	public StatisticsFacade( Neuron parent, CreationParameters parameters ) : base( parent, parameters )
	{
		Facades<StatisticsFacade>.Register(this);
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
		rulesRoot = this.VerifyProperty( RULES_NEURON_NAME, string.Empty );
		statisticsRoot = this.VerifyProperty( STATISTICS_NEURON_NAME, string.Empty );
	}

	/// <summary>
	/// A stat never changed reads as 0.
	/// </summary>
	public Statistic getStatisticForCurrentPlayer( string level, string stat )
	{
		Neuron statNeuron = statisticsRoot.tryGetNeuron( level + "/" + stat );
		return new Statistic( statNeuron == null ? 0.0f : statNeuron.Number );
	}

	public void modifyStat( string level, string stat, int value )
	{
		modifyStat( level, stat, (float)value );
	}

	public void modifyStat( string level, string stat, float value )
	{
		getStat( level, stat ).ModifyStat( value, EStatisticsRule.NO_RULE );

		if ( Facades<AchievementsFacade>.Instance != null ) {
			Facades<AchievementsFacade>.Instance.statisticChanged( level, stat );
		}
	}

	/// <summary>
	/// The change log's root holds one child per level, each holding its stats by name.
	/// </summary>
	public Neuron GetChangeLogRoot( string xml )
	{
		return Neuron.generate( xml );
	}

	public string getCurrentPlayerStatisticsAsString()
	{
		return statisticsRoot.toXml();
	}

	/// <summary>
	/// Replacing takes the logged values as they are, in place of every current statistic (as when
	/// a save is loaded); otherwise each logged value is applied by its stat's rule.
	/// </summary>
	public void mergeCurrentPlayerStatistics( string xml, bool doReplace )
	{
		Neuron changeLog = GetChangeLogRoot( xml );

		if ( doReplace ) {
			List<Neuron> levels = new List<Neuron>();
			statisticsRoot.getChildren( levels );
			foreach ( Neuron level in levels ) {
				level.Dispose();
			}
		}

		foreach ( Neuron level in changeLog ) {
			foreach ( Neuron stat in level ) {
				if ( doReplace ) {
					getStat( level.getName(), stat.getName() ).OverrideStat( stat.Number );
				} else {
					getStat( level.getName(), stat.getName() ).ModifyStat( stat.Number, EStatisticsRule.NO_RULE );
				}
			}
		}
	}

	/// <summary>
	/// Creates the stat, at 0, the first time it is changed.
	/// </summary>
	private StatNeuron getStat( string level, string stat )
	{
		Neuron levelNeuron = statisticsRoot.VerifyProperty( level, string.Empty );
		StatNeuron statNeuron = levelNeuron.tryGetChild( stat ) as StatNeuron;
		if ( statNeuron == null ) {
			statNeuron = levelNeuron.add( string.Format( STAT_XML, stat, getRule( stat ) ), null ) as StatNeuron;
		}
		return statNeuron;
	}

	/// <summary>
	/// The rule the config names for the stat. Numbered stats (wave01, wave02...) share the rule
	/// of their stem; a stat the config does not name increments.
	/// </summary>
	private string getRule( string stat )
	{
		Neuron rule = rulesRoot.tryGetChild( stat );
		if ( rule == null ) {
			rule = rulesRoot.tryGetChild( stat.TrimEnd( '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' ) );
		}
		return rule == null ? DEFAULT_RULE : rule.Text;
	}
}
