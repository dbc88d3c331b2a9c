/*
 * Armour base with empty virtual hooks for per-update work and melee or ranged hits.
 */
using UnityEngine;

public class Shield : Armour { 

    public virtual void updateShield() {

    }

    public virtual void onMeleeDamage(GameObject attacker, MeleeAttack meleeAttack) {

    }

    public virtual void onRangedDamage(GameObject attacker, RangedAttack rangedAttack) {
        
    }

}
