/*
 * Shows up to four expendable-item buttons and resumes the game when one is used or the menu is
 * closed. initialise builds the buttons from Background/ItemButton1 to ItemButton4, and each show
 * fills them in order from the item facade's list. A pressed button passes its stored item name to
 * the player controller. The menu then sets the time scale back to 1 and follows ResumeGame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScreenManagerItemMenu : ScreenManagerBase
{
    private ExpendableItemButton[] itemButtons;

    protected override void initialise ()
    {
        base.initialise ();

        this.itemButtons = new ExpendableItemButton[4];
        // Index i maps to GUI name ItemButton{i + 1}, so indexes 0 to 3 give ItemButton1 to
        // ItemButton4.
        for (int i = 0; i < 4; i++)
        {
            this.itemButtons[i] = new ExpendableItemButton(
                this._screen.GetGUIObject(string.Format("Background/ItemButton{0}", i + 1)));
        }
    }

    protected override void onShow()
    {
        List<ExpenadableItem> items = Facades<ExpendableItemFacade>.Instance.getItems();
        // Example: with two items, buttons 1 and 2 show a name and owned count while 3 and 4 are
        // hidden. Items past the fourth get no button.
        for (int i = 0; i < 4; i++)
        {
            if (i >= items.Count)
            {
                // hide button
                this.itemButtons[i].enableDisable(false);
                continue;
            }
            // Data Available. Display Button.
            this.itemButtons[i].enableDisable(true);
            // Appending string.Empty turns the owned count into text.
            this.itemButtons[i].setProperties(items[i].GetName(), items[i].numberOwned + string.Empty);
        }
    }

    private void OnRefresh()
    {
        this.onShow();
    }

    #region
    // -----------------------
    private void useItem(string itemName)
    {
        // Without a player controller no item is used, but the menu still resumes.
        if (PlayerController.Instance != null)
        {
            PlayerController.Instance.useItem(itemName);
        }

        // Time scale goes back to 1 before ResumeGame; the back button does the same without using
        // an item.
        Time.timeScale = 1.0f;
        Facades<FlowFacade>.Instance.FollowLink("ResumeGame");
    }
    #endregion
    #region
    // -----------------------
    public void onBackButtonPressed()
    {
        Time.timeScale = 1.0f;
        Facades<FlowFacade>.Instance.FollowLink("ResumeGame");
    }
    #endregion
    #region
    // -----------------------
    public void onButton01Pressed()
    {
        // Uses the item name set on the button by the last show or refresh.
        this.useItem(this.itemButtons[0].itemName);
    }
    #endregion
    #region
    // -----------------------
    public void onButton02Pressed()
    {
        this.useItem(this.itemButtons[1].itemName);
    }
    #endregion
    #region
    // -----------------------
    public void onButton03Pressed()
    {
        this.useItem(this.itemButtons[2].itemName);
    }
    #endregion
    #region
    // -----------------------
    public void onButton04Pressed()
    {
        this.useItem(this.itemButtons[3].itemName);
    }
    #endregion
    #region
    // -----------------------
    // Unused buttons.
    public void onButton05Pressed()
    {
        this.useItem(this.itemButtons[4].itemName);
    }
    #endregion
    #region
    // -----------------------
    public void onButton06Pressed()
    {
        this.useItem(this.itemButtons[5].itemName);
    }
    #endregion
}
