/*
 * A window that shows a posted message for shownTime seconds, then hides itself. PostNewMessage
 * sets the text, restarts the countdown, plays the optional sound and shows the window if it is
 * hidden. Show and Hide keep isShown current and fire OnShow and OnHide so other components can
 * react.
 */
using UnityEngine;

public class MessageWindow : Window {

    public delegate void Callback();

    public TextMesh messageMesh;
    public float shownTime;
    public bool hideOnClick;
    public Camera cameraForOnClick;
    public AudioClip postSound;

    float remainingTime;

    public bool isShown { get; private set; }

    public Callback OnHide;
    public Callback OnShow;

    public override void Update() {
        base.Update();
        
        // The countdown runs only while shown. A click hides the window early only when the ray
        // from cameraForOnClick hits this object's own transform.
        if (isShown) {

            remainingTime -= Time.deltaTime;

            if (remainingTime <= 0) {
                Hide();
            } else if (hideOnClick && Input.GetMouseButtonDown(0)) {
                RaycastHit hit;
                if (Physics.Raycast(cameraForOnClick.ScreenPointToRay(Input.mousePosition), out hit)) {
                    if (hit.transform == transform) {
                        Hide();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Posting while already shown replaces the text and restarts the full timer without firing
    /// OnShow again.
    /// </summary>
    public void PostNewMessage(string message) {
        messageMesh.text = message;
        ResetTimer();

        if (postSound) {
            AudioSource.PlayClipAtPoint(postSound, transform.position);
        }

        if (!isShown) {
            Show();
        }
    }

    public override void Hide() {
		base.Hide();
        isShown = false;
        if(OnHide != null)
            OnHide();
    }

    public override void Show() {
        base.Show();
        isShown = true;
        if(OnShow != null)
            OnShow();
    }

    void ResetTimer() {
        remainingTime = shownTime;
    }
}
