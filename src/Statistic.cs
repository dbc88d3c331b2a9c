/// <summary>
/// A statistic's value as read for the current player.
/// </summary>
public class Statistic
{
	public string statName;
	public float StatValue;

	public Statistic( string statName, float statValue )
	{
		this.statName = statName;
		StatValue = statValue;
	}
}
