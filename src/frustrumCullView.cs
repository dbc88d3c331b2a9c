using UnityEngine;
using System.Collections.Generic;

public class frustrumCullView : MonoBehaviour {
	
	private Camera		cam;
	private Plane[]		planes;
	private Vector3		camPos;
	private Quaternion	camRot;
	private MeshRenderer[] allMRs;
	private List<MeshRenderer> filteredMRs;
	private List<MeshRenderer> inViewMRs;
	
	void Start () {
		
        cam = Camera.main;
		camPos = cam.transform.position;
		camRot = cam.transform.rotation;
		// Planes are cached and rebuilt only when the camera moves or turns.
		planes = GeometryUtility.CalculateFrustumPlanes(cam);
	}
	
	// Update is called once per frame
	void Update () {
		
		/* no need to run this unless camera has moved */
		if(camPos != cam.transform.position || camRot != cam.transform.rotation){
			planes = GeometryUtility.CalculateFrustumPlanes(cam);
			camPos = cam.transform.position; 
			camRot = cam.transform.rotation;
		}
			
		/* find all MRS each update in the scene then cache the ones in the "world" layer */
		findAllMRs();
		
		/* for each of these that are cached, if they are in view then add them to the list to enable, 
		   otherwise disable themselves. */
		for (int i=0; i<filteredMRs.Count; i++){
				// Renderers out of view are disabled in this pass. Renderers in view are enabled
				// in the next.
				if(GeometryUtility.TestPlanesAABB(planes, filteredMRs[i].renderer.bounds)){
					inViewMRs.Add(filteredMRs[i]);
				}else{
					filteredMRs[i].renderer.enabled = false;
				}
		}
		
		/*for each of these that are cached, if they are in view then enable the mesh renderer*/
		for(int i=0; i<inViewMRs.Count; i++){
			inViewMRs[i].renderer.enabled = true;
		}
	}
	
	
	/*this is called every update to find the objects currently in the scene */
	void findAllMRs() {
		inViewMRs = new List<MeshRenderer>();
		// Searches the whole scene every frame. FindObjectsOfType returns active objects only.
		allMRs = FindObjectsOfType( typeof(MeshRenderer) ) as MeshRenderer[];
		filteredMRs = new List<MeshRenderer>();
		for(int i=0; i<allMRs.Length; i++){
			// Only renderers on layer 0 are culled.
			if(allMRs[i].gameObject.layer == 0){
				filteredMRs.Add(allMRs[i]);
					}
				}
			}
		}
