/*
 * Four enemy states built for the FsmBase state machine. On entry, each state switches the given
 * MeshRenderer to its own material. Attack, hit and die also run a timer that invokes a supplied
 * callback. The timer resets on entry and after each firing, so the callback repeats every 0.9 s
 * (attack) or 0.7 s (hit, die) for as long as the state stays current and its Update keeps being
 * called. The states never reference each other, so whoever builds them decides through the
 * callback what happens next.
 */
using UnityEngine;
using UnityEngine.Events;

public class EnemyMove : FsmBase
{
    MeshRenderer m_renderer;
    Material mat;



    public EnemyMove(MeshRenderer renderer, Material material)
    {
        m_renderer = renderer;
        mat = material;
    }

    public override void OnEnter()
    {
        // Skips the assignment when the renderer already holds this material as its shared
        // material.
        if (m_renderer.sharedMaterial != mat)
        {
            m_renderer.material = mat;
        }
    }

    public override void OnLeave()
    {

    }

    public override void Update()
    {

    }
}

public class EnemyAttack : FsmBase
{
    MeshRenderer m_renderer;
    Material mat;
    float timeCount = 0.0f;
    UnityAction callBack;
    public EnemyAttack(MeshRenderer renderer, Material material, UnityAction unityAction)
    {
        m_renderer = renderer;
        mat = material;
        callBack = unityAction;
    }

    public override void OnEnter()
    {
        // Restarting from zero makes each entry wait the full interval, even if the state was left
        // partway through a count.
        timeCount = 0;
        if (m_renderer.sharedMaterial != mat)
        {
            m_renderer.material = mat;
        }
    }

    public override void OnLeave()
    {

    }

    public override void Update()
    {
        // At 60 fps the delta is about 0.0167 s, so the strict greater-than test first passes
        // around frame 55. Resetting to zero rather than subtracting 0.9 drops the overshoot.
        timeCount += Time.deltaTime;
        if (timeCount > 0.9f)
        {
            timeCount = 0;
            // The callback may be null; the timer still cycles but nothing is invoked.
            if (callBack != null)
            {
                callBack();
            }
        }
    }
}

public class EnemyGetHit : FsmBase
{
    MeshRenderer m_renderer;
    Material mat;
    float timeCount = 0.0f;
    UnityAction callBack;
    public EnemyGetHit(MeshRenderer renderer, Material material, UnityAction unityAction)
    {
        m_renderer = renderer;
        mat = material;
        callBack = unityAction;
    }

    public override void OnEnter()
    {
        timeCount = 0;
        if (m_renderer.sharedMaterial != mat)
        {
            m_renderer.material = mat;
        }
    }

    public override void OnLeave()
    {

    }

    public override void Update()
    {
        timeCount += Time.deltaTime;
        // Same timer as the attack state, but with a 0.7 s interval.
        if (timeCount > 0.7f)
        {
            timeCount = 0;
            if (callBack != null)
            {
                callBack();
            }
        }
    }
}


public class EnemyDie : FsmBase
{
    MeshRenderer m_renderer;
    Material mat;
    float timeCount = 0.0f;
    UnityAction callBack;
    public EnemyDie(MeshRenderer renderer, Material material, UnityAction unityAction)
    {
        m_renderer = renderer;
        mat = material;
        callBack = unityAction;
    }

    public override void OnEnter()
    {
        timeCount = 0;
        if (m_renderer.sharedMaterial != mat)
        {
            m_renderer.material = mat;
        }
    }

    public override void OnLeave()
    {

    }

    public override void Update()
    {
        timeCount += Time.deltaTime;
        if (timeCount > 0.7f)
        {
            timeCount = 0;
            if (callBack != null)
            {
                callBack();
            }
        }
    }
}
