/*
 * Wraps a GUI button and its "QuantityLabel" child so they can be shown, hidden and input-enabled
 * together. setProperties updates the quantity text and records an item name for later lookup.
 */
using UnityEngine;

public class ExpendableItemButton
{
    public ExpendableItemButton(GUIEd_Object buttonObj)
    {
        // A null argument leaves the button empty, with a warning.
        buttonObject = buttonObj != null ? buttonObj._object : null;

        // With a null argument only buttonObject is set (to null), and every other field stays
        // null. enableDisable and setProperties both need those fields.
        if(buttonObj == null)
        {
            // The warning is only logged in debug builds.
            if(Debug.isDebugBuild == true)
            {
                Debug.LogWarning("Button neuron was not a GUIObject.");
            }

            return;
        }

        // The child is found by name, and the same object serves as both the quantity text and its
        // visibility handle.
        quantityLabelTextObj        =   buttonObj.GetGUIObject("QuantityLabel");
        quantityLabelObject         =   quantityLabelTextObj._object;

        buttonVisibilityObj         =   buttonObj;
        buttonInputButtonEnabledObj =   buttonObj;
        quantityLableVisibilityObj  =   quantityLabelTextObj;
    }

    public void enableDisable(bool doEnable)
    {
        buttonVisibilityObj.isVisible   =   doEnable;
        buttonInputButtonEnabledObj.button.Enabled =   doEnable;            // maybe...? 
        quantityLableVisibilityObj.isVisible    =   doEnable;
    }
    
    /// <summary>
    /// The quantity arrives as a ready-made string and is shown as is. itemName is only stored in
    /// the public field.
    /// </summary>
    public void setProperties(string itemName, string quantity)
    {
        this.itemName   =   itemName;
        quantityLabelTextObj.textid =   quantity;
        quantityLabelTextObj.PollTextProperties();
    }

    private GUIObject buttonObject;
    private GUIObject quantityLabelObject;
    private GUIEd_Object quantityLabelTextObj;
    
    private GUIEd_Object buttonVisibilityObj;
    private GUIEd_Object buttonInputButtonEnabledObj;
    private GUIEd_Object quantityLableVisibilityObj;
    
    public string itemName;
}
