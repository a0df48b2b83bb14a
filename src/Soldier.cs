using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

/// <summary>
/// Soldier class, derives from Obstacle.
/// You can use this component to:
/// Set and access items
/// Manage soldier data and data persistence in the playerpref
/// Syncronize soldier data
/// Set soldier specific animations and special effects
/// Create a soldier for competition
/// </summary>
public class Soldier : Obstacle
{
    #region constants
    public const ItemLabels DEF_WEAPON = ItemLabels.weaponFist;
    public const ItemLabels DEF_SHIELD = ItemLabels.shieldFist;
    public const ItemLabels DEF_BOOTS = ItemLabels.bareFeet;
    public const float DEF_SOLDIER_MASS = 10.0f;
    private const int SOLDIER_DEF_VALUE = 50;
    // naming conventions for soldier data PlayerPref fields
    private const string SOLDIER_WEAPONID_FIELD_PREFIX = "soldierweaponID";
    private const string SOLDIER_SHIELDID_FIELD_PREFIX = "soldierarmorID";
    private const string SOLDIER_BOOTSID_FIELD_PREFIX = "soldierbootsID";
    private const string SOLDIER_ID_PREFIX = "soldierID";
    private const string SOLDIER_NAME_FIELD_PREFIX = "soldiername";
    private const string SOLDIER_DEAD_FIELD_PREFIX = "soldierdead";
    // naming conventions for animations
    private const string ANIMATION_NAME_SOLDIER_ATTACK = "soldier_attacking";
    private const string ANIMATION_NAME_RIGHT_SOLDIER_ATTACK = "soldier_attacking_right";
    private const string ANIMATION_NAME_SOLDIER_IDLE = "soldier_idle";
    private const string ANIMATION_NAME_SOLDIER_IDLE_LEFT = "soldier_idle_left";
    private const string ANIMATION_NAME_BLINKING = "blinking";
    // naming conventions for animator parameters
    private const string ANIMATION_PARAMETER_ATTACKING = "attacking";
    private const string ANIMATION_PARAMETER_BREATHING = "soldier_breathing";
    private const string ANIMATION_PARAMETER_STOMP = "stomp";

    // id info
    private const string INVALID_ID = "invalid";

    // Constants for Lord / Soldier Wars
    public const float accelerationForce = 20f; // 20f base acceleration force for every character
    #endregion

    #region enums

    /// <summary>
    /// Local soldier rotation state
    /// </summary>
    private enum FlipState { none, draw, snapBack }

    private const char SEP_CHAR = '%';
    #endregion

    #region fields

    #region Setup inspector fields

    // soldier setup fields
    public bool isValid;
    public TextMesh nameTextMesh;
    public Bar lifeBar; // Health bar
    public GameObject lifeBarBackground; // A unity gameobject for the visibility of the bar 
    public Renderer headRenderer;
    public Transform mirroredTransform; // A transform of the soldier for mirroring
    public Transform attackArm;
    public Transform bootsMaster;
    public int soldierOwner;
    public int soldierIndex;
    public GameObject halo;

    public Animator idleAnimation, attackAnimation, stompAnimation;
    public GameObject eyeBlinker;
    [SerializeField]
    private int skipTurns;
    public float torque;
    public bool destroyOnCollision;
    public float attackAnimationVelocity = 5.0f;
    public float attackAnimationSpeedFactor = 1.0f;
    public float drawSpeed = 3f;
    public float snapBackSpeed = 15f;
    public bool hitTouchingObstaclesAtShoot = true;
    private string id = INVALID_ID;
    private string description = "invalid";
    private float mass = DEF_SOLDIER_MASS;

    private static readonly float MAX_DRAW_ANGLE = -1f;
    #endregion

    private FlipState flipState;
    private bool cpuSoldier;
    private SoldierState state;
    private Vector2 oldForce;
    private GameObject lastProjectile;
    private bool simulating;

    /// <summary>
    /// The slot of the soldier in the soldier data base. used for syncronization
    /// </summary>
    public int slot { get; private set; }

    #region vectors and quaternions

    private Vector3 textOffset;
    private Vector3 lifeBarOffset;
    private Vector3 lifeBarBackgroundOffset;
    private Quaternion targetRotation = Quaternion.identity;

    #endregion

    /// <summary>
    /// Represents the players name assigned to a soldier.
    /// </summary>
    public string Description
    {
        get { return description; }
        set
        {
            description = value;
            UpdateNamefield();
        }
    }

    /// <summary>
    /// Equips a soldier with a new itemtype
    /// </summary>
    /// <param name="category">Item category</param>
    /// <param name="newItemIndex">Item Lable</param>
    public void SetItem(ItemCategory category, ItemLabels newItemIndex)
    {
        GameObject itemOb = Item.LoadPrefab(category, newItemIndex);
        switch (category)
        {
            case ItemCategory.weapon:
                Weapon weapon = itemOb.GetComponent<Weapon>();
                weapon.transform.parent = attackArm;
                weapon.transform.localPosition = new Vector3();
                // Items for owner 1 are mirrored on x so they face the other side.
                weapon.transform.localScale = new Vector3(soldierOwner == 0 ? 1 : -1, 1, 1);
                weapon.transform.rotation = attackArm.rotation;
                Weapon = weapon;
                break;
            case ItemCategory.boots:
                Boots boots = itemOb.GetComponent<Boots>();
                // Boots attach to bootsMaster when it is assigned, otherwise to the mirrored
                // transform.
                boots.transform.parent = bootsMaster ? bootsMaster : mirroredTransform;
                boots.transform.localPosition = new Vector3();

                boots.transform.localScale = new Vector3(soldierOwner == 0 ? 1 : -1, 1, 1);

                boots.transform.rotation = transform.rotation;
                Boots = boots;
                break;
            case ItemCategory.shield:
                Shield shield = itemOb.GetComponent<Shield>();
                shield.transform.parent = mirroredTransform;
                shield.transform.localPosition = new Vector3();
                shield.transform.localScale = new Vector3(soldierOwner == 0 ? 1 : -1, 1, 1);
                shield.transform.rotation = transform.rotation;
                Shield = shield;
                break;
            default:
                Debug.LogError("Knight Set Item: Unknown Category '" + category + "'");
                break;
        }
        // The setters destroy the previously held item, so mass is recalculated only after the
        // replacement is in place.
        UpdateMass();
    }

