using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Chooses the soldiers for a single-player match: the first living soldiers, as many as a team has.
/// </summary>
public class TeamSelectorWindow : Window {

	public List<int> GetChosenSoldiers()
	{
		List<int> alive = Soldier.GetAliveSoldiersIndexes();
		int count = Mathf.Min(alive.Count, GameLogic.GetNumSoldiersPerTeam());
		return alive.GetRange(0, count);
	}
}
