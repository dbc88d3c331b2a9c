using UnityEngine;
using System.Collections;

public class ManagedSelfDestroy : MonoBehaviour
{
		public float delay;
		
		//Self Destruction clock
		void OnEnable()
		{
				// Runs on every enable, so a pooled object gets a fresh timer each time it is
				// reused.
				StartCoroutine( WaitForDestroy() );
		}
	
		//Actual Self Destruction clock
		IEnumerator WaitForDestroy()
		{
				yield return new WaitForSeconds( delay );
				// Handed back through PrefabSpawner rather than Object.Destroy.
				PrefabSpawner.Destroy( gameObject );
		}
}
