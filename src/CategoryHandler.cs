/*
 * Tracks which names from a fixed category list are switched on, keeping the on set as the string
 * values of one StatNeuron. Setting values splits the names into ones to add, which are merged in
 * through a generated CSV stat, and ones to remove, which are filtered out of the stored values.
 * Reading a value checks whether the name is among those stored values.
 */
using System;
using System.Collections.Generic;
using DeepThought;
using UnityEngine;
public class CategoryHandler
{
	private StatNeuron _categoryRootNeuron;
	private string[] _categoryNames;
	public CategoryHandler( StatNeuron categoryRootNeuron, string[] categoryNames)
	{
		_categoryRootNeuron = categoryRootNeuron;
		_categoryNames = categoryNames;
		
	}
	
	/// <summary>
	/// With false, returns the full list given to the constructor; with true, returns only the
	/// names currently stored on the root neuron.
	/// </summary>
	public string[] getCategories(bool doReturnOnlyAvalibleCategories = false)
	{
		if(!doReturnOnlyAvalibleCategories)
		{
			return _categoryNames;
		}
		else
		{
			return _categoryRootNeuron.GetStringValues();
		}
	}
	
	public void setBoolForCategory(string categoryName, bool newValue)
	{
		// Wraps the single pair in one-element arrays so both paths share the batch logic.
		setBoolForCategories(new string[]{categoryName},new bool[]{newValue});
	}
	
	public void setBoolForCategories(string[] categoryNames, bool[] newValues)
	{
		// Mismatched lengths change nothing, not even for the names that could be paired.
		if(categoryNames.Length != newValues.Length) {
			Debug.LogError("CategoryHandler: String and bool array length mismatch");
			return;
		}
		
		int indexTrueValue = 0;
		int indexFalseValue = 0;
		// Arrays are sized to the full input; only the filled slots are joined.
		string[] categoriesToAdd = new string[categoryNames.Length];
		string[] categoriesToDelete = new string[categoryNames.Length];
		
		for(int i = 0; i < categoryNames.Length;i++) {
			if(newValues[i]) {
				categoriesToAdd[indexTrueValue++] = categoryNames[i];
			} else {
				categoriesToDelete[indexFalseValue++] = categoryNames[i];
			}
		}
		
		// Adds run before removals, so a name passed as both true and false in one call ends up
		// removed.
		if(indexTrueValue > 0) {
			string addedCategoriesXml = "<stat rule=\"Increment\" type=\"csv\" name=\"armour\" values=\"";
			addedCategoriesXml += string.Join(",",categoriesToAdd,0,indexTrueValue);
			addedCategoriesXml += "\"/>";

			StatNeuron addedCategoriesStat = Neuron.generate(addedCategoriesXml) as StatNeuron;
			_categoryRootNeuron.ModifyCSVStat(addedCategoriesStat,EStatisticsRule.NO_RULE);
		}
		if(indexFalseValue > 0) {
			// Removal filters the stored values, so the other categories keep their state.
			string[] fullCSVList = getCategories(true);
			List<string> trimmedList = new List<string>(fullCSVList.Length);
			foreach(string a in fullCSVList) {
				bool foundAMatch = false;
				foreach(string b in categoriesToDelete) {
					if(b == a) {
						foundAMatch = true;
						break;
					}
				}
				if(!foundAMatch) {
					trimmedList.Add(a);
				}
			}
			
			_categoryRootNeuron.SetStringValues(trimmedList.ToArray());
		}
	}
	
	public bool getBoolForCategory(string categoryName)
	{
		string[] activeCategories = getCategories(true);
		foreach ( string c in activeCategories)
		{
			if(c == categoryName)
			{
				return true;
			}
		}
		
		return false;
	}
}
