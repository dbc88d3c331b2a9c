/// <summary>
/// Finds a service by its type: each facade registers itself when it is created or initialised.
/// Instance is null until then.
/// </summary>
public static class Facades<T> where T : class
{
	private static T _instance;

	public static T Instance
	{
		get { return _instance; }
	}

	public static void Register(T instance)
	{
		_instance = instance;
	}
}
