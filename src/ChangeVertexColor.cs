using UnityEngine;

public class ChangeVertexColor : MonoBehaviour {
	/// <summary>
	/// Set by the first Apply, so a later call returns at once; forceApply clears it to apply again.
	/// </summary>
	bool inited;
	// Use this for initialization
	void Awake() {
		Apply();
	}
	
	// Update is called once per frame
	void Update() {
		if(forceApply)
		{
			forceApply = false;
			inited = false;
			Apply();
		}
	}	
			
	public	bool	forceApply = false;
	public	Color	newColor = Color.white;
	
	public void Apply()
	{
		if(inited)
		{
			return;
		}
		inited = true;
		
		MeshFilter mf = GetComponent<MeshFilter>();
		if (mf)
		{
			// mf.mesh is this filter's own mesh instance, so the shared asset is left unchanged.
			Color[] colors = mf.mesh.colors;
			// A mesh with no colours gets one colour slot per vertex.
			if(colors.Length == 0)
			{
				colors = new Color[mf.mesh.vertices.Length];
			}
			for(int i = 0; i < colors.Length; i++)
			{
				colors[i] = newColor;
			}
			mf.mesh.colors = colors;
			return;
		}
		SkinnedMeshRenderer smr = GetComponent<SkinnedMeshRenderer>();
		if (smr)
		{
			// A copy is built so other renderers using the shared mesh keep their colours.
			Mesh		cloned = new Mesh();
			cloned.vertices = smr.sharedMesh.vertices;
			cloned.normals = smr.sharedMesh.normals;
			cloned.tangents = smr.sharedMesh.tangents;
			cloned.uv = smr.sharedMesh.uv;
			cloned.uv1 = smr.sharedMesh.uv1;
			cloned.uv2 = smr.sharedMesh.uv2;
			cloned.triangles = smr.sharedMesh.triangles;
			cloned.bindposes = smr.sharedMesh.bindposes;
			cloned.boneWeights = smr.sharedMesh.boneWeights;
			
			Color[] colors = smr.sharedMesh.colors;
			if(colors.Length == 0)
			{
				colors = new Color[smr.sharedMesh.vertices.Length];
			}
			for(int i = 0; i < colors.Length; i++)
			{
				colors[i] = newColor;
			}
			cloned.colors = colors;
			smr.sharedMesh = cloned;
		}
	}
}
