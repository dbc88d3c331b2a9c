/// <summary>
/// Three placement modes an anchor uses along each axis: centred, stretched, docked.
/// </summary>
public enum AnchorMode
{
	Center,
	Stretch,
	Dock
}
