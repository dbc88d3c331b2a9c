/*
 * Drives one level's button on the level-select map: a locked and an unlocked button, title and
 * percent labels, and four textured objects. The constructor finds GUI objects by names built from
 * the level name and keys four of them by texture names built the same way. refresh decides the
 * locked state from game progress and fills the percentage from the player's stored progress
 * statistic. connectTextureReferences and clearTextureReferneces switch those four objects between
 * a texture pack and a single given texture. Setting isVisible to true re-runs refresh with the
 * last progress value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectArea {
    
    public LevelSelectArea(GUIEd_Screen background, string levelName)
    {
        this.levelName  =   levelName;
        
        // Lowers only the first character, so "City" becomes "city". An empty levelName throws
        // here.
        string texturePrefix =   levelName.ToLower()[0] + levelName.Substring(1);
        // Only "city" gets the suffix, which gives texture names such as
        // "cityStreetsMapArea_LOCKED".
        if(texturePrefix == "city")
        {
            texturePrefix += "Streets";
        }
            
        GUIEd_Object buttonObject   =   background.GetGUIObject(levelName + "Button");
        progressLabelTextObj        =   buttonObject.GetGUIObject("percentComplete");
        titleTextObj                =   buttonObject.GetGUIObject("levelTitle");

        textureNameAndGUIObject     =   new Dictionary<string, GUIEd_Object>();
        // The dictionary key is the texture name in the pack. The value is the object that will
        // display it.
        textureNameAndGUIObject[ string.Format(LOCKED_TEXTURE_NAME, texturePrefix) ]     =   background.GetGUIObject( levelName + "Button_LOCKED" );
        textureNameAndGUIObject[ string.Format(FLASH_TEXTURE_NAME, texturePrefix) ]      =   background.GetGUIObject( levelName + "Button_FLASH" );
        textureNameAndGUIObject[ string.Format(NORMAL_TEXTURE_NAME, texturePrefix) ]     =   background.GetGUIObject( levelName + "Button/location_UP" );
        textureNameAndGUIObject[ string.Format(OVER_TEXTURE_NAME, texturePrefix) ]       =   background.GetGUIObject( levelName + "Button/location_OVER" );

        unlockedButton              =   new ButtonManager(buttonObject);
        // The locked button's object is also one of the textured entries above.
        lockedButton                =   new ButtonManager(background.GetGUIObject(levelName + "Button_LOCKED"));

        // Fetched once. Its numberOfWaves is the divisor in refresh.
        levelSetting                =   Facades<LevelSettingsFacade>.Instance.getLevelSettings( levelName );
    }
    
    public void refresh(float gameProgress)
    {
        lastProgress    =   gameProgress;       // saves, so a succesful level completion updates the menu...
        
        // The labels are activated on every refresh, even when locked. The percent text is only
        // rewritten while unlocked, so a locked area keeps its old text.
        bool levelLocked    = Facades<LevelSettingsFacade>.Instance.getIsLevelLocked(levelName, gameProgress);
        
        titleTextObj.isActive       =   true;
        progressLabelTextObj.isActive   =   true;
        
        unlockedButton.isVisible    =   !levelLocked;
        lockedButton.isVisible      =   levelLocked;
        
        if(levelLocked == false)
        {
            float progress          =   Facades<StatisticsFacade>.Instance.getStatisticForCurrentPlayer(levelName, "progress").StatValue;
            
            float waveCount         =   Facades<LevelSettingsFacade>.Instance.getWaveByProgress(levelName, progress);
            
            // For example, 7 waves of 10 gives "70%". 12 waves clamps to 100, and 6.66 floors to
            // "66%".
            float percent           =   Mathf.Clamp01( waveCount / (float)levelSetting.numberOfWaves ) * 100.0f;
            
            progressLabelTextObj.textid =   Mathf.FloorToInt(percent) + "%";
            progressLabelTextObj.PollTextProperties();
        }
    }
    
    /// <summary>
    /// Each pack name is compared with each key. On a match, the object is pointed at pack entry i.
    /// Keys with no matching name leave their object untouched.
    /// </summary>
    public void connectTextureReferences(TexturePack mapButtonTexturePack)
    {
        string[] texturePackKeys   =   mapButtonTexturePack.GetNames();

        foreach(KeyValuePair<string, GUIEd_Object> textureNameObject in textureNameAndGUIObject)
        {
            // Unity's bool conversion is false for null or destroyed objects, which are skipped.
            if(textureNameObject.Value) {
                for(int i = 0; i < texturePackKeys.Length; ++i)
                {
                    if(texturePackKeys[i] == textureNameObject.Key)
                    {
                        // clear lose texture, well reference!
                        textureNameObject.Value._object.SetImageAsset(null);
                        // Both the _object and the component are updated: image cleared, pack and
                        // index set, then polled and the image data initialised again.
                        textureNameObject.Value.image   =   null;
                        textureNameObject.Value._object.SetTexturePackAsset(mapButtonTexturePack);
                        textureNameObject.Value.texturePack =   mapButtonTexturePack;
                        textureNameObject.Value.texturePackIndex    =   i;
                        textureNameObject.Value.PollImageProperties();
                        textureNameObject.Value._object.imageData.Initialise(true);
                    }
                }   
            }
        }
    }
    
    /// <summary>
    /// Gives every live mapped object the given texture as its image. Their pack and index fields
    /// are left as they are.
    /// </summary>
    public void clearTextureReferneces(Texture2D blackTexture)
    {
        foreach(GUIEd_Object guiObject in textureNameAndGUIObject.Values)
        {
            if(guiObject) {
                guiObject._object.SetImageAsset(blackTexture);
                guiObject.image = blackTexture;
                // CheckForImageData runs before imageData is initialised, and that order is kept.
                guiObject._object.CheckForImageData();
                guiObject._object.imageData.Initialise(true);
            }
        }
    }
    
    public bool isVisible
    {
        get
        {
            // True if either button is showing.
            return (lockedButton.isVisible || unlockedButton.isVisible);
        }
        
        set
        {
            if(value ==  true)
            {
                // Showing recomputes the locked state from lastProgress, which is 0 until the
                // first refresh.
                refresh(lastProgress);
            }
            else
            {
                // Hiding turns off both buttons and deactivates both labels.
                lockedButton.isVisible      =   value;
                unlockedButton.isVisible    =   value;
                
                progressLabelTextObj.isActive   =   value;
                titleTextObj.isActive           =   value;
            }
        }
    }

    /// <summary>
    /// {0} is replaced by the texture prefix built in the constructor.
    /// </summary>
    private const string LOCKED_TEXTURE_NAME    =   "{0}MapArea_LOCKED";
    private const string FLASH_TEXTURE_NAME     =   "{0}Flash";
    private const string NORMAL_TEXTURE_NAME    =   "{0}MapArea_OPEN";  
    private const string OVER_TEXTURE_NAME      =   "{0}MapArea_OVER";
    
    private GUIEd_Object buttonVisiblityObj;
    private GUIEd_Object titleTextObj;
    private GUIEd_Object progressLabelTextObj;
    
    private Dictionary<string, GUIEd_Object> textureNameAndGUIObject;
    
    private ButtonManager lockedButton;
    private ButtonManager unlockedButton;

    public string levelName;
    
    private LevelSetting levelSetting;

    private float lastProgress;
}
