/*
 * A single GUI camera that pins overlay objects to the screen edges and labels both players.
 * Height and Width come from the attached orthographic camera, so Start can place the left, right
 * and top border objects at the visible edges. UpdatePlayerNames puts each name on a side
 * according to whether the local player is on the left, and adds point totals when the game
 * collects points.
 */
using UnityEngine;

public class GuiCamera : MonoBehaviour {
    public static GuiCamera Instance;
    public Transform[] leftborderObjects;
    public Transform[] rightborderObjects;
    public Transform[] topborderObjects;
    public TextMesh leftPlayerText;
    public TextMesh rightPlayerText;

    /// <summary>
    /// orthographicSize is half the visible height, so a size of 5 gives a height of 10 units.
    /// </summary>
    public float Height {
        get { return 2 * GetComponent<Camera>().orthographicSize; }
        private set { Height = value; }
    }

    /// <summary>
    /// Width is height times aspect. For example, a height of 10 at aspect 1.6 gives 16.
    /// </summary>
    public float Width {
        get { return Height * GetComponent<Camera>().aspect; }
        private set { Width = value; }
    }

    // Use this for Singleton
    void Awake() {
        // The first instance registers itself. Any later copy destroys its whole GameObject.
        if (Instance == null) {
            Instance = this;
        } else {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start() {
        ArrangeOverlayPositions();
    }

    void OnDestroy() {
        // Only the registered instance clears the static field, so destroying a duplicate leaves
        // the registration in place.
        if (Instance != null && Instance.Equals(this)) {
            Instance = null;
        }
    }

    /// <summary>
    /// Changes only x, or y for top objects, setting it to the half-width or half-height. For
    /// example, a width of 16 puts left objects at x = -8.
    /// </summary>
    void ArrangeOverlayPositions() {
        foreach (Transform obj in leftborderObjects) {
            obj.position = new Vector3(-Width / 2, obj.position.y, obj.position.z);
        }

        foreach (Transform obj in rightborderObjects) {
            obj.position = new Vector3(Width / 2, obj.position.y, obj.position.z);
        }

        foreach (Transform obj in topborderObjects) {
            obj.position = new Vector3(obj.position.x, Height / 2, obj.position.z);
        }
    }

    public void UpdatePlayerNames(string playerName, string enemyName){
        // Without point collection the labels hold names only. Otherwise each name gets its side's
        // point total on a second line.
        if(!GameLogic.Instance.collectPoints)
        {
        if(GameLogic.Instance.IsLocalPlayerLeftPlayer())
        {
            leftPlayerText.text = playerName;
            rightPlayerText.text = enemyName;
        }
        else
        {
            rightPlayerText.text = playerName;
            leftPlayerText.text = enemyName;
        }
        }
        else
        {
            if(GameLogic.Instance.IsLocalPlayerLeftPlayer())
            {
                leftPlayerText.text = playerName + "\n" + GameLogic.PlayerPoints;
                rightPlayerText.text = enemyName + "\n" + GameLogic.EnemyPoints;
            }
            else
            {
                rightPlayerText.text = playerName + "\n" + GameLogic.PlayerPoints;
                leftPlayerText.text = enemyName + "\n" + GameLogic.EnemyPoints;
            }
        }
    }
}
