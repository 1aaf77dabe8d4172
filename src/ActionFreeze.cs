/*
 * Freezes the action's targets for a set time. After Delay seconds each target gets an outline, a
 * blue tint and a paused animator. Once Delay plus Duration has passed, the same steps are undone
 * with a wider per-target stagger. Update adds up the time, starts the freeze and finally disables
 * the component.
 */
using UnityEngine;

public class ActionFreeze : ActionModifier
{
    public float Delay;

    public float Duration;
    private float timer;
    private bool isFrozen;
    public float Strength = 2f;
    public float PerEnemyDelay = 0.2f;
    public float PerEnemyBreakDelay = 0.2f;

    // Use this for initialization
    private void Start()
    {
        // With no delay the freeze happens before the first Update, so Update goes straight to the
        // thaw check.
        if (Delay == 0)
        {
            Freeze();
        }
    }

    private void Freeze()
    {
        isFrozen = true;
        ExecuteOnTargets(FreezeMonster, PerEnemyDelay);
    }

    private void FreezeMonster(Monster monster)
    {
        MonsterOutline outline = monster.GetComponent<MonsterOutline>();
        // An existing outline is reused, or else one is added, so UnfreezeMonster can rely on one
        // being present.
        if (outline == null)
            outline = monster.gameObject.AddComponent<MonsterOutline>();

        outline.Init(new Color(0.6f, 1f, 1f, 0.6f), Strength, 1f);

        monster.Sprite.color = new Color(0.2f, 0.4f, 0.8f, 1f);
        monster.Animator.Pause();
        ColorTweenOverwriter.Add(monster.gameObject);
    }

    private void UnfreezeMonster(Monster monster)
    {

        MonsterOutline outline = monster.GetComponent<MonsterOutline>();
        outline.Shutdown();
        outline.enabled = false;

        monster.Sprite.color = Color.gray;
        monster.Animator.Resume();
        ColorTweenOverwriter.Disable(monster.gameObject);
    }

    // Update is called once per frame
    private void Update()
    {
        timer += Time.deltaTime;
        if (!isFrozen)
        {
            if (timer >= Delay)
            {
                Freeze();
            }
        }
        else if (timer > Delay + Duration)
        {
            // Example: Delay 0.5 and Duration 2 start the thaw after 2.5 s. With PerEnemyDelay and
            // PerEnemyBreakDelay both 0.2, the target at list index 2 thaws 0.8 s later. Disabling
            // stops Update, so the thaw is scheduled once.
            ExecuteOnTargets(UnfreezeMonster, PerEnemyDelay + PerEnemyBreakDelay);
            enabled = false;
        }
    }
}