    /// <summary>
    /// Gets the weapon asigned to the soldier or removes the current weapon and
    /// assign the new one.
    /// </summary>
    public Weapon Weapon
    {
        get { return weapon; }

        private set
        {
            // The old item's GameObject is destroyed before the new one is stored, so there is
            // only ever one of each category attached.
            if (weapon)
            {
                Destroy(weapon.gameObject);
            }
            weapon = value;
        }
    }

    /// <summary>
    /// Gets the shield item of the soldier or equips the soldier with the new shield item
    /// </summary>
    public Shield Shield
    {
        get { return shield; }

        private set
        {
            if (shield)
            {
                Destroy(shield.gameObject);
            }
            shield = value;
        }
    }

    /// <summary>
    /// Gets the boot item of the soldier or equips the soldier with the new boot item
    /// </summary>
    public Boots Boots
    {
        get { return boots; }

        private set
        {
            if (boots)
            {
                Destroy(boots.gameObject);
            }
            boots = value;
        }
    }

    private Weapon weapon;
    private Shield shield;
    private Boots boots;


    /// <summary>
    /// Checks if the soldier item equals the searched itemtype
    /// </summary>
    /// <param name="category">Item category</param>
    /// <param name="index">Item Lable</param>
    /// <returns>True if equal, else false</returns>
    public bool HasItem(ItemCategory category, ItemLabels index)
    {
        switch (category)
        {
            case ItemCategory.weapon:
                return Weapon.Label == index;
            case ItemCategory.boots:
                return Boots.Label == index;
            case ItemCategory.shield:
                return Shield.Label == index;
            default:
                Debug.LogError("Knight Has Item: Unknown Category '" + category + "'");
                return false;
        }
    }


    /// <summary>
    /// Returns the soldiers mass 
    /// </summary>
    public float Mass
    {
        get
        {
            // With a rigidbody present its mass is the source of truth. The setter keeps both the
            // field and the rigidbody in step.
            if (rigidbody2D)
            {
                return rigidbody2D.mass;
            }
            else
            {
                return mass;
            }
        }
        set
        {
            mass = value;
            if (rigidbody2D)
            {
                rigidbody2D.mass = value;
            }
        }
    }

    /// <summary>
    /// Calculates the soldier weight by using the base soldier weight and the weight of the items
    /// </summary>
    public void UpdateMass()
    {
        // Mass is rebuilt from the base on every call, so calling it repeatedly does not add item
        // weight twice. For example, 10 plus items weighing 2, 3 and 1 gives 16.
        Mass = DEF_SOLDIER_MASS;
        if (Weapon)
        {
            Mass += Weapon.Weight;
        }
        if (Shield)
        {
            Mass += Shield.Weight;
        }
        if (Boots)
        {
            Mass += Boots.Weight;
        }
    }

    public int SkipTurns
    {
        get { return skipTurns; }
        set
        {
            // Zero or negative values clamp to 0. The stun effect spawns only when the value
            // grows, not when it is merely set again or counted down.
            if (value <= 0)
            {
                skipTurns = 0;
            }
            else
            {
                // instantiate star over head if now stunned for more turns
                if (value > skipTurns && stunEffect)
                {
                    stunEffect.Instantiate(transform);
                }
                skipTurns = value;
            }
        }
    }
    #endregion

    #region Effects

    public Effect[] screamEffects;
    public Effect jumpEffect;
    public Effect stunEffect;
    public Effect resetEffect;
    public UnityEngine.GameObject simulationProjectilePrefab;

    #endregion

    #region Callbacks

    protected override void Awake()
    {

        base.Awake();

        #region event subscriptions
        OnHeal += HealHander;
        OnDamage += DamageHandler;
        OnShow += Soldier_OnShow;
        #endregion

        SetReady(false);
        if (lifeBar)
        {
            // The offsets are captured from the scene layout here, so Update can keep the UI at a
            // fixed distance from the soldier without inheriting its rotation.
            lifeBarOffset = transform.position - lifeBar.transform.position;
        }
        if (nameTextMesh)
        {
            textOffset = transform.position - nameTextMesh.transform.position;
        }
        if (lifeBarBackground)
        {
            lifeBarBackgroundOffset = transform.position - lifeBarBackground.transform.position;
        }

    }

    public override void Start()
    {
        base.Start();

        if (lifeBar)
        {
            // Current is zeroed before Max is set, so the bar is never above its new maximum in
            // between.
            lifeBar.Current = 0;
            lifeBar.Max = initialhitpoints;
            lifeBar.Current = initialhitpoints;
        }


        SetAttacking(false);
        PlayAttackAnimation = false;
        PlayIdleAnimation = false;

        // make soldier sleep at the beginning
        GameObjectManager.SetAsleep(gameObject);
    }

