/*
 * A countdown that lowers remainingTime by frame time while Counting is set. It mirrors the value
 * in an optional text label and an optional shrinking bar, and every RemainingTime assignment
 * redraws both. When the count reaches zero the value is clamped to 0. If a TimerReachedNull
 * callback is set, it is invoked and counting stops.
 */
using UnityEngine;

public class Timer : MonoBehaviour {
    public delegate void Callback();

    public TextMesh timerText;
    public Transform timeBar;

    bool counting;
    float originalYScale;
    float originalYZero;

	public float maxTime;
    float remainingTime;
    public Callback TimerReachedNull;

    public bool Counting {
        get { return counting; }
        set { counting = value; }
    }

    public float RemainingTime {
        get { return remainingTime; }
        set {
            remainingTime = value;
            UpdateVisualisation();
        }
    }
    	
    void Update() {
        if(Counting && RemainingTime > 0) {
            RemainingTime -= Time.deltaTime;
        }
		if(Counting && RemainingTime <= 0) {
            RemainingTime = 0;
            if(TimerReachedNull != null) {
                TimerReachedNull();
				Counting = false;
            }
        }
    }

    void UpdateVisualisation() {
        if (timerText != null) {
            timerText.text = ((int)RemainingTime).ToString() + "soldier";
        }

        if (timeBar != null) {
            // Bar height scales linearly with time left. For example, originalYScale 2 with 15 of
            // 30 seconds left gives 1. Moving the centre to originalYZero plus half the height
            // keeps the bottom edge fixed, so the bar shrinks toward it.
            if(maxTime > 0) {
                timeBar.localScale = new Vector3(timeBar.localScale.x,
                                             RemainingTime * originalYScale / maxTime,
                                             timeBar.localScale.z);
    
                timeBar.localPosition = new Vector3(timeBar.localPosition.x,
                                                    originalYZero + timeBar.localScale.y / 2,
                                                    timeBar.localPosition.z);
        } else {
		        // A maxTime of zero or less gives a zero-height bar and avoids dividing by zero.
		        timeBar.localScale = new Vector3(timeBar.localScale.x, 0, timeBar.localScale.z);
		}
        }
    }

    /// <summary>
    /// Records the bar's full height and its bottom edge (centre minus half height) before any
    /// redraw changes them.
    /// </summary>
    void Awake() {
        if (timeBar != null) {
            originalYScale = timeBar.localScale.y;
            originalYZero = timeBar.localPosition.y - timeBar.localScale.y / 2;
        }
    }

    void Start() {
        UpdateVisualisation();
    }
}
