// Stand-in for the account service's identity facade: it only names the player who is signed
// in, which UserAccountFacade sets on sign-in.
using DeepThought;

[ObjectFactory("LEGOIDFacade")]
public class LEGOIDFacade : Neuron
{
	private string _username = string.Empty;

	/// <summary>
	/// Empty until someone signs in.
	/// </summary>
	public string Username
	{
		get { return _username; }
		set { _username = value; }
	}

	public LEGOIDFacade(Neuron parent, CreationParameters parameters) : base(parent, parameters)
	{
		Facades<LEGOIDFacade>.Register(this);
	}
}