    public override void Update()
    {
        base.Update();

        #region flip state
        switch (flipState)
        {
            case FlipState.none:
                break;
            case FlipState.draw:
                // The rotation is set directly rather than interpolated, so draw finishes in the
                // same frame. drawSpeed is not read here.
                mirroredTransform.rotation = targetRotation;
                if (mirroredTransform.rotation == targetRotation)
                {
                    flipState = FlipState.none;
                }
                break;
            case FlipState.snapBack:
                // The lerp factor scales with frame time, so snap-back speed is roughly
                // independent of frame rate. The loop stops only when the quaternion compares
                // equal to identity.
                mirroredTransform.rotation = Quaternion.Lerp(mirroredTransform.rotation, Quaternion.identity, Time.deltaTime * snapBackSpeed);
                if (mirroredTransform.rotation == Quaternion.identity)
                {
                    flipState = FlipState.none;
                }
                break;
        }
        #endregion

        #region set gui elements
        if (nameTextMesh != null)
        {
            // make text fixed to rotation
            nameTextMesh.transform.rotation = Quaternion.identity;
            // make text follow the soldier postion
            nameTextMesh.transform.position = transform.position - textOffset;
        }
        if (lifeBar)
        {
            // make text fixed to rotation
            lifeBar.transform.rotation = Quaternion.identity;
            // make text follow the soldier postion
            lifeBar.transform.position = transform.position - lifeBarOffset;
        }
        if (lifeBarBackground)
        {
            // make background fixed to rotation
            lifeBarBackground.transform.rotation = Quaternion.identity;
            // make background follow the soldier postion
            lifeBarBackground.transform.position = transform.position - lifeBarBackgroundOffset;
        }
        if (halo)
        {
            halo.SetActive(!ButtonRotation.EnableGamepad && state == SoldierState.ready && MatchCamera.Instance.state != UsingState.AIMING);
        }
        #endregion

        #region set animation

        // adjust attack animation speed to velocity
        attackAnimation.speed = rigidbody2D && rigidbody2D.velocity.magnitude > 0 ? rigidbody2D.velocity.magnitude * attackAnimationSpeedFactor : 1.0f;

        // The attack animation plays only while the soldier is attacking and moving at least
        // attackAnimationVelocity. At slower speed both this flag and the idle flag are false.
        PlayAttackAnimation = attacking && rigidbody2D.velocity.magnitude >= attackAnimationVelocity;
        PlayIdleAnimation = !PlayAttackAnimation && !attacking;

        #endregion
    }

    protected override void OnCollisionEnter2D(Collision2D collision)
    {
        base.OnCollisionEnter2D(collision);
        flipState = FlipState.snapBack;
    }

    #endregion

    /// <summary>
    /// Plays the attack animation once at normal speed
    /// </summary>
    public void PlayAttackAnimationOnce()
    {
        attackAnimation.speed = 1.0f;
        attackAnimation.Play(ANIMATION_NAME_SOLDIER_ATTACK);
    }

    /// <summary>
    /// Rotates the soldier towards the given aiming angle
    /// </summary>
    /// <param name="angle">the angle in degrees</param>
    public void Draw(float angle)
    {
        // MAX_DRAW_ANGLE is negative, so the clamp is skipped. A non-negative value would limit
        // the angle to ±that value.
        if (MAX_DRAW_ANGLE >= 0)
        {
            angle = Mathf.Clamp(angle, -MAX_DRAW_ANGLE, MAX_DRAW_ANGLE);
        }
        targetRotation = Quaternion.Euler(0, 0, angle);
        flipState = FlipState.draw;
    }

    /// <summary>
    /// Rotates the soldier back to its neutral rotation
    /// </summary>
    public void SnapBack()
    {
        flipState = FlipState.snapBack;
    }

    public override bool BlockAI()
    {
        return soldierOwner == 1;
    }

    /// <summary>
    /// The value of the soldier: the base value plus the value of the equipped items
    /// </summary>
    /// <returns>the points of the soldier</returns>
    public override int Points()
    {
        int points = SOLDIER_DEF_VALUE;
        if (Weapon)
        {
            points += Weapon.value;
        }
        // Value is added only for the items that are equipped, on top of a base of 50. For
        // example, items worth 10, 20 and 5 give 85.
        if (shield)
        {
            points += Shield.value;
        }
        if (boots)
        {
            points += Boots.value;
        }
        return points;
    }

    private bool PlayAttackAnimation
    {
        get
        {
            return playAttackAnimation;
        }
        set
        {
            if (attackAnimation)
            {
                attackAnimation.SetBool(ANIMATION_PARAMETER_ATTACKING, value);
            }
            playAttackAnimation = value;
        }
    }
    private bool PlayIdleAnimation
    {
        get
        {
            return playIdleAnimation;
        }
        set
        {
            if (idleAnimation)
            {
                idleAnimation.enabled = value;
            }
            if (eyeBlinker)
            {
                // when playing soldier IDLE animation, also blinking animation for eyes of soldier should play
                eyeBlinker.SetActive(value && !cpuSoldier);
            }
            // make sure that the eye blinking animation from animator starts in the beginning and it is delayed end desynced.
            // This is only done once, when state is changed.
            if (!playIdleAnimation && eyeBlinker && eyeBlinker.activeSelf && value)
            {
                eyeBlinker.GetComponent<Animator>().Play(ANIMATION_NAME_BLINKING, 0, UnityEngine.Random.Range(0.0f, 5.0f));
            }
            // make sure that idle animation from animator starts in the beginning, delayed and desynced
            // again this is only done once when state is changed.
            if (!playIdleAnimation && idleAnimation)
            {
                idleAnimation.Play(ANIMATION_PARAMETER_BREATHING, 0, UnityEngine.Random.Range(0.0f, 2.0f));
            }
            playIdleAnimation = value;
        }
    }
    private bool playAttackAnimation = true;
    private bool playIdleAnimation = true;

