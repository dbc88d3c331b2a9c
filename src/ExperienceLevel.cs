/*
 * Wraps one experience level neuron, resolving its threshold, core stat increases and rank key
 * once in the constructor, each with a default value, and exposes them as read-only values.
 */
using DeepThought;

public class ExperienceLevel
{
	private Neuron thresholdNeuron;
	private Neuron coreArmourIncreaseNeuron;
	private Neuron coreSpeedincreaseNeuron;
	private Neuron corePowerIncreaseNeuron;
	private Neuron rankKeyNeuron;
	
	public ExperienceLevel ( Neuron levelNeuron )
	{
		thresholdNeuron				= levelNeuron.VerifyProperty ( "xpThreshold" ,"0" );
		coreArmourIncreaseNeuron 	= levelNeuron.VerifyProperty ( "coreArmourIncrease" ,"0" );
		coreSpeedincreaseNeuron 	= levelNeuron.VerifyProperty ( "coreSpeedIncrease" ,"0" );
		corePowerIncreaseNeuron 	= levelNeuron.VerifyProperty ( "corePowerIncrease" ,"0" );
		rankKeyNeuron 				= levelNeuron.VerifyProperty ( "rankKey" ,"AluminumRookie" );
		
	}
	
	public string rankKey
	{
		get
		{
			return rankKeyNeuron.Text;
		}
	}
	
	public int xpThreshold
	{
		get
		{
			// Number is cast to int, so a fractional value truncates toward zero; for example, 2.9
			// reads as 2.
			return (int)thresholdNeuron.Number;
		}
	}
	
	public int coreArmourIncrease
	{
		get
		{
			return (int)coreArmourIncreaseNeuron.Number;
		}
	}
	
	public int coreSpeedIncrease
	{
		get
		{
			return (int)coreSpeedincreaseNeuron.Number;
		}
	}
	
	public int corePowerIncrease
	{
		get
		{
			return (int)corePowerIncreaseNeuron.Number;
		}
	}
}
