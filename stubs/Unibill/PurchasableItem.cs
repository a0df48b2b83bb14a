// Stand-in for the Unibill billing plugin: one product of the store (Unibiller.AllPurchasableItems).

public class PurchasableItem
{
    public string Id { get; private set; }

    internal PurchasableItem(string id)
    {
        Id = id;
    }

    public override string ToString()
    {
        return Id;
    }
}
