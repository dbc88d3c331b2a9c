/*
 * In Start, turns the attached camera into an orthographic camera sized to the screen and builds
 * one child quad, in screen pixels, drawn with guiMaterial.
 */
using UnityEngine;

public class GuiRender : MonoBehaviour {

	public Material	guiMaterial;
	public float depth;
	
	int[] triangles = new int[6]{
		0,1,2,2,1,3
		};

		
	void Start () {
		
	float displayWidth 	= Screen.width/2f;
	float displayHeight 	= Screen.height/2f;
	
	camera.orthographic = true;
	camera.clearFlags	= CameraClearFlags.Nothing;
	camera.nearClipPlane =  0;
	camera.farClipPlane = 1;
	// Half the screen height as orthographic size makes one world unit equal one pixel.
	camera.orthographicSize = displayHeight;
	camera.depth = depth;
	
	GameObject guiBase = new GameObject("gui_layer_000");
		
	guiBase.layer = gameObject.layer;
	
	MeshFilter  M_Filter = guiBase.AddComponent<MeshFilter>();
	MeshRenderer M_Render = guiBase.AddComponent<MeshRenderer>();
	
	M_Render.sharedMaterial = guiMaterial;
	guiMaterial.mainTexture.mipMapBias = 0.0f;
	
	guiBase.transform.parent= this.transform;
	// Puts the quad's top-left corner at the screen's top-left, offset by half a unit.
	guiBase.transform.localPosition =new Vector3(-displayWidth + .5f ,displayHeight + .5f , .5f);
	
	// build mesh
	Mesh mesh = new Mesh();
	
	M_Filter.mesh = mesh;
	
	// Corners in order: top-left, top-right, bottom-left, bottom-right; the triangles list splits
	// them into two triangles.
	Vector3[] vertices  = new Vector3[] {
			new Vector3(0, 0, 0),
			new Vector3(Screen.width,0,0),
			new Vector3(0, -Screen.height, 0),
			new Vector3(Screen.width,-Screen.height,0)
						
	};
	
	// On a 1024-pixel-wide screen tX is 2.
	float tX = Screen.width/512f;
	float tY = Screen.height/512f;
	
	
	Vector2[] uv = new Vector2[]{
			new Vector2(0,tY),
			new Vector2(tX,tY),
			new Vector2(0,0),
			new Vector2(tX,0)
	};
	
		// assign to the mesh
		mesh.vertices  = vertices;
		mesh.uv 	   = uv;
		
		mesh.triangles = triangles;
	}
}