    private void Soldier_OnShow(Obstacle obj)
    {
        if (lifeBar)
        {
            lifeBar.Current = hitpoints;
        }
    }


    /// <summary>
    /// Listener for heal event. Updates the TextMesh for the lifebar.
    /// </summary>
    /// <param name="o">the object healed (self)</param>
    /// <param name="newHitpointValue">the new hitpoint value of the healed object (self)</param>
    private void HealHander(Obstacle o, int newHitpointValue)
    {
        if (lifeBar)
        {
            lifeBar.Current = hitpoints;
        }
    }

    /// <summary>
    /// Listener for damage event. Updates the TextMesh for the lifebar.
    /// </summary>
    /// <param name="damagedOb">the object damaged (self)</param>
    /// <param name="damagingOb">the object that damaged this object</param>
    /// <param name="damage">the amount of damage done</param>
    private void DamageHandler(Obstacle damagedOb, Obstacle damagingOb, int damage)
    {
        if (lifeBar)
        {
            lifeBar.Current = hitpoints;
        }
    }

    /// <summary>
    /// Determines whether this soldier is owned by the local player
    /// </summary>
    /// <returns>true if owned, false elsewise</returns>
    bool IsPlayersSoldier(int playerIndex)
    {
        return soldierOwner == playerIndex;
    }

    /// <summary>
    /// Determines whether this soldier is mirrored
    /// </summary>
    /// <returns>true if mirrored</returns>
    bool IsMirrored()
    {
        return transform.localScale.x < 0;
    }

    /// <summary>
    /// Updates the TextMesh that displays the soldier description
    /// </summary>
    void UpdateNamefield()
    {
        if (nameTextMesh != null)
        {
            nameTextMesh.text = Description;
        }
    }

    //Hit all touching obstacles (if hitTouchingObstaclesAtShoot is true)
    void HitAllTouchingObstacles()
    {
        CollisionList2D list = GetComponent<CollisionList2D>();
        foreach (GameObject go in list.GetCollidingObjects())
        {
            Obstacle ob = go.GetComponent<Obstacle>();
            if (ob != null && !ob.isIndestructible && ob.IsAlive())
            {
                Weapon.Use(this, ob);
            }
        }
    }


    /// <summary>
    /// A method to transfer the formated data about all soldiers to a string
    /// </summary>
    /// <returns></returns>
    public static string GetDataOfAllSoldiersAsString()
    {
        List<string> fields = new List<string>();
        // Six slots are always written, whether or not a soldier exists in a slot. Each slot adds
        // six fields, and every field, including the last, is followed by SEP_CHAR, so splitting
        // the result gives 36 fields plus one trailing empty entry.
        for (int i = 0; i < 6; i++)
        {
            fields.Add(Enum.GetName(typeof(ItemLabels), GetItem(i, ItemCategory.weapon)));
            fields.Add(Enum.GetName(typeof(ItemLabels), GetItem(i, ItemCategory.shield)));
            fields.Add(Enum.GetName(typeof(ItemLabels), GetItem(i, ItemCategory.boots)));
            // Names come back from GetName with all white space removed. A name that contains
            // SEP_CHAR would still shift every later field when the string is split.
            fields.Add(GetName(i));
            fields.Add(GetDead(i).ToString());
            fields.Add(GetIDInPlayerPrefs(i));
        }
        StringBuilder s = new StringBuilder();
        foreach (string field in fields)
        {
            s.Append(field);
            s.Append(SEP_CHAR);
        }
        return s.ToString();
    }

    /// <summary>
    /// A method to transfer the formated data about all soldiers stored in a string into the script
    /// </summary>
    /// <param name="soldiers">list of all soldiers from the database</param>
    /// <param name="s">containing the data string</param>
    public static void LoadSoldiersFromString(List<Soldier> soldiers, string s)
    {
        // The string holds six fields per soldier in the order weapon, shield, boots, name, dead
        // flag, id, as written by GetDataOfAllSoldiersAsString. Soldier i therefore starts at
        // field i * 6, so soldier 2 reads fields 12 to 17.
        List<string> fields = new List<string>(s.Split(SEP_CHAR));
        for (int i = 0; i < soldiers.Count; ++i)
        {
            soldiers[i].SetItem(ItemCategory.weapon, (ItemLabels)Enum.Parse(typeof(ItemLabels), fields[(i * 6) + 0]));
            soldiers[i].SetItem(ItemCategory.shield, (ItemLabels)Enum.Parse(typeof(ItemLabels), fields[(i * 6) + 1]));
            soldiers[i].SetItem(ItemCategory.boots, (ItemLabels)Enum.Parse(typeof(ItemLabels), fields[(i * 6) + 2]));
            soldiers[i].Description = fields[(i * 6) + 3];
            soldiers[i].slot = i;
            soldiers[i].isValid = true;
            // The stored field records whether the soldier is dead, so it is negated here: "False"
            // makes the soldier visible.
            bool soldierVisible = !bool.Parse(fields[(i * 6) + 4]);
            soldiers[i].id = fields[(i * 6) + 5];
            if (soldierVisible)
            {
                soldiers[i].Show();
            }
            else
            {
                soldiers[i].Hide();
            }
        }
    }

