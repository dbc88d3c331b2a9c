/// <summary>
/// Four ally categories: two hero seasons, a breakout villain and a friend.
/// </summary>
public enum AllyType
{
    SEASON_ONE_HERO,
    SEASON_TWO_HERO,
    BREAKOUT_VILLAIN,
	LEGO_ID_FRIEND
}
