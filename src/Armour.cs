using UnityEngine;

/// <summary>
/// The armour component on a hero or ally body: what it adds to the wearer's attacks and defence.
/// </summary>
public class Armour : MonoBehaviour {

	/// <summary>
	/// Indexed by (int)ArmourCategory, so the order here must follow the ArmourCategory enum.
	/// </summary>
	public static string[] ARMOUR_CATEGORY_STRINGS = new string[] {
		"default",
		"seasonTwoArmour",
		"armourPackOne",
		"armourPackTwo",
		"armourPackThree",
		"armourPackFour",
		"armourPackFive",
		"armourPackSix",
		"armourPackSeven",
		"armourPackEight",
		"armourPackNine",
		"armourPackTen",
		"breakoutVillainArmours",
	};

	public AttackAlteration attackAlterations = new AttackAlteration();
	public DefenseProperties defenseProperties = new DefenseProperties();
}
