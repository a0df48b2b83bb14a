/*
 * A collectable that gives a soldier its item. Collectable.Start calls Initialize, which attaches
 * the object from Item.LoadPrefab as a centred child icon and puts this object to sleep through
 * GameObjectManager. Collect then sets the item's category and label on the soldier.
 */
using UnityEngine;


public class CollectableItem : Collectable
{
    public Item item;

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "chest.png", false);
    }

    public override void Collect(Soldier collector)
    {
        collector.SetItem(item.category, item.Label);
    }

    protected override void Initialize()
    {
        LoadIcon();
        GameObjectManager.SetAsleep(gameObject);
    }

    protected void LoadIcon()
    {
        GameObject icon = Item.LoadPrefab(item.category, item.Label);
        icon.transform.parent = transform;
        icon.transform.localPosition = new Vector3();
        icon.transform.localScale = new Vector3(1, 1, 1);
        // Zeroes the icon's first child as well, so both the icon and its visual sit on the
        // collectable's position.
        icon.transform.GetChild(0).transform.localPosition = new Vector3(0, 0, 0);
        // The item field now points at the loaded icon's Item, which later Collect calls read.
        item = icon.GetComponent<Item>();
    }
}