    /// <summary>
    /// This method creates a List of string to synchronize with the other player
    /// The list contains in the following order:
    ///  1. Weapon
    ///  2. Shield
    ///  3. Boots
    ///  4. Name
    ///  5. Skip Turns
    ///  6. soldier ID
    /// Use the read method to read the string list
    /// </summary>
    /// <returns>The string list used in sync</returns>
    public override List<string> GetSyncData()
    {
        // The fields are appended after the base Obstacle data. ReadSyncData must read them back
        // in exactly this order and count: three item names, name, skip turns, id.
        List<string> l = base.GetSyncData();
        // An unequipped soldier has no item objects to read labels from, so the fist and bare-feet
        // defaults are sent instead, which keeps the field count at six.
        if (isValid)
        {
            l.Add(Enum.GetName(typeof(ItemLabels), Weapon.Label));
            l.Add(Enum.GetName(typeof(ItemLabels), Shield.Label));
            l.Add(Enum.GetName(typeof(ItemLabels), Boots.Label));
        }
        else
        {
            // default if soldier is not equipped
            l.Add(Enum.GetName(typeof(ItemLabels), ItemLabels.weaponFist));
            l.Add(Enum.GetName(typeof(ItemLabels), ItemLabels.shieldFist));
            l.Add(Enum.GetName(typeof(ItemLabels), ItemLabels.bareFeet));
        }
        l.Add(Description);
        l.Add(SkipTurns.ToString());
        l.Add(id);
        return l;
    }

    /// <summary>
    /// Method to read syncronisation data after syncronising. Load the data from the string into the script.
    /// </summary>
    /// <param name="data"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    public override int ReadSyncData(List<string> data, int index)
    {
        // The base class consumes its own fields first and returns the index where this soldier's
        // six fields begin.
        index = base.ReadSyncData(data, index);
        SetAttacking(false);
        // Items and name are only taken from the data the first time. Once isValid is set, later
        // syncs update only skip turns, id and the life bar.
        if (!isValid)
        {
            // set soldier data if soldier is not yet equipped and valid
            SetItem(ItemCategory.weapon, (ItemLabels)Enum.Parse(typeof(ItemLabels), data[index]));
            SetItem(ItemCategory.shield, (ItemLabels)Enum.Parse(typeof(ItemLabels), data[index + 1]));
            SetItem(ItemCategory.boots, (ItemLabels)Enum.Parse(typeof(ItemLabels), data[index + 2]));
            Description = data[index + 3];
            UpdateMass();
        }
        SkipTurns = int.Parse(data[index + 4]);
        GameObjectManager.SetAsleep(gameObject);
        isValid = true;
        if (lifeBar)
        {
            lifeBar.Current = hitpoints;
        }
        id = data[index + 5];
        // Six fields were consumed, so the next reader starts right after the id.
        return index + 6;
    }

    /// <summary>
    /// Attack method for soldiers. calls the weapon "use method" using this soldier as attacker and
    /// given obstacle as attacked.
    /// </summary>
    /// <param name="other">the attacked obstacle</param>
    public override void Attack(Obstacle other)
    {
        base.Attack(other);
        Weapon.Use(this, other);
    }


    #region soldier data databank methods
    /// <summary>
    /// Set the soldier as attacking or not attacking.
    /// </summary>
    /// <param name="value">true for attacking, false for not attacking</param>
    public void SetAttacking(bool value)
    {
        attacking = value;
    }

