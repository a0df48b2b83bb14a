/*
 * Offers a reset for a soldier that is dead and whose slot is unlocked. Init shows the button only
 * in that case. Click disables it, and after 0.2 seconds hides it and resets the soldier.
 */
using System.Collections;
using UnityEngine;

public class ResetSoldierButton : Button
{
    public Soldier soldier;

    public void Init()
    {
        bool unlocked = true;

        // Slot n needs level n+1 unlocked, e.g. slot 3 needs LocalSingleplayerScene4; slot 0 and
        // any other value count as unlocked.
        switch (soldier.slot)
        {
            case 1:
                unlocked = LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene2);
                break;
            case 2:
                unlocked = LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene3);
                break;
            case 3:
                unlocked = LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene4);
                break;
            case 4:
                unlocked = LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene5);
                break;
            case 5:
                unlocked = LocalPlayer.IsLevelUnlocked(SceneID.LocalSingleplayerScene6);
                break;
        }
        
        gameObject.SetActive(!soldier.IsAlive() && unlocked);
    }

    public override void Click()
    {
        // Disabled at once, so clicks during the delay start no second coroutine.
        Clickable = false;

        StartCoroutine(ResetSoldier());
    }

    IEnumerator ResetSoldier()
    {
        yield return new WaitForSeconds(0.2f);

        gameObject.SetActive(false);
        soldier.Reset();
    }
}
