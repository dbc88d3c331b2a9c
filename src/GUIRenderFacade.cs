using UnityEngine;
using System.Collections.Generic;
using DeepThought;

/// <summary>
/// This class deals with creating and managing GUI rendering components
/// </summary>
[ObjectFactory("GUIRenderFacade")]
public class GUIRenderFacade : Neuron
{
	/// <summary>
	/// Base depth for every GUI camera. A camera's own "depth" node is added on top of it.
	/// </summary>
	private byte				_guiCamStartDepth;
	List<Neuron>				_cameraNodes = new List<Neuron>();
	Dictionary<string, GameObject> _cameras = new Dictionary<string, GameObject>();
	Dictionary<string, Material> _materialDictionary;

	public GUIRenderFacade(Neuron parent, CreationParameters parameters)
		: base(parent, parameters)
	{
		Neuron camConfig = tryGetChild("guiCameras");
		if(camConfig != null)
		{
			Neuron guiCamStartDepth = camConfig.tryGetChild("guiCamStartDepth");
			if(guiCamStartDepth != null)
			{
				// The value is cast to byte, so numbers outside 0 to 255 do not keep their value.
				_guiCamStartDepth = (byte)guiCamStartDepth.getValue().getNumber();
			}

			camConfig.getChildren("camera", _cameraNodes);
		}

		_materialDictionary = new Dictionary<string, Material>();
		
		Initialise();
	}

	public static void StaticInitialise()
	{
		// Registers "camera" so config nodes with that name are built as plain Neurons.
		NeuronFactoryStore.add<Neuron>("camera");
	}

	void Initialise()
	{
		Debug.Log("Initialising GUI Rendering");

		//this is where you would create your gui camera.
		byte camCounter = 0;
		foreach(Neuron cam in _cameraNodes)
		{
			camCounter += (byte)((CreateCamera(cam)) ? 1 : 0);
		}

		//set the instance of self in the facades.
		Facades<GUIRenderFacade>.Register(this);
	}

	public void ClearMaterials()
	{
		// The next GetSharedGuiMaterial call starts a fresh cache. Materials already handed out
		// are not destroyed.
		_materialDictionary = null;
	}

	/// <summary>
	/// One material is cached per name. Later calls with the same name return it whatever texture,
	/// shader or gradient is passed.
	/// </summary>
	public Material GetSharedGuiMaterial(string materialName, Texture texture = null, string shaderName = "Custom/VertexColorUnlit", string gradientTexture = null, bool distanceFont = false)
	{
		//we are creating a single material per texture at the moment and sharing it for
		//all objects. I don't know if this is right at this stage so will need rework later on.
		
		if(materialName == null)
		{
			Debug.LogError("Material name is null!");
			return null;
		}
		
		// Rebuilds the cache after ClearMaterials.
		if(_materialDictionary == null)
		{
			_materialDictionary = new Dictionary<string, Material>();
		}
		
		if(_materialDictionary.ContainsKey(materialName))
		{
			return _materialDictionary[materialName];
		}

		Shader shader = Shader.Find(shaderName);

		// Nothing is cached when the shader is missing, so a later call with the same name tries
		// again.
		if(shader == null)
		{
			Debug.LogError("Could not find shader " + shaderName);
			return null;
		}
			
		Material material = new Material(shader);
		material.name = materialName;
		
		if(texture != null)
		{
			material.mainTexture = texture;
		}
		
		if(gradientTexture != null)
		{
			if(material.HasProperty("_GradientMap"))
			{
				Texture gtexture = null;
				if(gtexture == null)
				{
					Debug.LogError("DEV - GUIObject::GetSharedGuiMaterial Could not Load Gradient: " + gradientTexture);
				}
				else
				{
					material.SetTexture("_GradientMap", gtexture);
				}
			}
		}
		_materialDictionary[materialName] = material;
		
		return material;
	}
	
	public Camera GetCamera(string name)
	{
		// Throws KeyNotFoundException for an unknown name, so check HasCamera first.
		return _cameras[name].camera;
	}

