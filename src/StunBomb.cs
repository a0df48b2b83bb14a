/*
 * Weapon that deals no damage but sets a hit soldier's SkipTurns to stunTimeInRounds, leaving
 * non-soldier targets unaffected.
 */
using UnityEngine;

public class StunBomb : Weapon {

    public int stunTimeInRounds = 1;

    public override void Use(Soldier usingSoldier, Obstacle otherObstacle) {
        if (otherObstacle is Soldier) {
            ((Soldier)otherObstacle).SkipTurns = stunTimeInRounds;
        }
    }

    public override string EffectValueText() {
        return "0";
    }
}
