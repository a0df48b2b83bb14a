/*
 * Moves a cursor between on-screen Buttons with a gamepad D-pad and clicks the selected one. Each
 * frame, Update rebuilds the list of active, visible buttons and reacts when a D-pad axis returns
 * to zero after being pressed. On release of the A button, it clicks every enabled Button on the
 * selected object. Neighbours come from each Button's right, left, up and down arrays. Instances
 * share static enable and disable events, so enabling one pauses any other enabled instance until
 * that one disables, and the parent Window's hide and show events turn navigation, clicking and
 * the cursor off and on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ButtonRotation : MonoBehaviour {

    #region Variables and settings

    const string clickButtonName = "A";

    const string horizontalAxisName = "D-Pad Horizontal";

    const string verticalAxisName = "D-Pad Vertical";

    const bool DONT_ALLOW_DEFAULT_NEXTBUTTON = true;

    const string AmazonFireTVModel = "Amazon AFTB";

    public enum Direction {left, right, up, down};

    public static readonly bool IsFireTV = SystemInfo.deviceModel == AmazonFireTVModel;

    /// Enable button rotation when running on FireTV or a gamepad is plugged-in
	public static readonly bool EnableGamepad = IsFireTV || Input.GetJoystickNames().Length > 0;

    /// The buttons that are available for clicking
    public Button[] buttons;

    /// The image that shows the active button
    public GameObject cursor;

    public Vector3 cursorOffset = new Vector3(0.0f, 0.0f, -1.0f);
    public float cursorSpeed = 5.0f;

    public int startButton = 0;

    /// The visible buttons that can be clicked
    private List<Button> clickableButtons = new List<Button>();

    private int activeButton = 0;
    private float lastHorizontalAxis;
    private float lastVerticalAxis;
    /// <summary>
    /// Set to another instance enabled after this one. While it is non-null, Update only records
    /// the axes.
    /// </summary>
    private ButtonRotation waitingFor = null;

	private Window parentWindow = null;
	private bool parentWindowVisible = true;

	#endregion

	#region Events

	/// <summary>
	/// Called when an instance is enabled
	/// </summary>
	public static event Action<ButtonRotation> OnEnabled = null;

	/// <summary>
	/// Called when an instance is disabled
	/// </summary>
	public static event Action<ButtonRotation> OnDisabled = null;

	#endregion

	#region Properties

	private int ActiveButton {
		get { return activeButton; }
		// Clamps into the clickable list. With an empty list, Min gives -1 and Max lifts it to 0.
		set { activeButton = Mathf.Max(0, Mathf.Min(value, clickableButtons.Count - 1)); }
	}

	#endregion

    #region Functions

    private void OnEnable() {
        if (OnEnabled != null) {
            OnEnabled(this);
        }
    }

	private void OnDisable() {
		if (OnDisabled != null) {
            OnDisabled(this);
        }
    }

	/// <summary>
	/// Disable the gamepad when the window is hidden.
	/// </summary>
	private void OnHideWindow(Window w) {
		if (parentWindow && parentWindow == w) {
			parentWindowVisible = false;
		}
	}

	/// <summary>
	/// Enable the gamepad when the window is shown.
	/// </summary>
	private void OnShowWindow(Window w) {
		if (parentWindow && parentWindow == w) {
			parentWindowVisible = true;
		}
	}

	protected virtual void Awake() {
		// Needs a parent transform. parentWindow stays null when the parent has no Window, and
		// then the hide and show handlers ignore every window.
		parentWindow = transform.parent.GetComponent<Window>();
		// Subscribing to the static events makes every instance hear every other instance's enable
		// and disable.
		OnEnabled += StartWaiting;
        OnDisabled += StopWaiting;
		Window.OnHideWindow += OnHideWindow;
		Window.OnShowWindowComplete += OnShowWindow;
	}

	private void OnDestroy() {
		OnEnabled -= StartWaiting;
		OnDisabled -= StopWaiting;
		Window.OnHideWindow -= OnHideWindow;
		Window.OnShowWindowComplete -= OnShowWindow;
	}

    private void StartWaiting(ButtonRotation br) {
        // Only an enabled instance pauses for the newly enabled one.
        if (enabled && br != this) {
            waitingFor = br;
        }
    }

    private void StopWaiting(ButtonRotation br) {
        if (waitingFor == br) {
            waitingFor = null;
        }
    }

	protected virtual void Start() {
	    SetUp();
	}

	/// <summary>
	/// Sets the active button.
	/// </summary>
	/// <param name="b">The button to activate.</param>
    public void SetActiveButton(Button b) {
        if (clickableButtons.Contains(b)) {
            ActiveButton = clickableButtons.IndexOf(b);
        }
    }

    private void SetUp() {
        if (!EnableGamepad) {
            gameObject.SetActive(false);
            return;
        }

        if (buttons == null || buttons.Length == 0) {
            Debug.LogWarning("No buttons set for controller input");
            gameObject.SetActive(false);
            return;
        }
			
        RefreshLists();
        // startButton indexes the full buttons array. If that button is not clickable,
        // SetActiveButton leaves the index unchanged.
        Button startButton = buttons[this.startButton];
        SetActiveButton(startButton);
        // Snaps straight to the start button. Later frames glide from here.
        cursor.transform.position = startButton.transform.position + cursorOffset;
        waitingFor = null;
    }

    private void RefreshLists() {
        clickableButtons.Clear();
        foreach (Button b in buttons) {
            if (b.gameObject.activeInHierarchy && b.IsVisible()) {
                clickableButtons.Add(b);
            }
        }
        // Re-applies the clamp after the list may have shrunk; for example, index 4 with three
        // clickable buttons becomes 2.
        ActiveButton = ActiveButton;
    }

    private void Update() {
        if (waitingFor == null) {

            RefreshLists();
            if (clickableButtons.Count == 0) {
                return;
            }

			//Behaviour on axis change = clicked
			if (AllowSwitching(Direction.right) && lastHorizontalAxis > 0.0f && Input.GetAxis(horizontalAxisName) == 0) {
				GoRight();
			}else if (AllowSwitching(Direction.left) && lastHorizontalAxis < 0.0f && Input.GetAxis(horizontalAxisName) == 0) {
                GoLeft();
            }else if (AllowSwitching(Direction.down) && lastVerticalAxis < 0.0f && Input.GetAxis(verticalAxisName) == 0) {
                GoDown();
            }else if (AllowSwitching(Direction.up) && lastVerticalAxis > 0.0f && Input.GetAxis(verticalAxisName) == 0) {
				GoUp();
			}else if (AllowClicking() && Input.GetButtonUp(clickButtonName)) {
				// Every enabled Button component on the selected object is clicked, not just the
				// one in the list.
				foreach (Button b in clickableButtons[ActiveButton].gameObject.GetComponents<Button>()) {
					if (b.enabled) {
						b.ClickRemote();
					}
				}
			}

			//Update cursor position and state
            if (clickableButtons.Count > 0) {
                Button b = clickableButtons[ActiveButton];
				SetCursorPosition(b);
            }

			if (IsCursorVisible()) {
				cursor.SetActive(true);
			} else {
				cursor.SetActive(false);
			}
        }

        // Recorded every frame, including while waiting, so the next frame's release check
        // compares against last frame's input.
        lastHorizontalAxis = Input.GetAxis(horizontalAxisName);
        lastVerticalAxis = Input.GetAxis(verticalAxisName);
    }

    public bool IsEnabled() {
        return waitingFor == null;
    }

    public void GoRight() {
        if (!AllowSwitching(Direction.right)) {
			Debug.LogError("Switched while not allowed");
			return;
		}
        // Because the constant is true, found starts true and the wrap-around below never runs.
        // With no clickable neighbour in right, the selection stays where it is.
        bool found = DONT_ALLOW_DEFAULT_NEXTBUTTON;
        foreach (Button b in clickableButtons[ActiveButton].right) {
            if (clickableButtons.Contains(b)) {
                ActiveButton = clickableButtons.IndexOf(b);
                found = true;
                break;
            }
        }
        if (!found) {
            // Steps forward with wrap-around; for example, index 3 of 4 becomes 0.
            ActiveButton = (ActiveButton + 1) % clickableButtons.Count;
        }

        OnRight();
    }

    public void GoLeft() {
		if (!AllowSwitching(Direction.left)) {
			Debug.LogError("Switched while not allowed");
			return;
		}
	    bool found = DONT_ALLOW_DEFAULT_NEXTBUTTON;
        foreach (Button b in clickableButtons[ActiveButton].left) {
            if (clickableButtons.Contains(b)) {
                ActiveButton = clickableButtons.IndexOf(b);
                found = true;
                break;
            }
        }
        if (!found) {
			// Steps back with wrap-around; for example, index 0 of 4 becomes 3.
			if (ActiveButton > 0) {
				ActiveButton -= 1;
			}else if (ActiveButton == 0) {
				ActiveButton = clickableButtons.Count - 1;
			}else {
				Debug.LogError("Invalid button index " + ActiveButton);
			}
        }

        OnLeft();
    }

	public void GoDown() {
		if (!AllowSwitching(Direction.down)) {
			Debug.LogError("Switched while not allowed");
			return;
		}
		bool found = DONT_ALLOW_DEFAULT_NEXTBUTTON;
		// Down reads the down array but falls back like left, stepping back.
		foreach (Button b in clickableButtons[ActiveButton].down) {
			if (clickableButtons.Contains(b)) {
				ActiveButton = clickableButtons.IndexOf(b);
				found = true;
				break;
			}
		}
		if (!found) {
			if (ActiveButton > 0) {
				ActiveButton -= 1;
			}else if (ActiveButton == 0) {
				ActiveButton = clickableButtons.Count - 1;
			}else {
				Debug.LogError("Invalid button index " + ActiveButton);
			}
		}
		
		OnDown();
	}

	public void GoUp() {
		if (!AllowSwitching(Direction.up)) {
			Debug.LogError("Switched while not allowed");
			return;
		}
		bool found = DONT_ALLOW_DEFAULT_NEXTBUTTON;
		// Up falls back like right, stepping forward.
		foreach (Button b in clickableButtons[ActiveButton].up) {
			if (clickableButtons.Contains(b)) {
				ActiveButton = clickableButtons.IndexOf(b);
				found = true;
				break;
			}
		}
		if (!found) {
			ActiveButton = (ActiveButton + 1) % clickableButtons.Count;
		}
		
		OnUp();
	}


	/// <summary>
	/// Callers need at least one clickable button, since with an empty list index 0 is out of
	/// range.
	/// </summary>
	public Button GetActiveButton() {
		return clickableButtons[ActiveButton];
	}

	protected virtual bool IsCursorVisible() {
		return parentWindowVisible;
	}

	/// <summary>
	/// Called when target position changes to <i>left</i>.
	/// </summary>
	protected virtual void OnLeft() {}

	/// <summary>
	/// Called when target position changes to <i>right</i>.
	/// </summary>
	protected virtual void OnRight() {}

	/// <summary>
	/// Called when target position changes to <i>up</i>.
	/// </summary>
	protected virtual void OnUp() {}

	/// <summary>
	/// Called when target position changes to <i>down</i>.
	/// </summary>
	protected virtual void OnDown() {}

	protected virtual void SetCursorPosition(Button b) {
		// Moves a fraction deltaTime times cursorSpeed of the remaining gap each frame. At 50 fps
		// and speed 5 that is 10 percent, so the cursor eases in rather than jumping.
		cursor.transform.position = Vector3.Lerp(cursor.transform.position, b.transform.position + cursorOffset, Time.deltaTime * cursorSpeed);
	}

	/// <summary>
	/// The base rule for switching and clicking is only that the parent window is visible;
	/// subclasses add conditions.
	/// </summary>
	public virtual bool AllowSwitching(Direction dir) {
		return parentWindowVisible;
	}

	public virtual bool AllowClicking() {
		return parentWindowVisible;
	}
    #endregion
}
