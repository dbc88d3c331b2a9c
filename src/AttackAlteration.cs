/*
 * Boosts a ranged or melee attack in place and returns the same object. Each float field is a
 * fraction of the attack's own value: new = old + fraction × old. For example, rangedAttackDamage
 * 0.25 raises primaryDamage from 40 to 50. rangedSubProjectiles adds a whole count instead, and
 * special effects are merged by type through applySpecialBoosts.
 */
using UnityEngine;

[System.Serializable]
public class AttackAlteration {
    public SpecialEffect[] specialEffects;
    public float rangedAttackDamage, rangedAttackRateOfFire, rangedAttackRadius, rangedAttackRange, rangedAttackProjectileSpeed;
    public int rangedSubProjectiles;
    public float meleeAttackDamage, meleeAttackRateOfFire, meleeAttackRadius, meleeAttackArc;

    /// <summary>
    /// Leaves specialEffects as an empty array, so applySpecialBoosts can iterate without a null
    /// check.
    /// </summary>
    public AttackAlteration() {
        if (specialEffects == null) {
            specialEffects = new SpecialEffect[0];
        }
    }
    public RangedAttack applyRangedBoosts(RangedAttack rangedAttack) {
        rangedAttack.primaryDamage += rangedAttackDamage * rangedAttack.primaryDamage;
        rangedAttack.secondaryDamage += rangedAttackDamage * rangedAttack.secondaryDamage;
        rangedAttack.rateOfFire += rangedAttackRateOfFire * rangedAttack.rateOfFire;
        rangedAttack.primaryDamageRadius += rangedAttackRadius * rangedAttack.primaryDamageRadius;
        rangedAttack.secondaryDamageRadius += rangedAttackRadius * rangedAttack.secondaryDamageRadius;
        rangedAttack.range += rangedAttackRange * rangedAttack.range;
        rangedAttack.numberOfSubProjectiles += rangedSubProjectiles;

        // Arc projectiles keep their speed unchanged.
        if (rangedAttack.locomotion != ERangedAttackLocomotion.ARC) {
            rangedAttack.projectileSpeed += rangedAttackProjectileSpeed * rangedAttack.projectileSpeed;
        }

        rangedAttack.specialEffects = applySpecialBoosts(rangedAttack.specialEffects);

        // Recurses into sub-projectiles, so nested ones get the same boosts, including the added
        // sub-projectile count.
        if (rangedAttack.subProjectiles != null && rangedAttack.subProjectiles.Length > 0) {
            foreach (RangedAttack sub in rangedAttack.subProjectiles) {
                applyRangedBoosts(sub);
            }
        }

        return rangedAttack;
    }

    public MeleeAttack applyMeleeBoosts(MeleeAttack meleeAttack) {
        meleeAttack.primaryDamage += meleeAttackDamage * meleeAttack.primaryDamage;
        meleeAttack.secondaryDamage += meleeAttackDamage * meleeAttack.secondaryDamage;
        meleeAttack.rateOfFire += meleeAttackRateOfFire * meleeAttack.rateOfFire;
        meleeAttack.primaryDamageRadius += meleeAttackRadius * meleeAttack.primaryDamageRadius;
        meleeAttack.secondaryDamageRadius += meleeAttackRadius * meleeAttack.secondaryDamageRadius;
        meleeAttack.primaryDamageArc += meleeAttackArc * meleeAttack.primaryDamageArc;
        meleeAttack.secondaryDamageArc += meleeAttackArc * meleeAttack.secondaryDamageArc;
        meleeAttack.specialEffects = applySpecialBoosts(meleeAttack.specialEffects);

        return meleeAttack;
    }

    /// <summary>
    /// Adds a boost's chance to the first native effect of the same type, changing that effect in
    /// place. Otherwise, with a positive chance, it puts a clone in front. For example, native
    /// [Fire 0.1] with boosts [Fire 0.05, Ice 0.2] gives [Ice 0.2, Fire 0.15]. nativeSpecials must
    /// not be null.
    /// </summary>
    private SpecialEffect[] applySpecialBoosts(SpecialEffect[] nativeSpecials) {
        
        if (specialEffects != null) {
            foreach (SpecialEffect typeEffectBoost in specialEffects) {

                bool hasUpdated = false;
                foreach (SpecialEffect typeEffect in nativeSpecials) {
                    if (typeEffect.specialType == typeEffectBoost.specialType) {
                            hasUpdated = true;
                        typeEffect.decimalChance += typeEffectBoost.decimalChance;
                        break;
                    }
                }

                if (!hasUpdated && typeEffectBoost.decimalChance > 0) {
                    SpecialEffect[] previousEffects = nativeSpecials;
                    nativeSpecials = new SpecialEffect[ previousEffects.Length + 1 ];
                    nativeSpecials[0] = typeEffectBoost.clone();

                    for (int j = 1; j < nativeSpecials.Length; j++) {
                        nativeSpecials[j] = previousEffects[ j - 1 ];
                    }
                }
            }
        }

        return nativeSpecials;
    }



    public float getOffenceScore() {
        return 0f;
    }
}
