using UnityEngine;

/// <summary>
/// Player spawn and goal. 
/// </summary>
[AddComponentMenu("Level Setup/Home Base")]
public class HomeBase : Obstacle
{
    public TextMesh descriptionTextMesh;
    public Bar lifeBar;
    public Material enemyflag;
    public Material friendlyflag;
    public Renderer flagRenderer;

    public int homeBaseIndex;
    public int points;

    protected override void Awake()
    {
        base.Awake();
        // These handlers keep lifeBar equal to hitpoints after damage and whenever the base is
        // shown again.
        OnDamage += DamageHandler;
        OnShow += HomeBase_OnShow;
    }

    /// <summary>
    /// Sets the flag to enemy or friendly color
    /// </summary>
    /// <param name="isEnemyFlag">True for enemy color, false for friendly color</param>
    public void SetFlag(bool isEnemyFlag)
    {
        if (isEnemyFlag)
        {
            flagRenderer.material = enemyflag;
        }
        else
        {
            flagRenderer.material = friendlyflag;
        }
    }

    public override void Start()
    {
        base.Start();
        if (lifeBar)
        {
            // Current is zeroed before Max changes, then set to full hitpoints.
            lifeBar.Current = 0.0f;
            lifeBar.Max = hitpoints;
            lifeBar.Current = hitpoints;
        }
    }

    public override int Points()
    {
        return points;
    }

    void HomeBase_OnShow(Obstacle obj)
    {
        if (lifeBar) lifeBar.Current = hitpoints;
    }


    void DamageHandler(Obstacle damaged, Obstacle damaging, int damage)
    {
        // Reads hitpoints instead of subtracting damage, so the bar shows whatever the base
        // actually applied. A base without a life bar has nothing to show.
        if (lifeBar) lifeBar.Current = hitpoints;
    }
}
