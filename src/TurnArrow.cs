/*
 * A single arrow that shows whose turn it is, resting beside the left or right screen edge. Awake
 * computes both rest points from the GuiCamera width, inset by offset and lowered in single-player
 * games. TakePosition places the arrow at once. ChangePosition plays a sound and starts a move
 * toward the other side. Update eases the arrow toward its target until it is within 0.1 units,
 * then switches to the resting state.
 */
using UnityEngine;

public class TurnArrow : MonoBehaviour {
    public static TurnArrow Instance;
    const float offset = 0.3f;
    const float speed = 18f;
    const float singleplayerVerticalOffset = -2.5f;
    const float defaultY = -0.16f;

    public GuiCamera cam;
    public Effect switchSideSound;

    Vector3 right;
    Vector3 left;

    public enum position {
        left,
        right,
        movingLeft,
        movingRight
    }

    public position currentPosition { get; private set; }
    void Awake() {
        if (Instance == null) {
            Instance = this;
            float y = defaultY;

            if ((GameLogic.Instance as LocalSingleplayerGameLogic)) {
                y += singleplayerVerticalOffset;
            }
            // For example, a width of 16 gives x = 7.7 and -7.7, at y -0.16, or -2.66 in
            // single-player.
            right = new Vector3(cam.Width / 2 - offset, y, transform.position.z);
            left = new Vector3(-cam.Width / 2 + offset, y, transform.position.z);
        } else {
            Destroy(gameObject);
        }
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    public void TakePosition(position pos) {
        // Both points stay zero until Awake assigns them, for example on a destroyed duplicate.
        // The error is only logged, and positioning still happens.
        if (right == left) {
            Debug.LogError("Called TurnArrow.TakePosition() while positions not set");
        }

        switch (pos) {
            case position.left:
                transform.position = left;
                break;
            case position.right:
                transform.position = right;
                break;
            // A moving state starts from the opposite edge, so Update animates the slide across.
            case position.movingLeft:
                transform.position = right;
                break;
            case position.movingRight:
                transform.position = left;
                break;
        }
	    currentPosition = pos;
    }
	
    void Update() {
        switch (currentPosition) {
            case position.movingLeft:
                // Each frame covers Time.deltaTime * speed of the remaining distance, about 0.3 at
                // 60 fps, so the arrow slows as it nears the target.
                transform.position = Vector3.Lerp(transform.position, left, Time.deltaTime * speed);
                if ((transform.position - left).magnitude < 0.1f) {
                    currentPosition = position.left;
                }
                break;
            case position.movingRight:
                transform.position = Vector3.Lerp(transform.position, right, Time.deltaTime * speed);
                if ((transform.position - right).magnitude < 0.1f) {
                    currentPosition = position.right;
                }
                break;
        }

    }


    public void ChangePosition() {
        if (right == left) {
            Debug.LogError("Called TurnArrow.ChangePosition() while positions not set");
        }

        switchSideSound.Instantiate(transform);

        // A call made while the arrow is moving changes no state but still plays the switch sound.
        switch (currentPosition) {
            case position.left:
                currentPosition = TurnArrow.position.movingRight;
                break;
            case position.right:
                currentPosition = TurnArrow.position.movingLeft;
                break;
        }
    }

    
}
