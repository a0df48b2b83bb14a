/*
 * Chooses and fires one shot for player 1. Shooters are its living soldiers with no turns to skip,
 * and targets are player 0's living soldiers plus home bases with index 0. Each shooter keeps its
 * nearest target that is not blocked on the AI obstacle layer. The shooter with the nearest such
 * target fires through the camera callback, and the turn passes instead when nobody can shoot or
 * the shot setup throws.
 */
using UnityEngine;
using System.Collections.Generic;

public class AI : MonoBehaviour {
    public const string AI_OBSTACLE_LAYER_NAME = "AIObstacle";

    public static void AIShot()
    {
        // The list is a copy, so removals here leave the manager's list alone. Walking backwards
        // keeps the indexes of unvisited entries valid while removing.
        List<Soldier> shootableSoldiers = new List<Soldier>(GameObjectManager.Instance.GetPlayerSoldiers(1));
        int ssCount = shootableSoldiers.Count - 1;
        for (int i = ssCount; i >= 0; i--)
        {
            if (shootableSoldiers[i].SkipTurns > 0 || !shootableSoldiers[i].IsAlive()) shootableSoldiers.Remove(shootableSoldiers[i]);
        }

        if (shootableSoldiers.Count == 0) {
            GameLogic.Instance.ChangeTurn();
            return;
        }

        float[] closestDistances = new float[shootableSoldiers.Count];
        Obstacle[] closestTargets = new Obstacle[shootableSoldiers.Count];

        List<Obstacle> ennemies = new List<Obstacle>();
        foreach (Soldier s in GameObjectManager.Instance.GetPlayerSoldiers(0)) {
            if (s.IsAlive()) ennemies.Add(s);
        }
        foreach (HomeBase s in GameObjectManager.Instance.homeBases) {
            if(s.homeBaseIndex == 0) ennemies.Add(s);
        }

        float soldierRadius = ((CircleCollider2D)shootableSoldiers[0].collider2D).radius;
        for (int i = 0; i < shootableSoldiers.Count; i++) {
            float minDist = Mathf.Infinity;

            foreach (Obstacle ennemy in ennemies) {
                // Compute target position
                Bounds currentSoldierBounds = shootableSoldiers [i].collider2D.bounds;
                Vector2 soldierPosition = currentSoldierBounds.center;
                // The start point moves from the shooter's bounds centre toward the target by the
                // radius plus 0.01, so the ray begins just outside the shooter's own circle.
                soldierPosition += ((Vector2) ennemy.transform.position - (Vector2) shootableSoldiers [i].transform.position).normalized * (float)(soldierRadius + 0.01);
                Vector2 direction = (Vector2) ennemy.transform.position - soldierPosition;

                //Perform raycasting on the AI obstacle layer only
                RaycastHit2D hit = new RaycastHit2D();
                hit = Physics2D.Raycast (soldierPosition, direction, Mathf.Infinity, LayerMask.GetMask (AI_OBSTACLE_LAYER_NAME));

                // The target is skipped when the first hit is an Obstacle whose BlockAI returns
                // true, or a collider with no Obstacle component. No hit at all, or a non-blocking
                // Obstacle, leaves the target eligible.
                if ((hit
                        && hit.collider 
                        && hit.collider.GetComponent<Obstacle>() 
                        && hit.collider.GetComponent<Obstacle>().BlockAI()
                    )
                    || (hit.collider && !hit.collider.GetComponent<Obstacle>())
                ) {
                    continue;
                }

                if((ennemy.transform.position - shootableSoldiers[i].transform.position).magnitude < minDist) {
                    minDist = (ennemy.transform.position - shootableSoldiers[i].transform.position).magnitude;
                    closestTargets[i] = ennemy;
                }
            } 
            closestDistances[i] = minDist;
        }
        // Loop to find min
        int index = 0;
        // Ties keep the earlier index. If every distance is Infinity, index stays 0 with a null
        // target, so reading ennemy.transform below throws and the catch passes the turn.
        for (int i = 1; i < closestDistances.Length; i++) {
            if (closestDistances[i] < closestDistances[index]) {
                index = i;
            }
        }

		try {
	        Soldier shootingSoldier = shootableSoldiers[index];
	        Obstacle ennemy = closestTargets[index];
	        float power = 10000f;
	        Vector2 forceV = new Vector2();
	        forceV = ennemy.transform.position - shootingSoldier.transform.position;
	        // Adds lift before normalising: y grows by 30% of its absolute value, or becomes 0.3
	        // when zero. For example, (4, -2) becomes (4, -1.4), and (5, 0) becomes (5, 0.3).
	        forceV.y = forceV.y + (forceV.y != 0 ? Mathf.Abs (forceV.y) * 0.3f : 0.3f);
	        forceV.Normalize ();
	        //If boots, accelerate the ball
	        if (shootingSoldier.Boots) {
	            forceV *= shootingSoldier.Boots.ComputeSpeedAfterBonus(power);
	        }else {
	            forceV *= power;
	        }
	        MatchCamera.Instance.MoveToPosition(shootingSoldier.transform.position, delegate {
	            GameLogic.Instance.ExecuteShot (forceV, shootingSoldier.soldierIndex);
	        }, shootingSoldier, true);
		}catch(System.Exception) {
			GameLogic.Instance.ChangeTurn ();
		}

    }
}
