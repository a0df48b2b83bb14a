/*
 * A singleton orthographic camera controller driven by a per-frame state machine in the state
 * field. Update first runs scripted motion (MOVING towards a target, or FOLLOWTRANSFORM that
 * tracks a body and jumps to the fastest awake obstacle when that body sleeps), and only outside
 * those states reads input: zoom by scroll wheel, triggers or pinch, soldier selection and
 * slingshot aiming by mouse or gamepad, drag or stick panning, and decaying TAILING motion after a
 * pan. MoveToPosition, StopMoveToPosition, FollowTransform and StopAiming let other code switch
 * states. It needs ClampOrthographicCamera on the same object and, in gamepad mode, a
 * ButtonRotationIngame in the scene.
 */
using UnityEngine;

[RequireComponent(typeof(ClampOrthographicCamera))]
public class MatchCamera : MonoBehaviour
{
    /// <summary>
    /// These are Unity Input Manager axis and button names; a name missing from the project's input
    /// settings makes Input.GetAxis throw.
    /// </summary>
    private const string shootButton = "A";
    private const string horizontalAxisCamera = "Right Stick Horizontal";
    private const string verticalAxisCamera = "Right Stick Vertical";
    private const string zoomAxisPadPositive = "Right Trigger";
    private const string zoomAxisPadNegative = "Left Trigger";

    private const string horizontalAxisShoot = "Left Stick Horizontal";
    private const string verticalAxisShoot = "Left Stick Vertical";
    private const string digitalHorizontalAxisShoot = "D-Pad Horizontal";
    private const string digitalVerticalAxisShoot = "D-Pad Vertical";

    private const string horizontalAxisSoldiersPositive = "Right Shoulder";
    private const string horizontalAxisSoldiersNegative = "Left Shoulder";


    /// <summary>
    /// Multiplied by the stick value and Time.deltaTime, so a full stick deflection pans 20 world
    /// units per second.
    /// </summary>
    private const float pannSpeedVerticalPad = 20f;
    private const float pannSpeedHorizontalPad = 20f;
    /// <summary>
    /// Degrees per second that the D-pad turns shootAngle; its value of 180 also serves as the
    /// angle for a straight-down shot.
    /// </summary>
    private const float rotationSpeed = 180f;
    /// <summary>
    /// Largest shot force: a mouse drag of maxDrawDistance * Screen.width pixels, or a full
    /// left-stick deflection, maps to 500.
    /// </summary>
    private const float drawSpeed = 500f;
    /// <summary>
    /// Not scaled by deltaTime: a fully pressed trigger changes the orthographic size by 0.1 every
    /// frame.
    /// </summary>
    private const float zoomSpeedPad = 0.1f;

    /// <summary>
    /// The right stick must reach this deflection to start gamepad panning and to keep it going.
    /// </summary>
    private const float PANN_THRESHOOLD = 0.1f;
    /// <summary>
    /// The left stick must exceed this deflection before it can start gamepad aiming.
    /// </summary>
    private const float AIM_THRESHOLD = 0.2f;

    public const float FORCE_LIMIT_WITHOUT_ITEM = 500f;
    private const float SIMULATIONSPEED = 1f;

    /// <summary>
    /// Set by the first MatchCamera to wake, cleared in OnDestroy.
    /// </summary>
    public static MatchCamera Instance;

    public bool panningEnabled = true;
    public bool zoomEnabled = true;
    /// <summary>
    /// Scroll-wheel multiplier; scrolling up (positive) shrinks the orthographic size and so zooms
    /// in.
    /// </summary>
    public float zoomSpeed;
    /// <summary>
    /// minZoom and maxZoom bound the orthographic size for every zoom method.
    /// </summary>
    public float minZoom;
    public float maxZoom;
    /// <summary>
    /// Lerp factor per second for MOVING; higher values close the distance faster.
    /// </summary>
    public float moveSpeed;
    public float pinchzoomspeed;
    /// <summary>
    /// Fraction of the screen width used as the full-force drag length, and of the camera's world
    /// width as the largest aim circle radius.
    /// </summary>
    public float maxDrawDistance;
    public bool debug;
    public Camera attachedCamera;
    public Effect invalidOptionNotification;
    public Effect startedAimingNotification;

