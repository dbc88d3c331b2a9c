/*
 * Logs the completed achievement's name, read from the message's achievementName child, in debug
 * builds only.
 */
using UnityEngine;
using DeepThought;
public class AchievementNotification : MonoBehaviour {
    
    void Start () {
    }
    
    public void OnAchievementComplete(Neuron achievementMessage)
    {
        if(Debug.isDebugBuild)
        {
            Debug.Log("Achievement " + achievementMessage.getChild("achievementName").Text + " Completed");
        }
        
    }
}