    /// <summary>
    /// Create a new soldier in a slot, setting all necessary databank entries.
    /// </summary>
    ///<param name="slot">the databank slot to store the soldier</param>
    public static void Create(int slot)
    {
        // set up new soldier naming convention
        string name = ItemStore.GetNewSoldierName(GetUsedNames());
        // set fist equipment
        SaveItem(slot, ItemCategory.weapon, ItemLabels.weaponFist);
        SaveItem(slot, ItemCategory.shield, ItemLabels.shieldFist);
        SaveItem(slot, ItemCategory.boots, ItemLabels.bareFeet);
        SetID(slot, GenerateID());
        SaveName(slot, name);
        // to make soldier visible, save it as not dead
        SaveDead(slot, false);
        // assign starting soldier equipment (either weapon, shield or boots), simulating game rule
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                SaveItem(slot, ItemCategory.weapon, ItemLabels.weapon0);
                break;
            case 1:
                SaveItem(slot, ItemCategory.shield, ItemLabels.shield0);
                break;
            case 2:
                SaveItem(slot, ItemCategory.boots, ItemLabels.boots0);
                break;
            default:
                Debug.LogError("Invalid value for soldier start item!");
                break;
        }
    }
    /// <summary>
    /// Reset the current soldier to a new one
    /// </summary>
    public void Reset()
    {
        // Reset keeps the current slot, so the new soldier overwrites that slot's stored data.
        slot = slot;
        SetAttacking(false);
        SetItem(ItemCategory.weapon, ItemLabels.weaponFist);
        SetItem(ItemCategory.shield, ItemLabels.shieldFist);
        SetItem(ItemCategory.boots, ItemLabels.bareFeet);
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                SetItem(ItemCategory.weapon, ItemLabels.weapon0);
                break;
            case 1:
                SetItem(ItemCategory.shield, ItemLabels.shield0);
                break;
            case 2:
                SetItem(ItemCategory.boots, ItemLabels.boots0);
                break;
            default:
                Debug.LogError("Invalid value for soldier start item!");
                break;
        }
        Description = ItemStore.GetNewSoldierName(GetUsedNames());
        id = GenerateID();
        // obstacle fields
        initialhitpoints = 100;
        isIndestructible = false;
        SkipTurns = 0;
        isValid = true;
        Show();
        // save soldier values in playerprefs to remember them till next start
        EncryptedPlayerPrefs.SetString(SOLDIER_SHIELDID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), Shield.Label));
        EncryptedPlayerPrefs.SetString(SOLDIER_WEAPONID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), Weapon.Label));
        EncryptedPlayerPrefs.SetString(SOLDIER_BOOTSID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), Boots.Label));
        SaveDead(slot, false);
        EncryptedPlayerPrefs.SetString(SOLDIER_NAME_FIELD_PREFIX + slot, Description);
        EncryptedPlayerPrefs.SetString(SOLDIER_ID_PREFIX + slot, id);
        // flash the soldier to indicate that it has been reset
        if (resetEffect)
        {
            resetEffect.Instantiate(transform);
        }
    }

    /// <summary>
    /// Load the soldier from a given slot (from playerpref database)
    /// </summary>
    /// <param name="slot">the databank slot where the soldier is stored</param>
    public void Load(int slot)
    {
        // look up values for soldier equipement in database and set in soldier
        SetItem(ItemCategory.weapon, (ItemLabels)Enum.Parse(typeof(ItemLabels), EncryptedPlayerPrefs.GetString(SOLDIER_WEAPONID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), ItemLabels.weaponFist))));
        SetItem(ItemCategory.shield, (ItemLabels)Enum.Parse(typeof(ItemLabels), EncryptedPlayerPrefs.GetString(SOLDIER_SHIELDID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), ItemLabels.shieldFist))));
        SetItem(ItemCategory.boots, (ItemLabels)Enum.Parse(typeof(ItemLabels), EncryptedPlayerPrefs.GetString(SOLDIER_BOOTSID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), ItemLabels.bareFeet))));
        // Splitting on an empty separator array splits on white space, so concatenating the parts
        // removes all spaces from the stored name.
        Description = string.Concat(EncryptedPlayerPrefs.GetString(SOLDIER_NAME_FIELD_PREFIX + slot, string.Empty).Split(new char[] { }));
        id = GetIDInPlayerPrefs(slot);
        this.slot = slot;
        if (GetDead(slot))
        {
            Hide();
        }
        else
        {
            Show();
        }
        UpdateMass();
        isValid = true;
    }

    /// <summary>
    /// Method to get an item from the database for a soldier in slot
    /// </summary>
    /// <param name="slot">the soldier slot</param>
    /// <param name="category">the item category [weapon | shield | boots]</param>
    /// <returns>The itemLabel for a soldier item</returns>
    public static ItemLabels GetItem(int slot, ItemCategory category)
    {
        switch (category)
        {
            case ItemCategory.weapon:
                return (ItemLabels)Enum.Parse(typeof(ItemLabels), EncryptedPlayerPrefs.GetString(SOLDIER_WEAPONID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), ItemLabels.weaponFist)));
            case ItemCategory.shield:
                return (ItemLabels)Enum.Parse(typeof(ItemLabels), EncryptedPlayerPrefs.GetString(SOLDIER_SHIELDID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), ItemLabels.shieldFist)));
            case ItemCategory.boots:
                return (ItemLabels)Enum.Parse(typeof(ItemLabels), EncryptedPlayerPrefs.GetString(SOLDIER_BOOTSID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), ItemLabels.bareFeet)));
            default:
                Debug.LogError("Could not find ItemCategory " + category);
                throw new ArgumentException("Could not find ItemCategory " + category);
        }
    }

    /// <summary>
    /// set a specified soldier item into the database.
    /// </summary>
    /// <param name="slot">the soldier slot</param>
    /// <param name="category">the item category [weapon | shield | boots]</param>
    /// <param name="label">the item label of the item to set</param>
    public static void SaveItem(int slot, ItemCategory category, ItemLabels label)
    {
        switch (category)
        {
            case ItemCategory.shield:
                EncryptedPlayerPrefs.SetString(SOLDIER_SHIELDID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), label));
                break;
            case ItemCategory.weapon:
                EncryptedPlayerPrefs.SetString(SOLDIER_WEAPONID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), label));
                break;
            case ItemCategory.boots:
                EncryptedPlayerPrefs.SetString(SOLDIER_BOOTSID_FIELD_PREFIX + slot, Enum.GetName(typeof(ItemLabels), label));
                break;
            default:
                Debug.LogError("Could not find ItemCategory " + category);
                throw new ArgumentException("Could not find ItemCategory " + category);
        }
    }
    /// <summary>
    /// Get the name of a given stored in a given slot of the database
    /// </summary>
    /// <param name="slot">the slot in the database</param>
    /// <returns>the name of the soldier in the slot</returns>
    public static string GetName(int slot)
    {
        // remove white spaces if there are, because of soldier split
        return string.Concat(EncryptedPlayerPrefs.GetString(SOLDIER_NAME_FIELD_PREFIX + slot, string.Empty).Split(new char[] { }));
    }

    /// <summary>
    /// set the soldiers id in the database for the specified slot
    /// </summary>
    /// <param name="slot">the id for the</param>
    /// <param name="id">the id to set the soldier id of</param>
    private static void SetID(int slot, string id)
    {
        EncryptedPlayerPrefs.SetString(SOLDIER_ID_PREFIX + slot, id);
    }

    /// <summary>
    /// get the id of the soldier in the given slot
    /// </summary>
    /// <param name="slot">the slot to search the soldier data for</param>
    /// <returns>the id of the stored soldier</returns>
    public static string GetIDInPlayerPrefs(int slot)
    {
        return EncryptedPlayerPrefs.GetString(SOLDIER_ID_PREFIX + slot, INVALID_ID);
    }

    /// <summary>
    /// Save the name/description of the soldier in the database in the given slot
    /// </summary>
    /// <param name="slot"> the databank slot where to set the soldier</param>
    /// <param name="name">the new description/name for the soldier to set</param>
    public static void SaveName(int slot, string name)
    {
        EncryptedPlayerPrefs.SetString(SOLDIER_NAME_FIELD_PREFIX + slot, name);
    }

    /// <summary>
    ///  get if the soldier is alive or not
    /// </summary>
    /// <param name="slot">the databank slot</param>
    /// <returns>true if the soldier is dead</returns>
    public static bool GetDead(int slot)
    {
        return EncryptedPlayerPrefs.GetInt(SOLDIER_DEAD_FIELD_PREFIX + slot, 0) == 1;
    }

    /// <summary>
    /// Save the soldier, by setting it alive or dead in the given databank slot
    /// </summary>
    /// <param name="slot">the databank slot</param>
    /// <param name="dead">if the soldier is dead or not</param>
    public static void SaveDead(int slot, bool dead)
    {
        if (dead)
        {
            EncryptedPlayerPrefs.SetInt(SOLDIER_DEAD_FIELD_PREFIX + slot, 1);
        }
        else
        {
            EncryptedPlayerPrefs.SetInt(SOLDIER_DEAD_FIELD_PREFIX + slot, 0);
        }
    }


    /// <summary>
    /// Method to get a List of the indexes of all alive soldiers
    /// </summary>
    /// <returns></returns>
    public static List<int> GetAliveSoldiersIndexes()
    {
        List<int> l = new List<int>();
        // Slots 0 to 5 are checked. A slot with no stored dead flag reads as alive.
        for (int i = 0; i < 6; ++i)
        {
            if (!GetDead(i))
            {
                l.Add(i);
            }
        }
        return l;
    }

    /// <summary>
    /// Fetch the used names of the soldiers from the database and return a linklist of them
    /// used to check for duplicate soldiernames, when a new one is created randomly
    /// </summary>
    /// <returns>a linked list of the soldier descriptions</returns>
    static LinkedList<string> GetUsedNames()
    {
        LinkedList<string> names = new LinkedList<string>();
        System.String name = string.Empty;
        for (int i = 0; i < 6; ++i)
        {
            // remove white space in case of soldier split
            name = string.Concat(EncryptedPlayerPrefs.GetString(SOLDIER_NAME_FIELD_PREFIX + i, string.Empty).Split(new char[] { }));
            if (name != string.Empty)
            {
                names.AddLast(name);
            }
        }
        return names;
    }

    #endregion

    #region Create Soldier Wars stuff

    /// <summary>
    /// Equips the soldier with the given items and gives it a new name and id
    /// </summary>
    /// <param name="weapon">the weapon label</param>
    /// <param name="shield">the shield label</param>
    /// <param name="boots">the boots label</param>
    public void LoadPrefab(ItemLabels weapon, ItemLabels shield, ItemLabels boots)
    {
        SetItem(ItemCategory.weapon, weapon);
        SetItem(ItemCategory.shield, shield);
        SetItem(ItemCategory.boots, boots);
        Description = ItemStore.GetNewSoldierName(GetUsedNames());
        id = GenerateID();
        UpdateMass();
    }

    //Set the head material of the soldier depending on whether it belongs to the local player
    public void SetHeadAndRotation(bool localPlayersSoldier, bool mirror)
    {
        if (localPlayersSoldier)
        {
            // Friendly head materials are indexed by slot, so the material array needs at least as
            // many entries as there are slots.
            headRenderer.material = SoldierHead.Instance.friendlySoldierHeadMaterials[slot];
        }
        else
        {
            cpuSoldier = true;
            headRenderer.material = SoldierHead.Instance.enemySoldierHeadMaterials[0];
        }
        GameObjectManager.SetAsleep(gameObject);
    }

    //Set soldier ready according to bool isReady
    public void SetReady(bool isReady)
    {
        // A soldier that still has turns to skip stays in cooldown even when asked to become
        // ready.
        if (isReady && SkipTurns <= 0)
        {
            state = SoldierState.ready;
            GetComponent<EmptyButton>().SetClickable(true);
        }
        else
        {
            state = SoldierState.cooldown;
            EmptyButton button = GetComponent<EmptyButton>();
            if (button)
            {
                button.SetClickable(false);
            }
            // Leaving the ready state also ends the preview loop at its next check.
            simulating = false;
        }
    }
    public bool IsReady()
    {
        return state == SoldierState.ready && !(SkipTurns > 0);
    }

    //Shoot if the soldier is ready
    public void ShootIfReady(Vector2 force)
    {
        if (state == SoldierState.ready)
        {
            GameObjectManager.Instance.SetPlayersSoldiersReady(false, soldierOwner);
            if (Boots)
            {
                // Boots turn the scaled force magnitude into a speed, and the direction is kept by
                // normalising first. For example, an input magnitude of 2 becomes 40 before the
                // bonus is applied. Without boots the force is just multiplied by 20.
                float speedBoost = Boots.ComputeSpeedAfterBonus(accelerationForce * force.magnitude);
                force.Normalize();
                force *= speedBoost;
            }
            else
            {
                force *= accelerationForce;
            }
            GameLogic.Instance.ExecuteShot(force, soldierIndex);

        }
    }

    //Simulate a shot to the given force direction
    public void SimulateShot(Vector2 force)
    {
        // While a simulation loop is already running, only the force is stored. The next SimShot
        // iteration picks it up, so calling this every frame does not spawn extra projectiles.
        if (simulating)
        {
            oldForce = force;
            return;
        }
        simulating = true;
        StartNewSimulationProjectile(force);
    }

    //Create the shot and start the repeating of simulations
    private void StartNewSimulationProjectile(Vector2 force)
    {
        // This scaling must stay identical to ShootIfReady so that the preview projectile follows
        // the path of the real shot.
        if (Boots)
        {
            float speedBoost = Boots.ComputeSpeedAfterBonus(accelerationForce * force.magnitude);
            force.Normalize();
            force *= speedBoost;
        }
        else
        {
            force *= accelerationForce;
        }
        lastProjectile = (GameObject)Instantiate(simulationProjectilePrefab, transform.position, transform.rotation);
        Rigidbody2D rProjectile = lastProjectile.GetComponent<Rigidbody2D>();
        // The coroutine launches the next preview after timeBetweenSimulationShots. Each
        // projectile lives twice that long, so about two previews are visible at once, for example
        // 1 s of life at the default of 0.5 s.
        StartCoroutine(SimShot(timeBetweenSimulationShots));
        lastProjectile.GetComponent<DestroyOnTriggerEnter>().SetTime(2 * timeBetweenSimulationShots);
        // The preview takes the soldier's current mass, including item weight, so the same force
        // gives it the same acceleration as the soldier.
        rProjectile.mass = rigidbody2D.mass;
        rProjectile.AddForce(force);
        // The spin direction follows the horizontal sign of the force. A purely vertical force
        // adds no torque.
        if (force.x < 0)
        {
            rProjectile.AddTorque(torque);
        }
        else if (force.x > 0)
        {
            rProjectile.AddTorque(-torque);
        }
    }

    public float timeBetweenSimulationShots = 0.5f;
    //Repeat the shot from time to time, when simulationg is true
    private IEnumerator SimShot(float time)
    {
        GameObject projectile = lastProjectile;
        yield return new WaitForSeconds(time);
        // StopSimulation clears this flag, which ends the chain after at most one pending wait; a
        // simulation started again in the meantime has its own chain and newer projectile.
        if (simulating && projectile == lastProjectile)
        {
            StartNewSimulationProjectile(oldForce);
        }
    }

    //Stop the simulation and remove all traces
    public void StopSimulation()
    {

        simulating = false;
        if (lastProjectile)
        {
            Destroy(lastProjectile);
            // The force is only cleared when a projectile exists.
            oldForce = Vector2.zero;
        }
    }

    //The soldier shoots
    public void Shoot(Vector2 force)
    {
        //Stop the simulation
        StopSimulation();

        //If max force play the scream
        if (force.magnitude >= GetMaxForce())
        {
            screamEffects[UnityEngine.Random.Range(0, screamEffects.Length)].Instantiate(transform);
        }

        //Play the jump effect
        jumpEffect.Instantiate(transform.position - mirroredTransform.up, Quaternion.identity);

        //Play the stomp animation
        if (stompAnimation)
        {
            stompAnimation.SetTrigger(ANIMATION_PARAMETER_STOMP);
        }

        //Play the attack animation
        SetAttacking(true);

        //Reset the timer to keep him awake
        if (SleepTimer.Instance)
        {
            SleepTimer.Instance.ResetTimer();
        }

        //Hit all touching obstacles
        if (hitTouchingObstaclesAtShoot)
        {
            // Touching obstacles are hit before the force is applied, while the contacts from rest
            // are still recorded in CollisionList2D.
            HitAllTouchingObstacles();
        }

        //Add the force to the rigidbody (shoot the soldier)
        rigidbody2D.AddForce(force);

        //Add torque for spinning on impact
        if (force.x < 0)
        {
            rigidbody2D.AddTorque(torque);
        }
        else if (force.x > 0)
        {
            rigidbody2D.AddTorque(-torque);
        }
    }

    //Get the maximum force for the soldier (based on the boots currently equiped)
    public float GetMaxForce()
    {
        return Boots.ComputeSpeedAfterBonus(10000);
    }


    //Check if the id of the soldier is a valid id
    private bool IsIDValid()
    {
        return !id.Equals(INVALID_ID);
    }

    //Generate a id for the soldier (based on current time (in seconds resolution) and a random offset)
    static string GenerateID()
    {
        // The id combines the local time as text with a random float. Two soldiers created in the
        // same second differ only by the random part.
        return DateTime.Now.ToString() + UnityEngine.Random.Range(0.0f, 500.0f);
    }
    #endregion
}