    /// <summary>
    /// Update branches on this mode each frame; MOVING and FOLLOWTRANSFORM shut out all user input.
    /// </summary>
    public UsingState state;

    public Soldier selectedSoldier;
    public AimingRenderer aimingLineRenderer;
    public Soldier lastSelectedSoldier;
    /// <summary>
    /// Press time on a soldier; aiming starts only once the pointer has stayed on it for
    /// soldierActivationTime seconds.
    /// </summary>
    private float timeWhenSelectedSoldier;
    public float soldierActivationTime = 0.1f;
    /// <summary>
    /// Gamepad D-pad aim, kept between frames: shootAngle in degrees from up, shootForce bounded by
    /// minShootForce and drawSpeed.
    /// </summary>
    private float shootAngle;
    private float shootForce;
    private float minShootForce;
    /// <summary>
    /// Shoulder axis values from the previous frame, used to notice the frame a shoulder button is
    /// let go.
    /// </summary>
    private float lasthorizontalAxisSoldiersPositive;
    private float lasthorizontalAxisSoldiersNegative;

    private Vector2 targetPosition;
    /// <summary>
    /// Mirrors the orthographic size so each zoom step adds to the last clamped value.
    /// </summary>
    private float zoom;

    /// <summary>
    /// Pointer movement in screen pixels since the previous frame, used by drag panning and handed
    /// to TAILING on release.
    /// </summary>
    private float deltaX;
    private float deltaY;
    private float oldX;
    private float oldY;
    /// <summary>
    /// Camera position at the end of the previous frame, so a gamepad pan's last one-frame step can
    /// become the tail speed.
    /// </summary>
    private Vector3 lastCameraPosition;

    /// <summary>
    /// Zero means there is no pinch from the previous frame yet.
    /// </summary>
    private float oldDistanceOfTouches;
    /// <summary>
    /// Leftover pan speed for TAILING, cut to 80 percent each frame.
    /// </summary>
    private float tailX;
    private float tailY;
    public Circle circle;
    private ClampOrthographicCamera clamp;
    private ButtonRotationIngame br;

    /// <summary>
    /// Full visible height in world units; an orthographic size of 10 gives 20.
    /// </summary>
    public float Height
    {
        get
        {
            return 2 * attachedCamera.orthographicSize;
        }
        private set
        {
            Height = value;
        }
    }
    /// <summary>
    /// Visible width in world units; height 20 at a 16:9 aspect gives about 35.6.
    /// </summary>
    public float Width
    {
        get
        {
            return Height * attachedCamera.aspect;
        }
        private set
        {
            Width = value;
        }
    }

