/*
 * A Shield that carries an aura effect and radius, default 3 units, and overrides the per-update
 * shield hook.
 */
using UnityEngine;

public class AuraShield : Shield {

    public SpecialEffect auraType;
    public float auraRadius = 3f;

    public override void updateShield() {
        GameObject[] targets = new GameObject[ 0 ];

        foreach (GameObject target in targets) {
            if (Vector3.Distance(this.transform.position, target.transform.position) > auraRadius) {
                continue;
            }
        }
    }
}
