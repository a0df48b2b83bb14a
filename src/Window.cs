/*
 * Slides windows between a shown position and an offset hidden one, and keeps a static list of
 * shown windows for switching screens. Show and Hide set a moving state and fire start events.
 * Update then eases the window each frame and, near the target, settles the state, deactivates
 * hidden windows and fires completion events. SwitchWindows and ShowLastWindows hide every shown
 * window and reopen a set half a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Window : MonoBehaviour {
	public float speed = 2f;
	public AudioClip toggleSound;

	private Vector3 shownPosition;
	public Vector3 hiddenPositionOffset = new Vector3(0f,-50f,0f);
	private Vector3 hiddenPosition;
	private State state;
	private enum State{hidden,visible,hiding,showing}

	private const float disableDistance = 0.5f;
	private const float enableDistance  = 0.1f;

	public static event System.Action<Window> OnShowWindow;
	public static event System.Action<Window> OnHideWindow;
	public static event System.Action<Window> OnShowWindowComplete;
	public static event System.Action<Window> OnHideWindowComplete;

	private static List<Window> shownWindows = new List<Window>();

	private static Window[] lastWindows;

	/// <summary>
	/// state starts at its default, hidden, so every window begins at its hidden position and
	/// starts showing at once. shownPosition is wherever the window was placed.
	/// </summary>
	protected virtual void Awake(){
		shownPosition = transform.localPosition;
		hiddenPosition = shownPosition+hiddenPositionOffset;
		transform.localPosition = hiddenPosition;
		if(state==State.hidden){
			Show();	
		}
	}
	public virtual void Update(){
		switch(state){
		case State.hidden:
			break;
		case State.visible:
			transform.localPosition = Vector3.Lerp(transform.localPosition,shownPosition,speed*Time.deltaTime);
			break;
		case State.hiding:
			transform.localPosition = Vector3.Lerp(transform.localPosition,hiddenPosition,speed*Time.deltaTime);
			// A lerp factor below 1 only approaches the target, so a distance threshold ends each
			// move: 0.5 units for hiding, 0.1 for showing.
			if((transform.localPosition-hiddenPosition).magnitude < disableDistance){
				state = State.hidden;
				gameObject.SetActive(false);
				if(OnHideWindowComplete != null){
					OnHideWindowComplete(this);
				}
			}
			break;
		case State.showing:
			transform.localPosition = Vector3.Lerp(transform.localPosition,shownPosition,speed*Time.deltaTime);
			if((transform.localPosition-shownPosition).magnitude < enableDistance){
				state = State.visible;
				if(OnShowWindowComplete != null){
					OnShowWindowComplete(this);
				}
			}
			break;
		}
	}
	
	public static void HideAll(){
		// Hide removes each window from the list, so the loop runs over a copy of it.
		foreach(Window w in ShownWindows){
			w.Hide();
		}
		shownWindows = new List<Window>();
	}
	
	/// <summary>
	/// Returns a copy, so callers can loop over it while windows add or remove themselves.
	/// </summary>
	public static Window[] ShownWindows{
		get{
			return shownWindows.ToArray();
		}
	}

	public virtual void Show(){
		gameObject.SetActive(true);
		if(!shownWindows.Contains(this)){
			shownWindows.Add(this);
		}
		if(toggleSound){
			audio.PlayOneShot(toggleSound);
		}
		state = State.showing;
		if(OnShowWindow !=null){
			OnShowWindow(this);
		}
	}
	public virtual void Hide(){
		shownWindows.Remove(this);
		if(toggleSound){
			audio.PlayOneShot(toggleSound);
		}
		state = State.hiding;
		if(OnHideWindow != null){
			OnHideWindow(this);
		}
	}
	public bool IsVisible(){
		return state == State.visible;	
	}
	public bool IsBecomingVisible(){
		return state == State.showing;	
	}
	/// <summary>
	/// Only plays the sound and flips the state; it changes neither the shown list, the active flag
	/// nor the events.
	/// </summary>
	public void Toggle(){
		if(toggleSound){
			audio.PlayOneShot(toggleSound);
		}
		switch(state){
		case State.hidden:
			state = State.showing;
			break;
		case State.visible:
			state = State.hiding;
			break;
		case State.hiding:
			state = State.showing;
			break;
		case State.showing:
			state = State.hiding;
			break;
		}
	}

	public bool IsCompleteVisible(){
		return Mathf.Abs((transform.localPosition-shownPosition).magnitude) < disableDistance;
	}

	public static void SwitchWindows(string caller, Window[] windows, bool overrideLastWindows = true){
		if(overrideLastWindows){
			lastWindows = ShownWindows;
		}
		HideAll();
		SceneLoader.Instance.StartCoroutine(OpenWindows(windows, caller));
	}
	/// <summary>
	/// Reopens the windows saved by the last override; with overrideLastWindows true it reopens the
	/// windows shown right now.
	/// </summary>
	public static void ShowLastWindows(string caller, bool overrideLastWindows = false){
		if(overrideLastWindows){
			lastWindows = ShownWindows;
		}
		HideAll();
		SceneLoader.Instance.StartCoroutine(OpenWindows(lastWindows, caller));	
	}
	/// <summary>
	/// The coroutine runs on SceneLoader.Instance. Null entries are logged with the caller and
	/// skipped.
	/// </summary>
	private static IEnumerator OpenWindows(Window[] windows, string caller){
		yield return new WaitForSeconds(0.5f);
		foreach(Window w in windows){
			if(w != null){
				w.enabled = true;
				w.Show();		
			}else{
				Debug.LogError("Null-Window found, check configuration of "+caller);
			}
		}
	}

}
