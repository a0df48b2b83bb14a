/*
 * Shows this button only for a soldier whose slot is still locked, and then disables the soldier's
 * Button component, if it has one. Slot n is unlocked with level n+1, e.g. slot 2 with
 * LocalSingleplayerScene3. Slot 0 and other slots count as unlocked, which hides the button.
 */
using UnityEngine;

public class UnlockSoldierButton : SwitchScreenButton
{
    public Soldier soldier;    

	public void Init()
    {
        bool unlocked = true;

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

        gameObject.SetActive(!unlocked);

        if (!unlocked)
        {
            Button button = soldier.GetComponent<Button>();
            // Unity's object check is false when no Button component is found.
            if (button)
            {
                button.enabled = false;
            }
        }
    }
}
