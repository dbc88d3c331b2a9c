/*
 * Holds one bone that Actor turns toward targets: the object to rotate, the Euler offset applied
 * after pointing it, and how fast it turns. Actor.updateAiming stores the rest pose in
 * lastRotation; assigning projectileSpawnPoint recomputes offsetToForward.
 */
using System;
using UnityEngine;

[System.Serializable]
public class AimingPart {
    public GameObject aimingPart;
    public Vector3 offsetToForward;
    public float aimingSpeed = 1f;
    public GameObject _projectileSpawnPoint;
    [NonSerialized]
    public Quaternion currentRotation;
    [NonSerialized]
    public Vector3 initialRotation;
    [NonSerialized]
    public Quaternion lastRotation = Quaternion.identity;

    public AimingPart(GameObject aimingPart, Vector3 offsetToForward, float aimingSpeed) {
        this.aimingPart = aimingPart;
        this.offsetToForward = offsetToForward;
        this.aimingSpeed = aimingSpeed;
        initialRotation = aimingPart.transform.eulerAngles;
    }

    /// <summary>
    /// With the part briefly at initialRotation, takes the rotation from the spawn point's forward
    /// to the part's forward and stores it as offsetToForward, then restores the part's pose and
    /// removes the temporary gyro.
    /// </summary>
    public GameObject projectileSpawnPoint {
        get { return _projectileSpawnPoint; }
        set {
            _projectileSpawnPoint = value;

            Vector3 storedEulerAngles = aimingPart.transform.eulerAngles;
            aimingPart.transform.eulerAngles = initialRotation;

            Transform tempTargetingGyro = new GameObject().transform;
            tempTargetingGyro.parent = aimingPart.transform.parent;
            tempTargetingGyro.position = aimingPart.transform.position;
            tempTargetingGyro.rotation = _projectileSpawnPoint.transform.rotation;

            Quaternion frToRotation = Quaternion.FromToRotation(tempTargetingGyro.forward, aimingPart.transform.forward);
            offsetToForward = frToRotation.eulerAngles;

            aimingPart.transform.eulerAngles = storedEulerAngles;
            if(Application.isPlaying) {
                GameObject.Destroy(tempTargetingGyro.gameObject);
            } else {
                GameObject.DestroyImmediate(tempTargetingGyro.gameObject);
            }
        }
    }
}
