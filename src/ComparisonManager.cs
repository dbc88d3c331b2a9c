/*
 * Compares two integers and shows the outcome on four GUI objects: a main label holding the
 * compared value, a difference label tinted by outcome, and an up and a down arrow. setValues
 * works out the result, keeps it in a field and redraws everything. enableDisable reads that
 * stored result, so after re-enabling only the arrow for the last outcome reappears. Passing
 * isLowerBetter swaps HIGHER and LOWER, so the green up arrow always means "better".
 */
using UnityEngine;

public class ComparisonManager
{
	public enum ComparisonResult
	{
		HIGHER,
		LOWER,
		EQUAL
	}

	/// <summary>
	/// The label objects fill both the visibility role and the text role. With no setValues call
	/// yet, result is EQUAL, so enableDisable(true) shows no arrow.
	/// </summary>
	public ComparisonManager(GUIEd_Object mainLabel, GUIEd_Object diffLabel, GUIEd_Object upArrow, GUIEd_Object downArrow, bool isLowerBetter = false) {
		mainLableVisiblityObj = mainLabel;
		diffLabelVisiblityObj = diffLabel;
		upArrowVisiblityObj = upArrow;
		downArrowVisiblityObj = downArrow;

        mainLabelTextObj = mainLabel;
		diffLabelTextObj = diffLabel;

		this.isLowerBetter = isLowerBetter;
	}
	
	public void enableDisable(bool doEnable){

        mainLableVisiblityObj.isVisible = doEnable;
        diffLabelVisiblityObj.isVisible = doEnable;

        // An arrow is visible only while enabled and matching the stored result. Both are hidden
        // when disabled or when the result is EQUAL.
        upArrowVisiblityObj.isVisible = doEnable && result == ComparisonManager.ComparisonResult.HIGHER;
        downArrowVisiblityObj.isVisible = doEnable && result == ComparisonManager.ComparisonResult.LOWER;
		
	}
	
	public void setValues(int mainValue, int compareValue)
	{
        if(compareValue == mainValue)
        {
            result = ComparisonResult.EQUAL;
        }
        else
        {
            // The direction is taken from compareValue against mainValue. For example, main 10 and
            // compare 12 give HIGHER.
            result = (compareValue > mainValue) ? ComparisonResult.HIGHER : ComparisonResult.LOWER;

            if(isLowerBetter)
            {
                // Flips the direction when lower is better. With main 10, compare 7 and
                // isLowerBetter, LOWER becomes HIGHER, so the arrow is up, the colour is green and
                // the label reads "3".
                result = (result == ComparisonResult.HIGHER) ? ComparisonResult.LOWER : ComparisonResult.HIGHER;
            }
        }
        
        // Arrow visibility here comes from the result alone and does not consult the enabled
        // state.
        upArrowVisiblityObj.isVisible = result == ComparisonResult.HIGHER;
        downArrowVisiblityObj.isVisible = result == ComparisonResult.LOWER;

        // The main label shows compareValue, not mainValue.
        mainLabelTextObj.textid = compareValue.ToString();
        mainLabelTextObj.PollTextProperties();

        switch(result)
        {
            case ComparisonResult.EQUAL:
                diffLabelTextObj.bottomLeft = Color.gray;
                diffLabelTextObj.bottomRight = Color.gray;
                diffLabelTextObj.topLeft = Color.gray;
                diffLabelTextObj.topRight = Color.gray;
                diffLabelTextObj.textid = "- - -";
            break;
            
            case ComparisonResult.HIGHER:
                // Unity's Color times a float scales all four channels, alpha included. The bottom
                // corners end up dimmer than the top ones, which gives a vertical gradient.
                diffLabelTextObj.bottomLeft = Color.green * 0.8f;
                diffLabelTextObj.bottomRight = Color.green * 0.8f;
                diffLabelTextObj.topLeft = Color.green;
                diffLabelTextObj.topRight = Color.green;
                // The int overload of Mathf.Abs gives the unsigned gap. For example, 10 and 12
                // give "2".
                diffLabelTextObj.textid = Mathf.Abs(mainValue - compareValue).ToString();
            break;
    
            case ComparisonResult.LOWER:
                diffLabelTextObj.bottomLeft = Color.red * 0.8f;
                diffLabelTextObj.bottomRight = Color.red * 0.8f;
                diffLabelTextObj.topLeft = Color.red;
                diffLabelTextObj.topRight = Color.red;
                diffLabelTextObj.textid = Mathf.Abs(mainValue - compareValue).ToString();
            break;
        }
        
        // Polled once after the switch, so the text and corner colours from whichever branch ran
        // are picked up together.
        diffLabelTextObj.PollTextProperties();
        diffLabelTextObj.PollVertexColors();
	}

	private GUIEd_Object mainLableVisiblityObj;
	private GUIEd_Object diffLabelVisiblityObj;
	private GUIEd_Object upArrowVisiblityObj;
	private GUIEd_Object downArrowVisiblityObj;

	private GUIEd_Object mainLabelTextObj;
	private GUIEd_Object diffLabelTextObj;

	private bool isLowerBetter;

	private ComparisonManager.ComparisonResult result = ComparisonManager.ComparisonResult.EQUAL;
}
