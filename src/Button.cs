/*
 * Abstract clickable button that subclasses complete by implementing Click and, if they need it,
 * Release. Each frame Update checks axis hotkeys, then key codes, then a mouse raycast against
 * this object's collider. DoClick plays a sound, tints the renderer and calls Click, or plays the
 * fail tint and sound when the button is not clickable. UnClick restores the default colour and
 * calls Release. ClickRemote, used by the hotkeys, clicks and then unclicks after 0.25 s. A static
 * list records every button that has run Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Button : MonoBehaviour {

    public Camera cam;
    public AudioClip clickSound;
    public AudioClip failSound;

	[SerializeField]
	private bool clickable = true;
	public Color clickedColor = Color.green;
	public Color clickedWhenDisabledColor = Color.red; // color when the clicked status is false

	public Material clickableMat; // when I am clickable change mat to this
	public Material ghostedMat; // when I am not clickable change mat to this

	public Renderer coloredRenderer; // which renderer do I paint?
	
	public string[] hotkeysAxis;
	/// <summary>
	/// Axis values from the previous frame, one per entry of hotkeysAxis, used to spot an axis
	/// returning to zero.
	/// </summary>
	private float[] lastHotkeyAxes;
	public KeyCode[] hotKeysKeycode;
	
	public Button[] right;
	public Button[] left;
	public Button[] up;
	public Button[] down;

	private bool clicked = false;
	private Color defaultCol;
	private bool pressed = false;
	
	/// <summary>
	/// Every button adds itself in Awake; destroyed buttons are dropped there and in AllButtons.
	/// </summary>
	private static List<Button> allButtons = new List<Button>();

	// set/get the clickable variable and change the material if provided
	public bool Clickable
	{
		get { return clickable; }
		set { 
			// A material is swapped only when the matching one is assigned, and coloredRenderer
			// must then be set.
			clickable = value;
			if(clickableMat && value)
				coloredRenderer.material = clickableMat;
			else if(ghostedMat && !value)
				coloredRenderer.material = ghostedMat;
		}
	}
	
	protected virtual void Awake()
	{
		if(collider && collider.isTrigger)
		{
			Debug.LogWarning("Button collider should not be a trigger");
		}

		// Destroyed buttons compare equal to null in Unity, so stale entries are pruned before
		// this one is added.
		allButtons.RemoveAll(b => b == null);
		allButtons.Add(this);
		
		// init lastHotkeyAxes to zero
		lastHotkeyAxes = new float[hotkeysAxis.Length];
		for(int i=0; i<lastHotkeyAxes.Length; i++)
		{
			lastHotkeyAxes[i] = 0;
		}

		if(!coloredRenderer && renderer)
		{
			coloredRenderer = renderer;
		}

		// The starting _Color is kept so that mouse-up, OnEnable and UnClick can restore it after
		// a tint.
		if(coloredRenderer)
			defaultCol = coloredRenderer.material.GetColor("_Color");
	}
	
	public virtual void Start()
	{

	}

    public abstract void Click ();
	
	
	public virtual void Update()
	{
		// Set only for the frame in which an axis hotkey fires, so key codes are skipped just then.
		pressed = false;
		// if any of the hotkeys fires
		for(int i=0; i<hotkeysAxis.Length; i++)
		{
			// An axis hotkey fires on release, when the axis reads 0 after being nonzero on the
			// previous frame. Only the first axis that fires clicks the button.
			if(Input.GetAxis(hotkeysAxis[i]) == 0 && lastHotkeyAxes[i] != 0)
			{

                pressed = true;
                ClickRemote();
				break;
			}
		}
		
		if(!pressed)
		{

			foreach (KeyCode element in hotKeysKeycode)
			{
				if(Input.GetKeyDown(element))
				{

                    ClickRemote();
					break;
				}
			}
		}
		
		// if the button was pressed
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1))
		{
			// Without a camera, Update returns here, so the colour restore and the axis
			// bookkeeping below are skipped for that frame.
			if(!cam) return;

			RaycastHit hit;
			Ray ray = cam.ScreenPointToRay(Input.mousePosition);
			// Only the nearest collider hit counts, so a button hidden behind another collider is
			// not clicked.
			if (Physics.Raycast(ray, out hit) && hit.collider.gameObject.Equals(gameObject))
			{
                DoClick ();
			}
		}
		
		// Unclick on mouseUp
		if((Input.GetMouseButtonUp(0) && clicked) 
			|| (Input.GetMouseButtonUp(1) && clicked))
		{
            UnClick ();
		}

		// Any mouse-up restores the default colour, even if this button was not the one pressed.
		// This also clears the fail tint.
		if(Input.GetMouseButtonUp(0) || Input.GetMouseButtonUp(1))
		{
			if(coloredRenderer && coloredRenderer.material)
				coloredRenderer.material.SetColor("_Color", defaultCol);
		}

        // The axes are recorded after the checks, so the next frame compares against this frame's
        // values.
        for(int i=0; i<lastHotkeyAxes.Length; i++)
		{
			lastHotkeyAxes[i] = Input.GetAxis(hotkeysAxis[i]);
		}
	}



	void OnEnable()
	{
		if(coloredRenderer && coloredRenderer.material)
			coloredRenderer.material.SetColor("_Color", defaultCol);
	}

    public void DoClick()
    {
        // There are three outcomes: clickable and visible runs Click; clickable but invisible only
        // logs a warning; not clickable plays the fail feedback.
        if (Clickable && this.IsVisible())
        {

            if (clickSound)
            {
                AudioSource.PlayClipAtPoint(clickSound, transform.position);
            }

            clicked = true;

            // change color
            if (coloredRenderer && coloredRenderer.material)
                coloredRenderer.material.SetColor("_Color", clickedColor);


            // only do onClick when pressable
            this.Click();
        }
        else if (Clickable && (!this.IsVisible()))
        {
            Debug.LogWarning(this.GetType().Name + " \"" + gameObject.name + "\"" + "Clickable but not visible, check if the coloredRenderer is set correctly");
        }

        else
        {

            // sound of denied action
            if (failSound)
            {
                AudioSource.PlayClipAtPoint(failSound, transform.position);
            }

            if (coloredRenderer && coloredRenderer.material)
                coloredRenderer.material.SetColor("_Color", clickedWhenDisabledColor);

        }
    }

	public void UnClick()
	{
		clicked = false;

		if(coloredRenderer && coloredRenderer.material)
			coloredRenderer.material.SetColor("_Color", defaultCol);


		this.Release();
	}
	
	public virtual bool IsVisible()
	{
		// A button with no renderer counts as visible whenever the component is enabled.
		return enabled && (coloredRenderer == null || coloredRenderer.isVisible);
	}
	
	public bool IsClickable()
	{
		return Clickable;
	}
	
	public bool IsClicked()
	{
		return clicked;
	}
	
	public void SetClickable(bool mode)
	{
		Clickable = mode;
	}
	
	public Button[] AllButtons()
	{
		allButtons.RemoveAll(b => b == null);
		return allButtons.ToArray();
	}
	
	public virtual void Release()
	{

	}

	public static Button GetClickedButton()
	{

		// Returns the Button hit by the first camera in Camera.allCameras order whose ray hits
		// one, or null if none is hit.
		foreach(Camera c in Camera.allCameras)
		{
			Ray ray = c.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit) 
			    && hit.collider.gameObject.GetComponent<Button>() != null)
			{
				return hit.collider.gameObject.GetComponent<Button>();
			}
		}

		return null;
	}


    public void ClickRemote()
    {
        DoClick();
        // The coroutine needs this component active, otherwise the delayed UnClick does not run.
        StartCoroutine(UnclickButton());
    }

    IEnumerator UnclickButton()
    {
        yield return new WaitForSeconds(0.25f);
        UnClick();
    }
}
