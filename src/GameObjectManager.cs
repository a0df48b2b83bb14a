/*
 * Scene-wide singleton that collects obstacles, soldier spawn points and home bases in Awake,
 * spawns soldiers and answers queries about them. Spawned soldiers are appended to both soldiers
 * and obstacles, so obstacle order (scene obstacles first, then soldiers in spawn order) fixes the
 * layout of the '~'-separated synchronization string. GetSyncronizationString writes that string
 * and ReadSynchronizationString consumes it field by field, so both ends need matching obstacle
 * lists in the same order. A sleep request only sets a flag, and the next FixedUpdate carries it
 * out.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class GameObjectManager : MonoBehaviour
{
	private const float TIME_TO_WAIT_AFTER_GAMEOVER = 1f;
	/// <summary>
	/// Separator between synchronization fields; a field written by GetSyncData that contains it
	/// would shift every later field when read back.
	/// </summary>
	private const char SPLIT_CHAR = '~';

	public float TimeBeforTurnEnd = 1;
	public float minTimeBeforeMatchStart = 3;
	public TextMesh ValueText;
	public MessageWindow leftMessageWindow;
	public MessageWindow rightMessageWindow;
	public Timer timer0;
	public Timer timer1;
	public Window GameOverWindow;
	public Window CoverWindow;
	public GameObject Cover;
	public Effect CollisionEffect;
	public Soldier soldierPrefab, mirroredSoldierPrefab;

	/// <summary>
	/// Spawn points split by playerIndex, where any index other than 0 goes into player 1's list.
	/// </summary>
	private List<SoldierSpawn> spawnPlacesPlayer0;
	private List<SoldierSpawn> spawnPlacesPlayer1;
	
	public List<Obstacle> obstacles { get; private set; }

	public List<Soldier> soldiers { get; private set; }

	public HomeBase[] homeBases { get; private set; }

	public static GameObjectManager Instance { get; private set; }

	/// <summary>
	/// Set by SetAllSleep and consumed once by the next FixedUpdate, which sleeps every obstacle's
	/// Rigidbody2D.
	/// </summary>
	private bool setAsleep = false;

	void Awake()
	{
		// Holds only the obstacles found in the scene at this point; InstantiateSoldiers appends
		// soldiers later.
		obstacles = new List<Obstacle>(FindObjectsOfType(typeof(Obstacle)) as Obstacle[]);

		SoldierSpawn[] soldierPlaces = FindObjectsOfType(typeof(SoldierSpawn)) as SoldierSpawn[];
		homeBases = FindObjectsOfType(typeof(HomeBase)) as HomeBase[];

		spawnPlacesPlayer0 = new List<SoldierSpawn>();
		spawnPlacesPlayer1 = new List<SoldierSpawn>();
		soldiers = new List<Soldier>();
		foreach (SoldierSpawn s in soldierPlaces)
		{
			if (s.playerIndex == 0)
				spawnPlacesPlayer0.Add(s);
			else
				spawnPlacesPlayer1.Add(s);
		}
		// Assigned after all lists exist, so code reaching the manager through Instance sees
		// initialized collections.
		Instance = this;
	}

	void OnDestroy()
	{
		// Clears the static reference only while it still points here, so a newer manager stays
		// registered.
		if (Instance == this) Instance = null;
	}

	void FixedUpdate()
	{
		if (setAsleep)
		{
			// Because the flag is cleared in finally, a failing obstacle is logged once instead of
			// being retried on every physics step.
			try
			{
				foreach (Obstacle obst in obstacles)
				{
					SetAsleep(obst.gameObject);
				}
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
			finally
			{
				setAsleep = false;
			}
		}
	}

	/// <summary>
	/// Only the first two entries of homeBases are checked, and the one whose homeBaseIndex equals
	/// index is returned; an index outside 0..1 or no match throws.
	/// </summary>
	public HomeBase GetHomeBaseOfPlayer(int index)
	{
		if (index == 0 || index == 1)
		{
			if (index == 0 && homeBases[0].homeBaseIndex == 0) return homeBases[0];
			if (index == 0 && homeBases[1].homeBaseIndex == 0) return homeBases[1];
			if (index == 1 && homeBases[0].homeBaseIndex == 1) return homeBases[0];
			if (index == 1 && homeBases[1].homeBaseIndex == 1) return homeBases[1];
			throw new Exception("Found no homebase with index " + index);
		}
		else throw new Exception("Invalid homebase index " + index);
	}

	/// <summary>
	/// Spawns soldiersPerTeam soldiers at the player's spawn points in list order, so that list
	/// needs at least that many entries. Each soldier takes the spawn's x and y but the prefab's z
	/// and rotation, and player 1 uses the mirrored prefab.
	/// </summary>
	public void InstantiateSoldiers(int playerIndex, int soldiersPerTeam)
	{
		List<SoldierSpawn> spawns = null;
		if (playerIndex == 0)
			spawns = spawnPlacesPlayer0;
		else
			spawns = spawnPlacesPlayer1;
		
		for (int j = 0; j < soldiersPerTeam; j++)
		{
			Soldier sol = null;
			if (playerIndex == 1)
			{
				Vector3 pos = new Vector3(spawns[j].transform.position.x, spawns[j].transform.position.y, mirroredSoldierPrefab.transform.position.z);
				sol = Instantiate(mirroredSoldierPrefab, pos, mirroredSoldierPrefab.transform.rotation) as Soldier;
			}
			else
			{
				Vector3 pos = new Vector3(spawns[j].transform.position.x, spawns[j].transform.position.y, soldierPrefab.transform.position.z);
				sol = Instantiate(soldierPrefab, pos, soldierPrefab.transform.rotation) as Soldier;
			}
			sol.soldierOwner = playerIndex;
			// The index is the position in the shared soldiers list, so if player 0 spawns 3
			// soldiers, player 1's first soldier gets index 3; ExecuteShot-style callers index
			// soldiers with it.
			sol.soldierIndex = soldiers.Count;
			soldiers.Add(sol);
			// Registered as an obstacle too, so soldiers take part in sleep checks and
			// synchronization.
			obstacles.Add(sol);
		}
	}

	public void SetPlayersSoldiersReady(bool ready, int playerIndex)
	{
		foreach (Soldier s in soldiers)
		{
			if (s.soldierOwner == playerIndex)
				s.SetReady(ready);
		}
	}

	public int CountAliveSoldiers(int playerIndex)
	{
		int ctr = 0;
		foreach (Soldier s in soldiers)
		{
			// Skips entries that compare equal to null, such as soldiers whose objects were
			// destroyed.
			if (s != null)
			{
				if (s.soldierOwner == playerIndex && s.IsAlive())
					ctr++;
			}
		}
		return ctr;
	}

	/// <summary>
	/// Layout is points of player 0, points of player 1, gems of player 0, gems of player 1, then
	/// each obstacle's fields in obstacle order; every field is followed by '~', for example
	/// "5~3~2~0~" before the obstacle data.
	/// </summary>
	public string GetSyncronizationString()
	{
		StringBuilder sb = new StringBuilder();

		sb.Append(OnlineGameLogic.GetPlayersPoints(0));
		sb.Append(SPLIT_CHAR);
		sb.Append(OnlineGameLogic.GetPlayersPoints(1));
		sb.Append(SPLIT_CHAR);
		sb.Append(OnlineGameLogic.GetPlayersGems(0));
		sb.Append(SPLIT_CHAR);
		sb.Append(OnlineGameLogic.GetPlayersGems(1));
		sb.Append(SPLIT_CHAR);

		for (int i = 0; i < obstacles.Count; i++)
		{
			List<string> syncs = obstacles[i].GetSyncData();
			foreach (string str in syncs)
			{
				sb.Append(str);
				sb.Append(SPLIT_CHAR);
			}
		}
		return sb.ToString();
	}

	/// <summary>
	/// The first four fields are parsed with int.Parse, which throws on non-numeric text; after
	/// that each obstacle reads its own fields from currentIndex and returns the index just past
	/// them.
	/// </summary>
	public void ReadSynchronizationString(string s)
	{
		List<string> rawData = new List<string>(s.Split(SPLIT_CHAR));
		OnlineGameLogic.SetPlayersPoints(0, int.Parse(rawData[0]));
		OnlineGameLogic.SetPlayersPoints(1, int.Parse(rawData[1]));
		OnlineGameLogic.SetPlayersGems(0, int.Parse(rawData[2]));
		OnlineGameLogic.SetPlayersGems(1, int.Parse(rawData[3]));

		int i = 0;
		int currentIndex = 4;
		for (; i < obstacles.Count; i++)
		{
			currentIndex = obstacles[i].ReadSyncData(rawData, currentIndex);
			// Bodies are slept here at once and again on the next FixedUpdate through SetAllSleep.
			if (obstacles[i].GetComponent<Rigidbody2D>())
				obstacles[i].GetComponent<Rigidbody2D>().Sleep();
		}
		SetAllSleep();
	}

	public void SetAllSleep()
	{
		setAsleep = true;
	}

	/// <summary>
	/// Reports whether physics has settled: one awake, alive obstacle makes it false, and an empty
	/// list gives true.
	/// </summary>
	public bool AreAllAsleep()
	{
		foreach (Obstacle o in obstacles)
		{
			// Dead obstacles are ignored, so they never hold up the end of a turn, and so are destroyed
			// ones (knights that KillKnightsOnCollision removed). Every obstacle must have a Rigidbody2D.
			if (o != null && !o.GetComponent<Rigidbody2D>().IsSleeping())
			{
				if (o.IsAlive())
				{
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Applies the same awake-and-alive test as AreAllAsleep but collects every match instead of
	/// stopping at the first.
	/// </summary>
	public List<Obstacle> GetAwakeObstacles()
	{
		List<Obstacle> result = new List<Obstacle>();
		foreach (Obstacle o in obstacles)
		{
			if (!o.GetComponent<Rigidbody2D>().IsSleeping())
			{
				if (o.IsAlive())
				{
					result.Add(o);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Logs the name and position of each obstacle the sleep check would still wait on.
	/// </summary>
	public void PrintAllWake()
	{
		foreach (Obstacle o in obstacles)
		{
			if (!o.GetComponent<Rigidbody2D>().IsSleeping())
			{
				if (o.IsAlive())
				{
					Debug.Log(o.name + " at " + o.transform.position);
				}
			}
		}
	}

	/// <summary>
	/// Assigns mat to the object's own renderer and to every Renderer that GetComponentsInChildren
	/// returns.
	/// </summary>
	public static void SetMaterialRecursivly(GameObject o, Material mat)
	{
		if (o.renderer != null)
		{
			o.renderer.material = mat;
		}

		Renderer[] renderers = o.GetComponentsInChildren<Renderer>();
		foreach (Renderer r in renderers)
		{
			r.material = mat;
		}
	}

	/// <summary>
	/// Objects without a Rigidbody2D are left as they are.
	/// </summary>
	public static void SetAsleep(GameObject go)
	{
		if (go.GetComponent<Rigidbody2D>())
			go.GetComponent<Rigidbody2D>().Sleep();
	}

	/// <summary>
	/// Stores the two coin counts in GameLogic's static point fields.
	/// </summary>
	public void SetCoins(int playerCoins, int enemyCoins)
	{
		GameLogic.PlayerPoints = playerCoins;
		GameLogic.EnemyPoints = enemyCoins;
	}

	/// <summary>
	/// Builds a new list of the player's soldiers in spawn order on every call.
	/// </summary>
	public List<Soldier> GetPlayerSoldiers(int playerIndex)
	{
		List<Soldier> result = new List<Soldier>();
		foreach (Soldier s in soldiers)
		{
			if (s.soldierOwner == playerIndex)
				result.Add(s);
		}
		return result;
	}
}
