// Stand-in for the event data of the friends service, which is not rebuilt: IFriendsManager's
// FriendsEvent delegate names this type, and nothing raises one.
public class FriendsEventData
{
}
