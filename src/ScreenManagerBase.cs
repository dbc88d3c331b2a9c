/*
 * Base behaviour for GUI screen managers. It finds the GUIEd_Screen on the same game object, runs
 * the subclass initialise hook once, and then forwards screen activation, deactivation and
 * per-frame updates to the onShow, onHide and updateScreen hooks. Initialisation is lazy and
 * happens on whichever comes first: the first Update with a screen dock, an activation message or
 * a deactivation message. updateScreen runs only between onShow and onHide, because it is gated by
 * isVisible. Static helpers log neuron trees for debugging and swap textures on GUI objects.
 */
using UnityEngine;
using System.Collections.Generic;
using DeepThought;
using System;


public class ScreenManagerBase : MonoBehaviour 
{
	protected const string BLACK_TEXTURE_RESOURCES_LOCATION = "black";
	
	protected GUIEd_Screen _screen;
    protected GUIScreenDock _screenDock;
	protected DeepThought.Neuron screenVisibilityNeuron;
	
	/// <summary>
	/// Static, so the FadeIn dock found by the first screen to show is reused by every screen
	/// manager.
	/// </summary>
	protected static GUIScreenDock fadeInScreenDock;

	protected bool isVisible;
    protected bool isInitialised;
	
	public ScreenManagerBase() 
	{
	}

	public GUIScreenDock screenDock
	{
		get
		{
			if(_screenDock == null)
			{
				if(_screen == null)
				{
					_screen = this.gameObject.GetComponent<GUIEd_Screen>();
				}
				_screenDock = _screen._object;
				
			}
			return _screenDock;
		}
	}
	
	private void realInit()
	{
        if(_screen == null)
        {
            _screen = this.gameObject.GetComponent<GUIEd_Screen>();
        }
        
        if(_screenDock == null && _screen != null)
        {
            _screenDock = _screen._object;
        }
		
        initialise();
		
        isInitialised = true;
	}
    
    protected virtual void initialise()
    {
    }
	
	private void Update()
	{
		// Until a screen dock can be resolved, nothing else runs, including initialisation.
		if(screenDock == null) 
        {
            return;
        }
		
		if(!isInitialised) 
        {
            realInit();
        }
				
		
		if(isVisible) 
        {
            updateScreen();
        }
	}

    private void OnScreenActivated()
    {
        if(!isInitialised)
        {
            realInit();
        }
        

        // The fade-in starts before the subclass onShow, and isVisible is set last so updateScreen
        // starts only on a later Update.
        showFadeIn();
        onShow();
        
        isVisible = true;
    }

    private void OnScreenDeactivated()
    {
        if(!isInitialised) 
        {
            realInit();
        }
		
        onHide();

        isVisible = false;
		
        // Leaving any screen clears every incentive pop-up flag and refreshes that pop-up's
        // display.
        if((_screen != null))
        {
            for(int i = 0; i < ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES.Length; i++) 
            {
                ScreenManagerIncentivePopUp.DO_SHOW_INCENTIVES[i] = false;
            }
            ScreenManagerIncentivePopUp.RefreshDisplay();
        }
    }
	
	protected virtual void showFadeIn()
	{
		if(fadeInScreenDock == null)
		{
			fadeInScreenDock = screenDock.getParent().getNeuron("FadeIn") as GUIScreenDock;
		}
		fadeInScreenDock.active = true;
		
	}
	
    protected virtual void onShow()
    {
    }

    protected virtual void onHide()
    {
    }

    protected virtual void updateScreen()
    {
    }
	
	public void OnFullScreenPressed()
	{
		Debug.Log("ScreenManagerBase: Fullscreen button pressed.");
		Facades<GUILayoutFacade>.Instance.ToggleFullscreen();
	}
	
	public void OnSelectButtonRelease()
	{
		if(GUISounds.Instance != null)
		{
			GUISounds.Instance.PlaySound("gui_select");
		}
	}
	
	public void OnBackButtonRelease()
	{
		if(GUISounds.Instance != null)
		{
			GUISounds.Instance.PlaySound("gui_back");
		}
	}
	
	public void OnNavigateButtonRelease()
	{
		if(GUISounds.Instance != null)
		{
			GUISounds.Instance.PlaySound("gui_navigate");
		}
	}

	public static void listChildrenOfNeuron(Neuron neuronToListChildrenOf)
	{
		List<Neuron> children = new List<Neuron>();
        neuronToListChildrenOf.getChildren(children);
		
		foreach (Neuron neuronChild in children)
		{
			Debug.Log ("Child name [" + neuronChild.getName() + "]");	
		}
	}
	
	/// <summary>
	/// Depth 0 logs only direct children, depth 1 adds grandchildren, and so on. Each line carries
	/// the chain of parent names as its prefix, starting with the root name when no prefix is
	/// given.
	/// </summary>
	public static void listChildrenOfNeuronToDepth(Neuron neuronToListChildrenOf, int depth, string prefix = "")
	{
		if(prefix.Length <= 0)
		{
			prefix = "[" + neuronToListChildrenOf.getName() + "] ";
		}
		
		List<Neuron> children = new List<Neuron>();
        neuronToListChildrenOf.getChildren(children);
		
		foreach (Neuron neuronChild in children)
		{
			Debug.Log(prefix + "[" + neuronChild.getName() + "]");
			if(depth > 0)
			{
				listChildrenOfNeuronToDepth(neuronChild, depth - 1, prefix + "[" + neuronChild.getName() + "] ");				
			}
		}
	}

	public static string formatCamelCaseForDebug(string camelCase)
	{
		// Each character equal to its upper-case form gets a space in front, so levelPackOne
		// becomes Level Pack One, and digits are split too: rank01 becomes Rank 0 1. An empty
		// string makes Substring throw.
		string result = camelCase.Substring(0,1).ToUpper();
		for(int i=1; i < camelCase.Length; i++)
		{
			string currentChar = camelCase.Substring(i,1);
			if(currentChar == currentChar.ToUpper()) 
			{
				result += " " + currentChar; 
			}
			else
			{
				result += currentChar;
			}
		}
		
		return result;
		
	}

	public static void changeGUIObjectTexture(GUIObject objectToChange, string resourcesLocation)
	{
		if(objectToChange == null) 
		{
            return;
        }
		changeGUIObjectTexture(objectToChange.monoObject, resourcesLocation);
	}

	/// <summary>
	/// Returns without change when the resource is missing or is not a Texture2D.
	/// </summary>
	public static void changeGUIObjectTexture(GUIEd_Object objectToChange, string resourcesLocation)
	{
		Texture2D newTexture = Resources.Load(resourcesLocation) as Texture2D;
		
		if(newTexture == null) 
		{
            return;
        }
		changeGUIObjectTexture(objectToChange, newTexture);
	}

	public static void changeGUIObjectTexture(GUIObject objectToChange, Texture newTexture)
	{
		if(objectToChange == null) 
		{
            return;
        }
		changeGUIObjectTexture(objectToChange.monoObject, newTexture);
	}
	
	public static void changeGUIObjectTexture(GUIEd_Object objectToChange, Texture newTexture)
	{				
		if(objectToChange == null) 
        {
            return;
        }

        // Sets the texture on the underlying object and on the editor object, then checks the
        // image data and reinitialises it.
        objectToChange._object.SetImageAsset(newTexture);
        objectToChange.image = newTexture;
        		
		objectToChange._object.CheckForImageData();
        objectToChange._object.imageData.Initialise(true); 
	}
}
