/// <summary>
/// The strings below one path, such as a screen's localisation root: keys are read relative to it.
/// A key that is not there gives null, so a label whose text id is already plain text shows that
/// text.
/// </summary>
public class LocalisationNode
{
	private LocalisationFacade localisation;
	private string path;

	public LocalisationNode(LocalisationFacade localisation, string path)
	{
		this.localisation = localisation;
		this.path = path;
	}

	public string GetStringOrEmpty(string key)
	{
		return localisation.TryGetString(path + "/" + key);
	}

	/// <summary>
	/// English (EN_UK) is the only language there is, so every language gives the same text.
	/// </summary>
	public string GetStringOrEmpty(string key, string language)
	{
		return GetStringOrEmpty(key);
	}
}
