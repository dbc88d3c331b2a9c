/*
 * Rates defence as health/10 plus, per resistance, that base times 0.2 times its chance, plus
 * speed: health 200, one 0.5 resistance, speed 3 gives 25.
 */
using UnityEngine;

[System.Serializable]
public class DefenseProperties {
    public SpecialEffect[] specialResistances;
    public int health;
    public float speed, speedDecimal;

    public float getDefenseScore() {
        float score = health / 10f;

        float totalScore = score;

        if (specialResistances != null) {
            foreach (SpecialEffect specialResistance in specialResistances) {
                totalScore += score * 0.2f * specialResistance.decimalChance;
            }
        }

        totalScore += speed;

        return totalScore;
    }

}
