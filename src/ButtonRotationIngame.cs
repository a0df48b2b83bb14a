/*
 * Extends gamepad navigation to the soldiers on the pitch. SetButtons appends the soldiers to the
 * inspector buttons and links them into a ring for left and right, with overKnights above and
 * underKnights below. Each move points the match camera at the newly selected soldier, and the
 * cursor tracks that soldier's screen position. Switching away from a soldier and showing the
 * cursor also depend on the camera allowing navigation.
 */
using UnityEngine;

public class ButtonRotationIngame : ButtonRotation {

    public Button[] overKnights;
    public Button[] underKnights;

    private Button[] defaultButtons;

	protected override void Awake() {
		base.Awake();
        // Keeps the inspector buttons so each SetButtons call rebuilds from them instead of
        // stacking earlier soldiers.
        defaultButtons = buttons;
    }

    public void SetButtons(Button[] soldiers) {
        Button[] allButtons = new Button[defaultButtons.Length + soldiers.Length];
        defaultButtons.CopyTo(allButtons, 0);
        soldiers.CopyTo(allButtons, defaultButtons.Length);
        buttons = allButtons;

        foreach (Button overK in overKnights) {
            overK.down = soldiers;
        }
        foreach (Button underK in underKnights) {
            underK.up = soldiers;
        }

        // right[j] is the soldier j+1 steps ahead and left[j] the one j+1 steps behind, both
        // wrapping. With three soldiers, soldier 0 gets right [1, 2, 0] and left [2, 1, 0], so
        // base navigation picks the nearest clickable one in that direction.
        for (int i = 0; i < soldiers.Length; ++i) {
            soldiers[i].Clickable = false;
            soldiers[i].right = new Button[soldiers.Length];
            for (int j = 0; j < soldiers.Length; ++j) {
                soldiers[i].right[j] = soldiers[(i + j + 1) % soldiers.Length];
            }
            soldiers[i].left = new Button[soldiers.Length];
            for (int j = 0; j < soldiers.Length; ++j) {
                if (i - j - 1 >= 0)
                    soldiers[i].left[j] = soldiers[i - j - 1];
                else
                    soldiers[i].left[j] = soldiers[soldiers.Length - j + i - 1];
            }
            soldiers[i].up = overKnights;
            soldiers[i].down = underKnights;
        }
    }

	protected override void OnDown() {
		base.OnDown();
		SetActiveSoldier();
	}

	protected override void OnUp() {
		base.OnUp();
		SetActiveSoldier();
	}

	protected override void OnLeft() {
		base.OnLeft();
		SetActiveSoldier();
	}

	protected override void OnRight() {
		base.OnRight();
		SetActiveSoldier();
	}

	protected override void SetCursorPosition(Button b) {
		//If button is a soldier, position the cursor on the soldier's screen position
		Soldier s = b.GetComponent<Soldier>();
		if(s) {
			// Maps the soldier from match-camera world space to screen space, then into GUI-camera
			// world space, keeping the cursor's depth.
			Vector3 screenPos = MatchCamera.Instance.attachedCamera.WorldToScreenPoint (b.transform.position);
			Vector3 worldPos = GuiCamera.Instance.camera.ScreenToWorldPoint (screenPos);
			worldPos.z = cursor.transform.position.z;
			Vector3 actualPos = cursor.transform.position;
			actualPos.z = cursor.transform.position.z;
			cursor.transform.position = Vector3.Lerp(actualPos, worldPos, Time.deltaTime * cursorSpeed);
		}else {
			base.SetCursorPosition(b);
		}
	}

	protected override bool IsCursorVisible() {
		return base.IsCursorVisible() && (!MatchCamera.Instance || MatchCamera.Instance.IsNagigationAllowed());
	}

	#region Functions

    private void SetActiveSoldier() {
        Soldier s = GetActiveButton().GetComponent<Soldier>();
        
        if (s) {
			MatchCamera.Instance.MoveToPosition(s.transform.position, null, s, false);
        }
    }

	public override bool AllowSwitching(ButtonRotation.Direction dir) {
		bool ret = base.AllowSwitching(dir);
		Soldier s = GetActiveButton().GetComponent<Soldier>();
		
		if (s) {
			return ret && MatchCamera.Instance.IsNagigationAllowed();
		}
		return ret;
	}

    public bool IsOverSoldier() {
        return GetActiveButton().GetComponent<Soldier>() != null;
    }

    #endregion
}