    void Awake()
    {
        // Only the first instance stays; any later one destroys its whole GameObject.
        if (!Instance)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Use this for initialization
    void Start()
    {
        // Starting from the camera's current size keeps the first zoom step from jumping.
        zoom = attachedCamera.orthographicSize;
        lastCameraPosition = attachedCamera.transform.position;

        clamp = GetComponent<ClampOrthographicCamera>();

        if (!clamp)
        {
            Debug.LogError("No ClampOrthographicCamera component found!");
        }

        // Looked up once; the gamepad branches of Update call br directly.
        br = FindObjectOfType<ButtonRotationIngame>();

        if (ButtonRotation.EnableGamepad && !br)
        {
            Debug.LogError("No IngameButtonRotation found!");
        }
    }

    void OnDestroy()
    {
        // A duplicate destroyed in Awake leaves the live instance in place.
        if (Instance == this)
            Instance = null;
    }

    // Update is called once per frame
    void Update()
    {
        // With debug on, every non-zero shoulder and trigger value is logged each frame.
        if (debug)
        {
            if (Input.GetAxis(horizontalAxisSoldiersNegative) != 0)
            {
                Debug.Log("horizontalAxisSoldiersNegative " + Input.GetAxis(horizontalAxisSoldiersNegative));
            }
            if (Input.GetAxis(horizontalAxisSoldiersPositive) != 0)
            {
                Debug.Log("horizontalAxisSoldiersPositive " + Input.GetAxis(horizontalAxisSoldiersPositive));
            }
            if (Input.GetAxis(zoomAxisPadPositive) != 0)
            {
                Debug.Log("zoomAxisPadPositive " + Input.GetAxis(zoomAxisPadPositive));
            }
            if (Input.GetAxis(zoomAxisPadNegative) != 0)
            {
                Debug.Log("zoomAxisPadNegative " + Input.GetAxis(zoomAxisPadNegative));
            }
        }
        // Aiming visuals are hidden at the top of every frame outside AIMING, whatever state the
        // camera is in.
        if (state != UsingState.AIMING)
        {
            circle.gameObject.SetActive(false);
            aimingLineRenderer.HideLine();
        }

        Vector2 pos = (Vector2)Input.mousePosition;

        // The first touch replaces the mouse position when a touch screen is in use.
        if (Input.touchCount > 0) pos = Input.touches[0].position;

        if (state == UsingState.MOVING)
        {
            // Movement also ends when the clamp reports a border in the target's direction,
            // because the camera could never get closer; both cases run the stored callback.
            if ((((Vector2)transform.position) - targetPosition).magnitude < 0.5f ||
                clamp.IsAtBorder(targetPosition - (Vector2)transform.position, 0.5f))
            {
                StopMoveToPosition();
            }
            else
            {
                // Lerp closes a fixed share of the gap each frame: moveSpeed 5 at deltaTime 0.02
                // covers 10 percent of the remaining distance.
                transform.position = Vector3.Lerp(transform.position, new Vector3(targetPosition.x, targetPosition.y, transform.position.z), Time.deltaTime * moveSpeed);
            }
        }
        else if (state == UsingState.FOLLOWTRANSFORM)
        {
            // Shifts the camera by the body's movement since last frame, so it keeps its offset
            // instead of centring the body.
            float deltax = followedOldX - followedTransform.position.x;
            float deltay = followedOldY - followedTransform.position.y;
            transform.position = new Vector3(transform.position.x - deltax,
                transform.position.y - deltay, transform.position.z);
            followedOldX = followedTransform.position.x;
            followedOldY = followedTransform.position.y;
            // Once the followed body sleeps, the camera moves to the fastest awake obstacle and,
            // through the callback, follows it; with no awake obstacles it stays on the sleeping
            // body.
            if (followedTransform.rigidbody2D.IsSleeping())
            {

                var objects = GameObjectManager.Instance.GetAwakeObstacles();

                if (objects.Count > 0)
                {

                    // Sorts from fastest to slowest: the comparer returns 1 when o1 is slower, so
                    // objects[0] has the highest speed.
                    objects.Sort((o1, o2) =>
                                {

                                    float mag1 = o1.rigidbody2D.velocity.magnitude;
                                    float mag2 = o2.rigidbody2D.velocity.magnitude;

                                    if (mag1 < mag2)
                                    {
                                        return 1;
                                    }
                                    else if (mag1 == mag2)
                                    {
                                        return 0;
                                    }
                                    else
                                    {
                                        return -1;
                                    }

                                });

                    MoveToPosition(objects[0].transform.position, () => FollowTransform(objects[0].transform));
                }
            }
        }


        // All user input below is skipped while the camera is moving or following.
        if (state != UsingState.MOVING && state != UsingState.FOLLOWTRANSFORM)
        {
            if (!ButtonRotation.EnableGamepad && state != UsingState.AIMING && zoomEnabled)
            {
                // A scroll of 0.1 with zoomSpeed 5 lowers the size by 0.5, then the result is
                // clamped.
                zoom += Input.GetAxis("Mouse ScrollWheel") * -zoomSpeed;
                if (zoom < minZoom)
                {
                    zoom = minZoom;
                }
                else if (zoom > maxZoom)
                {
                    zoom = maxZoom;
                }

                attachedCamera.orthographicSize = zoom;
            }
            if (ButtonRotation.EnableGamepad && state != UsingState.AIMING && zoomEnabled)
            {
                if (Input.GetAxis(zoomAxisPadPositive) != 0 || Input.GetAxis(zoomAxisPadNegative) != 0)
                {
                    if (debug)
                        Debug.Log("Zoom by Gamepad");
                    // Right trigger minus left trigger: the right trigger grows the size (zooms
                    // out) and the left one shrinks it.
                    zoom += (Input.GetAxis(zoomAxisPadPositive) - Input.GetAxis(zoomAxisPadNegative)) * zoomSpeedPad;
                    zoom = Mathf.Clamp(zoom, minZoom, maxZoom);

                    attachedCamera.orthographicSize = zoom;
                }
            }
            // Pinch needs a distance from the previous frame, so the first two-finger frame only
            // stores one; spreading the fingers lowers the size and zooms in.
            if (state != UsingState.AIMING && Input.touchCount >= 2 && zoomEnabled)
            {
                Vector2 touch1 = Input.GetTouch(0).position;
                Vector2 touch2 = Input.GetTouch(1).position;
                float distance = Vector2.Distance(touch1, touch2);
                if (oldDistanceOfTouches > 0)
                {
                    zoom += (distance - oldDistanceOfTouches) * -pinchzoomspeed;
                    if (zoom < minZoom)
                    {
                        zoom = minZoom;
                    }
                    else if (zoom > maxZoom)
                    {
                        zoom = maxZoom;
                    }
                    attachedCamera.orthographicSize = zoom;
                }
                oldDistanceOfTouches = distance;
            }
            else
            {
                // Fewer than two touches resets the pinch, so a new pinch does not compare against
                // an old distance.
                oldDistanceOfTouches = 0;
            }

            // Slingshot aiming: the force points from the mouse back towards the soldier on
            // screen, so dragging away from the soldier shoots the other way.
            if (state == UsingState.AIMING)
            {
                //Calculate shootforce limit
                Vector2 shootForceVector = attachedCamera.WorldToScreenPoint(selectedSoldier.transform.position) - Input.mousePosition;
                // With a screen 1000 pixels wide and maxDrawDistance 0.2, drags beyond 200 pixels
                // count as 200; a 100 pixel drag gives force 250 and a 300 pixel drag gives 500.
                if (shootForceVector.magnitude > maxDrawDistance * Screen.width)
                {
                    shootForceVector.Normalize();
                    shootForceVector *= maxDrawDistance * Screen.width;
                }

                float tempshootForce = shootForceVector.magnitude * drawSpeed / (maxDrawDistance * Screen.width);
                shootForceVector.Normalize();
                shootForceVector *= tempshootForce;

                // In gamepad mode the mouse result is replaced: the left stick wins when moved,
                // otherwise the D-pad angle and force are used.
                if (ButtonRotation.EnableGamepad)
                {
                    if (Input.GetAxis(horizontalAxisShoot) != 0 || Input.GetAxis(verticalAxisShoot) != 0)
                    {
                        shootAngle = 0;
                        shootForce = minShootForce;

                        // The stick is negated so pulling back shoots forward; its length is
                        // capped at 1 and multiplied by drawSpeed, so half deflection gives force
                        // 250.
                        shootForceVector = new Vector2(-Input.GetAxis(horizontalAxisShoot), -Input.GetAxis(verticalAxisShoot));

                        if (shootForceVector == Vector2.zero)
                        {
                            shootForceVector = new Vector2(0, minShootForce);
                        }

                        float tempshootForce2 = Mathf.Clamp(Mathf.Min(1, shootForceVector.magnitude), 0, 1) * drawSpeed;
                        shootForceVector.Normalize();
                        shootForceVector *= tempshootForce2;
                    }
                    else
                    {
                        // Rotates a force of shootForce, pointing up, by shootAngle degrees around
                        // the z axis.
                        shootForceVector = Quaternion.Euler(0, 0, shootAngle) * new Vector2(0, shootForce);

                        if (shootForceVector == Vector2.zero)
                        {
                            shootForceVector = new Vector2(0, minShootForce);
                        }
                    }
                }

                // Either a mouse release or the shoot button fires; time scale goes back to 1, the
                // state returns to WAITING and the soldier is kept as lastSelectedSoldier.
                if (Input.GetMouseButtonUp(0))
                {
                    if (debug)
                        Debug.Log("Shoot with force " + shootForceVector);
                    Time.timeScale = 1;
                    state = UsingState.WAITING;
                    selectedSoldier.ShootIfReady(shootForceVector);
                    lastSelectedSoldier = selectedSoldier;
                    selectedSoldier = null;
                }

                if (Input.GetButtonUp(shootButton))
                {
                    if (debug)
                        Debug.Log("Shoot with force " + shootForceVector);
                    Time.timeScale = 1;
                    state = UsingState.WAITING;
                    selectedSoldier.ShootIfReady(shootForceVector);
                    lastSelectedSoldier = selectedSoldier;
                    selectedSoldier = null;
                }

                // The visuals only update when no shot fired this frame; after a shot they are
                // hidden at once.
                if (state == UsingState.AIMING)
                {


                    // Radius scales with the share of full force: width 35.6, maxDrawDistance 0.2
                    // and force 250 of 500 give about 3.6 world units.
                    float circleMaxDrawDistance = maxDrawDistance * Width *
                                                  Mathf.Min(shootForceVector.magnitude, drawSpeed) / drawSpeed;
                    Vector2 lineMaxDrawDistance = shootForceVector.normalized * circleMaxDrawDistance;

                    // The line runs from the soldier against the force direction, that is towards
                    // the drag.
                    aimingLineRenderer.AimFromTo(selectedSoldier.transform.position,
                                                 selectedSoldier.transform.position - (Vector3)lineMaxDrawDistance);


                    float angle = 0.0f;

                    // A force straight down is given 180 degrees directly through rotationSpeed;
                    // every other direction goes through Tools.Angle measured about the z axis
                    // from up.
                    if (shootForceVector.normalized == -Vector2.up) //exception if angle of two vectors is zero. don't know why this works.
                        angle = rotationSpeed;
                    else
                        angle = Tools.Angle(Vector3.up, shootForceVector, Vector3.forward);

                    selectedSoldier.Draw(angle);
                    // The soldier gets both the turn angle and the force for its preview every
                    // aiming frame.
                    selectedSoldier.SimulateShot(shootForceVector);

                    circle.gameObject.SetActive(true);
                    circle.Radius = circleMaxDrawDistance;

                    // The circle sits on the soldier one unit lower in z.
                    circle.transform.position = new Vector3(selectedSoldier.transform.position.x,
                                                            selectedSoldier.transform.position.y,
                                                            selectedSoldier.transform.position.z - 1);
                }
                else
                {
                    circle.gameObject.SetActive(false);
                    aimingLineRenderer.HideLine();
                }
            }
            else
            {
                circle.gameObject.SetActive(false);
                aimingLineRenderer.HideLine();
            }


            if (state == UsingState.WAITING)
            {
                // A press records the pointer position so the next pan delta starts from zero,
                // then tests what lies under it in the world.
                if (!ButtonRotation.EnableGamepad && Input.GetMouseButtonDown(0))
                {
                    oldX = pos.x;
                    oldY = pos.y;

                    Collider2D col = Physics2D.OverlapPoint(attachedCamera.ScreenToWorldPoint(pos));

                    if (col != null)
                    {
                        Soldier myCollSoldier = col.GetComponent<Soldier>();

                        if (myCollSoldier != null)
                        {
                            // A ready soldier is only remembered and timestamped here; aiming
                            // starts further down once the hold lasts long enough.
                            if (myCollSoldier.IsReady())
                            {
                                selectedSoldier = myCollSoldier;
                                timeWhenSelectedSoldier = Time.time;
                            }
                            else
                            {
                                selectedSoldier = null;
                                invalidOptionNotification.Instantiate(transform);
                                state = UsingState.WAITING;
                            }
                        }
                        else
                        {
                            // Pressing on empty space or on anything that is not a soldier starts
                            // panning, if panning is enabled.
                            if (panningEnabled)
                                state = UsingState.PANNING;
                            else
                                state = UsingState.WAITING;
                        }
                    }
                    else
                    {
                        if (panningEnabled)
                            state = UsingState.PANNING;
                        else
                            state = UsingState.WAITING;
                    }
                }
                else if (ButtonRotation.EnableGamepad)
                {
                    if ((Mathf.Abs(Input.GetAxis(horizontalAxisCamera)) >= PANN_THRESHOOLD ||
                        Mathf.Abs(Input.GetAxis(verticalAxisCamera)) >= PANN_THRESHOOLD)
                        && state == UsingState.WAITING)
                    {
                        state = UsingState.PANNING;
                    }
                }
                // While the button is held on the same soldier, AIMING starts after
                // soldierActivationTime: pressed at 3.00 s and still on it at 3.10 s, aiming
                // starts at 0.1 s activation time; sliding off drops the selection.
                if (!ButtonRotation.EnableGamepad && Input.GetMouseButton(0) && selectedSoldier != null)
                {
                    Collider2D col = Physics2D.OverlapPoint(attachedCamera.ScreenToWorldPoint(pos));

                    if (col != null)
                    {
                        Soldier myCollSoldier = col.GetComponent<Soldier>();
                        if (myCollSoldier != selectedSoldier)
                        {
                            selectedSoldier = null;
                        }
                        else if (Time.time - timeWhenSelectedSoldier >= soldierActivationTime && selectedSoldier != null)
                        {
                            state = UsingState.AIMING;
                            Time.timeScale = 1;

                            startedAimingNotification.Instantiate(selectedSoldier.transform);
                        }
                    }
                }

                // A release before aiming started drops the pending selection.
                if (!ButtonRotation.EnableGamepad && Input.GetMouseButtonUp(0) && state == UsingState.WAITING)
                {
                    selectedSoldier = null;
                }

                if (ButtonRotation.EnableGamepad && state == UsingState.WAITING)
                {
                    // Gamepad aiming needs the rotation cursor over a ready soldier, and aims with
                    // the soldier that the cursor is over.
                    if (Mathf.Abs(Input.GetAxis(horizontalAxisShoot)) > AIM_THRESHOLD ||
                        Mathf.Abs(Input.GetAxis(verticalAxisShoot)) > AIM_THRESHOLD ||
                        Input.GetButtonUp(shootButton))
                    {
                        // br is used here without a check, so gamepad mode relies on the
                        // ButtonRotationIngame that Start looked up.
                        if (br.IsOverSoldier() && br.IsEnabled()
                            && br.GetActiveButton().GetComponent<Soldier>().IsReady())
                        {
                            if (debug)
                                Debug.Log("Start aiming with gamepad");
                            selectedSoldier = br.GetActiveButton().GetComponent<Soldier>();
                            state = UsingState.AIMING;
                            Time.timeScale = 1;

                            startedAimingNotification.Instantiate(selectedSoldier.transform);
                        }
                    }
                }

                if (ButtonRotation.EnableGamepad && state == UsingState.WAITING)
                {
                    // Fires on the frame a shoulder button is let go: last frame's value was
                    // non-zero and this frame's is zero, because the last values are only updated
                    // at the end of Update.
                    if ((lasthorizontalAxisSoldiersPositive != 0 && Input.GetAxis(horizontalAxisSoldiersPositive) == 0)
                    || (lasthorizontalAxisSoldiersNegative != 0 && Input.GetAxis(horizontalAxisSoldiersNegative) == 0))
                    {
                        if (debug)
                            Debug.Log("Switch soldiers");
                        // Right shoulder alone gives a positive value and moves the cursor right,
                        // left shoulder alone moves it left; equal values cancel and nothing
                        // switches.
                        float horizontalValueForSoldierSwitching = lasthorizontalAxisSoldiersPositive - lasthorizontalAxisSoldiersNegative;

                        if (horizontalValueForSoldierSwitching < 0)
                        {
                            if (br.AllowSwitching(ButtonRotation.Direction.left))
                                br.GoLeft();
                        }
                        else if (horizontalValueForSoldierSwitching > 0)
                        {
                            if (br.AllowSwitching(ButtonRotation.Direction.right))
                                br.GoRight();
                        }

                    }
                }
            }
            if (state == UsingState.TAILING)
            {
                // Any mouse hold stops the drift at once.
                if (Input.GetMouseButton(0))
                {
                    state = UsingState.WAITING;
                }
                else
                {
                    // A tail of 10 pixels falls to 8, 6.4 and so on, dropping below 1 after 11
                    // frames; the last step still moves the camera.
                    tailX = tailX * .8f;
                    tailY = tailY * .8f;

                    if (Mathf.Abs(tailX) < 1 && Mathf.Abs(tailY) < 1)
                    {
                        state = UsingState.WAITING;
                    }

                    // Subtracting the world point of screen origin turns the pixel tail into a
                    // world offset; the y part is scaled by 2.3 and applied to this transform.
                    Vector3 delta = Camera.main.ScreenToWorldPoint(new Vector3(tailX, tailY, 0)) - Camera.main.ScreenToWorldPoint(Vector3.zero);   //calculate delta
                    Vector3 newPosition = new Vector3(transform.position.x - delta.x, transform.position.y - (delta.y * 2.3f), transform.position.z);

                    transform.position = newPosition;
                }
            }
            // Runs every frame in every input state; the reset on press keeps the first pan frame
            // from jumping.
            deltaX = pos.x - oldX;
            deltaY = pos.y - oldY;

            oldX = pos.x;
            oldY = pos.y;

            if (!ButtonRotation.EnableGamepad && state == UsingState.PANNING)
            {
                // On release the last frame's pointer movement becomes the tail speed for TAILING.
                if (Input.GetMouseButtonUp(0))
                {
                    tailX = deltaX;
                    tailY = deltaY;
                    state = UsingState.TAILING;
                }
                else if (Input.GetMouseButton(0))
                {
                    // Differencing two ScreenToWorldPoint results turns a pixel delta into a world
                    // delta without the camera offset; negating it makes the world follow the
                    // pointer.
                    Vector3 delta = attachedCamera.ScreenToWorldPoint(new Vector3(deltaX, deltaY, 0)) -
                        attachedCamera.ScreenToWorldPoint(new Vector3(0, 0, 0));   //calculate delta
                    delta.x = -delta.x;
                    delta.y = -delta.y;
                    delta.z = 0;
                    Vector3 newPosition = attachedCamera.transform.position + delta;

                    attachedCamera.transform.position = newPosition;
                }
            }
            if (ButtonRotation.EnableGamepad && state == UsingState.PANNING)
            {
                if (Mathf.Abs(Input.GetAxis(horizontalAxisCamera)) >= PANN_THRESHOOLD ||
                     Mathf.Abs(Input.GetAxis(verticalAxisCamera)) >= PANN_THRESHOOLD)
                {
                    Vector3 deltaPandning = new Vector3();

                    // The vertical stick value is negated before use; each axis moves 20 world
                    // units per second at full deflection.
                    deltaPandning.x = Input.GetAxis(horizontalAxisCamera) * pannSpeedVerticalPad * Time.deltaTime;
                    deltaPandning.y = -Input.GetAxis(verticalAxisCamera) * pannSpeedHorizontalPad * Time.deltaTime;
                    deltaPandning.z = 0;

                    Vector3 newPosition = attachedCamera.transform.position + deltaPandning;

                    attachedCamera.transform.position = newPosition;
                }
                else
                {
                    // When the stick falls below the threshold, the camera's last one-frame
                    // displacement becomes the tail speed.
                    tailX = (attachedCamera.transform.position - lastCameraPosition).x;
                    tailY = (attachedCamera.transform.position - lastCameraPosition).y;
                    state = UsingState.TAILING;
                }
            }
        }
        // Stored after all of this frame's moves so the next frame sees exactly one frame of
        // displacement.
        lastCameraPosition = attachedCamera.transform.position;

        // Runs in every state, so D-pad changes made before aiming carry into the next aim:
        // holding right for 0.5 s adds 90 degrees, and pressing up lowers shootForce.
        if (ButtonRotation.EnableGamepad)
        {
            shootAngle += Input.GetAxis(digitalHorizontalAxisShoot) * Time.deltaTime * rotationSpeed;
            shootForce -= Input.GetAxis(digitalVerticalAxisShoot) * Time.deltaTime * drawSpeed;
            shootForce = Mathf.Clamp(shootForce, minShootForce, drawSpeed);
            lasthorizontalAxisSoldiersPositive = Input.GetAxis(horizontalAxisSoldiersPositive);
            lasthorizontalAxisSoldiersNegative = Input.GetAxis(horizontalAxisSoldiersNegative);
        }
    }

    public bool IsNagigationAllowed()
    {
        // Only WAITING counts as free navigation; MoveToPosition uses this to decide whether a
        // move is under way.
        return state == UsingState.WAITING;
    }

    public void StopAiming()
    {
        // Only AIMING is left; the visuals are hidden by the next Update, while time scale and
        // selectedSoldier stay as they are.
        if (state == UsingState.AIMING)
        {
            state = UsingState.WAITING;
        }
    }

    public delegate void Callback();


    /// <summary>
    /// Runs once when MOVING ends, then is cleared.
    /// </summary>
    Callback afterReachTargetPositionAction;
    public void MoveToPosition(Vector2 targetPosition, Callback callbackWhenReachedPosition,
        Soldier shownSoldier = null, bool allowDisruptingOldMoving = true)
    {
        // With allowDisruptingOldMoving false the running move is stopped first, so its callback
        // fires before being replaced; with the default true the old callback is overwritten
        // without running.
        if (!IsNagigationAllowed() && !allowDisruptingOldMoving)
            StopMoveToPosition();

        this.targetPosition = targetPosition;
        afterReachTargetPositionAction = callbackWhenReachedPosition;
        // Setting MOVING also ends any aiming or panning, because Update skips all input while
        // moving.
        state = UsingState.MOVING;

        // Also points the gamepad selection (the rotation cursor) at shownSoldier.
        if (shownSoldier != null)
        {
            ButtonRotationIngame buttonRotationIngame = FindObjectOfType<ButtonRotationIngame>();

            if (buttonRotationIngame)
            {
                if (shownSoldier.GetComponent<EmptyButton>())
                {

                    buttonRotationIngame.SetActiveButton(shownSoldier.GetComponent<EmptyButton>());
                }
                else
                {
                    // Logged when the soldier has no EmptyButton, so the cursor cannot be pointed
                    // at it.
                    Debug.LogError("Found Knight without Button " + shownSoldier.name);
                }
            }
            else
            {
                if (ButtonRotation.EnableGamepad)
                    Debug.LogError("No ButtonRotationIngame found");
            }
        }
    }

    public void StopMoveToPosition()
    {
        // The state is set to WAITING before the callback runs, so a callback that enters a new
        // state, as FollowTransform does from the follow branch, keeps that state.
        state = UsingState.WAITING;

        if (afterReachTargetPositionAction != null)
        {
            afterReachTargetPositionAction();
        }
        afterReachTargetPositionAction = null;
    }

    Transform followedTransform;
    float followedOldX, followedOldY;
    public void FollowTransform(Transform t)
    {
        followedTransform = t;
        // Recording the start position makes the first follow frame move the camera by zero.
        followedOldY = followedTransform.position.y;
        followedOldX = followedTransform.position.x;
        state = UsingState.FOLLOWTRANSFORM;
    }

    public void StopFollowingTransform()
    {
        // Also cancels MOVING, but without running the pending callback, unlike
        // StopMoveToPosition.
        if (state == UsingState.FOLLOWTRANSFORM)
        {
            followedTransform = null;
            state = UsingState.WAITING;
        }
        else if (state == UsingState.MOVING)
        {
            state = UsingState.WAITING;
        }
    }
}
