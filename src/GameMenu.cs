/*
 * Gives access to the single GameMenu component, finding it lazily by type search. At startup it
 * also disables every Light among its children.
 */
using UnityEngine;

public class GameMenu : MonoBehaviour
{
    public static GameMenu Instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }
            
            _instance = FindObjectOfType(typeof(GameMenu)) as GameMenu;
            return _instance;
        }
    }
    
    // Use this for initialization
    private void Start()
    {
        // Start always replaces the cached instance with this one, even if an earlier lookup found
        // another.
        _instance = this;
        Light[] lights = gameObject.GetComponentsInChildren<Light>();
        foreach (Light light in lights)
        {
            light.enabled = false;
        }
    }
    
    private static GameMenu _instance;
}
