using UnityEngine;
using System;

/// <summary>
/// The gem store: starts the billing service, buys gem packs through it and pays out the gems of completed
/// purchases.
/// </summary>
public class UnibillManager : MonoBehaviour {

	public static UnibillManager Instance {get; private set;}

	public static event Action<int> OnReceivedCoins;

	// Gems per pack, by the index of the billing service's items.
	public int[] coinsPerItem = new int[] {100, 550, 1200};
	public bool showDebugLog = true;

	private static bool ready;
	private static bool initialised;
	private int[] completedPurchases = new int[3];

	void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
			DontDestroyOnLoad(gameObject);
			Unibiller.onBillerReady += BillerReady;
			Unibiller.onPurchaseComplete += PurchaseComplete;
		}
		else
		{
			Destroy(gameObject);
		}
	}

	void Start()
	{
		if (Instance == this && LocalPlayer.ExistsPlayerData)
		{
			Init();
		}
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Unibiller.onBillerReady -= BillerReady;
			Unibiller.onPurchaseComplete -= PurchaseComplete;
			Instance = null;
		}
	}

	public static bool IsReady()
	{
		return ready;
	}

	/// <summary>
	/// A new player starts the store with no purchases waiting.
	/// </summary>
	public void CreatePlayer()
	{
		completedPurchases = new int[completedPurchases.Length];
		Init();
	}

	private void Init()
	{
		if (!initialised)
		{
			initialised = true;
			Unibiller.Initialise();
		}
	}

	private void BillerReady(UnibillState state)
	{
		ready = state != UnibillState.CRITICAL_ERROR;
		if (showDebugLog) Debug.Log("UnibillManager: billing ready=" + ready + " (" + state + ")");
	}

	public void StartUnibillShop(int itemIndex)
	{
		if (showDebugLog) Debug.Log("UnibillManager.StartUnibillShop(" + itemIndex + ")");
		Unibiller.initiatePurchase(Unibiller.AllPurchasableItems[itemIndex]);
	}

	private void PurchaseComplete(PurchasableItem item)
	{
		int itemIndex = Array.IndexOf(Unibiller.AllPurchasableItems, item);
		if (showDebugLog) Debug.Log("UnibillManager: purchase of " + item + " complete");
		completedPurchases[itemIndex]++;
	}

	/// <summary>
	/// Pays the gems of every completed purchase not paid out yet.
	/// </summary>
	public void GetCoinsFromUnibill()
	{
		for (int i = 0; i < completedPurchases.Length; i++)
		{
			if (completedPurchases[i] > 0)
			{
				int coins = completedPurchases[i] * coinsPerItem[i];
				LocalPlayer.AddUnibillPayment(i, completedPurchases[i]);
				completedPurchases[i] = 0;
				LocalPlayer.Coins += coins;
				if (OnReceivedCoins != null)
				{
					OnReceivedCoins(coins);
				}
			}
		}
	}

	/// <summary>
	/// The full game is unlocked only for a player who has paid for a purchase.
	/// </summary>
	public void UnlockGame()
	{
		for (int i = 0; i < completedPurchases.Length; i++)
		{
			if (LocalPlayer.GetUnibillPayments(i) > 0)
			{
				LocalPlayer.HasUnlockedFullGame = true;
			}
		}
	}
}
