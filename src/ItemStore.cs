using UnityEngine;

public class ItemStore : MonoBehaviour 
{
    public Effect GotCoinsEffect;
    /// <summary>
    /// Static selection state is shared by every ItemStore instance and keeps its value across
    /// scenes.
    /// </summary>
    public static int chosenSoldierSlot = 0;
    public static ItemCategory chosenItemCategory;
    public static ItemLabels chosenItemLabel;
	public static Soldier chosenSoldier;
	
    private static string[] names;

    private void Start()
    {
        UnibillManager.OnReceivedCoins += PlayGotCoinsEffect;
    }

    private void OnDestroy()
    {
        UnibillManager.OnReceivedCoins -= PlayGotCoinsEffect;
    }

    /// <summary>
    /// Gets a value indicating whether this instance is using Unibill.
    /// </summary>
    /// <value><c>true</c> if this instance is using Unibill; otherwise, <c>false</c>.</value>
    public static bool UseUnibill()
    {
        return true;
    }

    public static bool UsePayvault()
    {
        return false;
    }

    public static bool IsReady()
    {
        return UnibillManager.IsReady();
    }

    public static void StartOnlineShop(int itemIndex)
    {
        UnibillManager.Instance.StartUnibillShop(itemIndex);
    }

    public static void UnlockGame()
    {
        UnibillManager.Instance.UnlockGame();
    }

    public static void GetCoinsFromShops()
    {
        UnibillManager.Instance.GetCoinsFromUnibill();
    }

    /// <summary>
    /// Returns a random name from the NAMES resource that is not in forbiddenNames, or an empty
    /// string if none is left.
    /// </summary>
    public static string GetNewSoldierName(System.Collections.Generic.LinkedList<string> forbiddenNames)
    {
        // try to load the name file
        if (names == null)
        {
            TextAsset textFile = Resources.Load("NAMES") as TextAsset;
            // The file is split on '\n' only, so lines ending in "\r\n" keep the '\r' and never
            // equal a forbidden name that lacks it.
            names = textFile.text.Split('\n');
        }

        // create huge a list with all names
        System.Collections.Generic.LinkedList<string> namesList = new System.Collections.Generic.LinkedList<string>(names);

        // remove all names that are already exist
        foreach (string name in forbiddenNames)
            namesList.Remove(name);
        
        // if there's an entry left, use it
        if (namesList.Count > 0)
        {
            // Drops i random leading entries; for example, with 10 names and i = 3, the 4th
            // remaining name is returned.
            for (int i = Random.Range(0, namesList.Count); i > 0; i--)
            {
                namesList.RemoveFirst();
            }

            return namesList.First.Value;
        }
        // else use no name (empty string)
        else
            return string.Empty;
    }

    private void PlayGotCoinsEffect(int amount)
    {
        GotCoinsEffect.Instantiate(transform);
    }
}
