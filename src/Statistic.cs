/// <summary>
/// A statistic's value as read for the current player.
/// </summary>
public class Statistic
{
	public float StatValue;

	public Statistic( float statValue )
	{
		StatValue = statValue;
	}
}