	public bool HasCamera(string name)
	{
		return _cameras.ContainsKey(name);
	}

	public void RefreshCamera(string name)
	{
		if(!HasCamera(name))
		{
			return;
		}
		Camera cam		= GetCamera(name);
		// Half the screen height as orthographic size makes one world unit equal one pixel.
		cam.orthographicSize = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
	}

	public void Refresh()
	{
		//go through active cameras and change size
		foreach(GameObject cam in _cameras.Values)
		{
			cam.camera.orthographicSize = Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
		}
	}

	/// <summary>
	/// Adds a node under guiCameras, so later lookups see it, and builds the camera at once.
	/// </summary>
	public Neuron AddCamera(string name)
	{
		//create a new camera
		Neuron guicamRoot = getChild("guiCameras");
		Neuron camRootNode = guicamRoot.addChild("camera", name, "0");

		camRootNode.setValue("depth", 0.0f);
		// This replaces the far clip of 1 that CreateCamera sets by default.
		camRootNode.setValue("farClipPlane", 102.0f); //taken from HomeScreen::GUI_Camera
		
		CreateCamera(camRootNode);

		return camRootNode;
	}

	protected bool CreateCamera(Neuron camRootNode) // this could be a string but I'll leave it so it can be changed if necessary here.
	{
		if(camRootNode == null)
		{
			Debug.LogWarning("DEV - GUIRenderFacade::CreateCamera - the cam root node passed in is not valid, no camera will be created.");
			return false;
		}
		
		GameObject cam = new GameObject(camRootNode.getName());
		if(cam == null)
		{
			Debug.LogWarning("DEV - GUIRenderFacade::CreateCamera - a new Game object for camera was not created investigate in code. Camera:" + camRootNode.getName());
			return false;
		}
		
		Camera gCam = cam.AddComponent<Camera>();
		if(gCam == null)
		{
			Debug.LogWarning("DEV - GUIRenderFacade::CreateCamera - a new camera was not created investigate in code. Camera:" + camRootNode.getName());
			GameObject.Destroy(cam);
			return false;
		}
		
		gCam.orthographic				= true;
		gCam.orthographicSize			= Facades<GUILayoutFacade>.Instance.ScreenHeight * 0.5f;
		gCam.depth						= _guiCamStartDepth;
		// Only depth is cleared, so the GUI draws over whatever lower-depth cameras have rendered.
		gCam.clearFlags					= CameraClearFlags.Depth;
		gCam.nearClipPlane				= 0f;
		gCam.farClipPlane				= 1f;
		// Renders only the GUI layer.
		gCam.cullingMask				= 1 << LayerMask.NameToLayer("GUI");
		gCam.rect						= new Rect(0f, 0f, 1f, 1f);
		
		gCam.transform.position			= new Vector3(0.0f,0.0f,0.0f);
		
		// With the camera at z = -1, near 0 and far 1 cover world z from -1 to 0.
		cam.transform.position			= new Vector3(0.0f,0.0f,-1.0f);
		cam.layer						= LayerMask.NameToLayer("GUI");
		gCam.backgroundColor			= Color.clear;

		//to work with the 3D text meshes and the new layer it should belong to
		cam.AddComponent("DontDestroyOnLoad");
		cam.AddComponent<GUILayer>();

		Neuron param = camRootNode.tryGetChild("depth");
		if(param != null)
		{
			// The node's depth is cast to byte before being added to the base depth.
			gCam.depth		+= (byte)param.getValue().getNumber();
		}
		param = camRootNode.tryGetChild("farClipPlane");
		if(param != null)
		{
			gCam.farClipPlane = param.getValue().getNumber();
		}
		
		Neuron enabled	= camRootNode.tryGetChild(ENABLED_STRING);
		// If there is no enabled node, the camera is enabled.
		gCam.enabled	= enabled == null || enabled.Boolean;

		Debug.Log("Created camera '" + cam.name + "', enabled = " + gCam.enabled);
		// Add throws on a duplicate name, after the GameObject has already been made.
		_cameras.Add(camRootNode.getName(), cam);
		return true;
	}
}
