/*
 * A button whose click does nothing, visible only while any attached Soldier is alive.
 */
using UnityEngine;

public class EmptyButton : Button
{
	public override void Click()
	{
	}

    public override bool IsVisible()
    {
        Soldier soldier = this.GetComponent<Soldier>();
        return base.IsVisible() && (soldier == null || soldier.IsAlive());
    }
}
