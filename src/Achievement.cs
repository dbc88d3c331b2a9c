using UnityEngine;
using DeepThought;

/// <summary>
/// One achievement read from the achievement data: it is completed when the statistic it names,
/// in its own category (a level, or "Global"), reaches its target.
/// </summary>
public class Achievement
{
	public string category;
	public string achievementName;
	public string statisticName;
	public float target;

	private bool hasCompleted;

	public Achievement( string category, Neuron achievementNeuron )
	{
		this.category	= category;
		achievementName	= achievementNeuron.getName();
		statisticName	= achievementNeuron.VerifyProperty( "statistic", achievementName ).Text;
		target			= achievementNeuron.VerifyProperty( "target", "1" ).Number;
	}

	/// <summary>
	/// "category.name", as the notification and the save data give it.
	/// </summary>
	public string Key
	{
		get { return category + "." + achievementName; }
	}

	public bool HasCompleted
	{
		get { return hasCompleted; }
		set { hasCompleted = value; }
	}

	/// <summary>
	/// 0 to 1: how far the statistic has come towards the target.
	/// </summary>
	public float Progress
	{
		get
		{
			if ( hasCompleted )
			{
				return 1.0f;
			}
			return Mathf.Clamp01( Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer( category, statisticName ).StatValue / target );
		}
	}
}
