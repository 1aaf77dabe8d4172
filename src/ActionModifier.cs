/*
 * Base class for effect components attached to a BaseAction on the same object. It caches that
 * action and provides helpers that run a callback on the action's target. The target is either one
 * Monster or a MonsterList whose dead members are skipped.
 */
using UnityEngine;

public class ActionModifier : MonoBehaviour
{
    public delegate void AddQueueEntryFunction(Monster monster, float delay);

    protected BaseAction action;

    public BaseAction Action
    {
        get
        {
            // Falls back to a lookup while the cached field is null, as after PrecalculateHeal
            // clears it.
            if (action != null)
            {
                return action;
            }
            else
            {
                return GetComponent<BaseAction>();
            }
        }
    }

    public bool IsPreview()
    {
        // An object that lives in no loaded scene, such as a prefab asset, reports a null scene
        // name.
        return Action.gameObject.scene.name == null;
    }

    private void Awake()
    {
        action = GetComponent<BaseAction>();
    }

    private void Update()
    {
    }

    public virtual void OnActionDamageStarted(ActionDamage actionDamage)
    {
    }

    protected void AddQueueEntryPerTarget(AddQueueEntryFunction method, float delay, float perTargetDelay = 0)
    {
        if (action.Target is Monster)
        {
            method((Monster)action.Target, delay);
        }
        else
        {
            MonsterList monsterList = (MonsterList)action.Target;
            int aliveMonsters = 0;
            // The stagger counts living monsters only. For [alive, dead, alive] with delay 1 and
            // perTargetDelay 0.1, the calls get 1.0 and 1.1.
            for (int i = 0; i < monsterList.Monsters.Count; i++)
            {
                Monster monster = monsterList.Monsters[i];
                if (!monster.IsDead())
                {
                    method(monster, delay + perTargetDelay * aliveMonsters);
                    aliveMonsters++;
                }
            }
        }
    }

    protected void ExecuteOnTargets(Timer.TimeoutFunctionMonster method, float perTargetDelay = 0)
    {
        if (action.Target is Monster)
        {
            method((Monster)action.Target);
        }
        else
        {
            MonsterList monsterList = (MonsterList)action.Target;
            for (int i = 0; i < monsterList.Monsters.Count; i++)
            {
                Monster monster = monsterList.Monsters[i];
                if (!monster.IsDead())
                {
                    // This stagger uses the raw list index, dead entries included. With 0.2, index
                    // 0 runs at once and index 2 after 0.4 s. A zero product means a direct call
                    // instead of a timer.
                    if (perTargetDelay * i == 0)
                    {
                        method(monster);
                    }
                    else
                    {
                        Timer.StartTimer(gameObject, i * perTargetDelay, method, monster);
                    }
                }
            }
        }
    }
}
