// Stand-in for the Unibill billing plugin: one product of the store (Unibiller.AllPurchasableItems).

public class PurchasableItem
{
    public string Id { get; private set; }
    public string name { get; private set; }

    internal PurchasableItem(string id, string name)
    {
        Id = id;
        this.name = name;
    }

    public override string ToString()
    {
        return Id;
    }
}
