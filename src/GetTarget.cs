/*
 * Moves or orients this object relative to the GameObject held by a Target component, choosing a
 * behavior from boolean flags checked each frame in a fixed priority order. Only the first flag in
 * the chain whose condition holds acts in a frame; InHalf and AfterTime are applied independently
 * of that chain.
 */
using UnityEngine;

public class GetTarget : MonoBehaviour
{
    public Target target;
    public bool immediately;
    public bool immediately1;
    public bool Smoth;
    public bool RealisticEffect;
    public bool Half;
    public bool SlothHalf;
    public bool Nearby;
    public bool InTarget;
    public bool LockAT;
    public bool AfterTime;
    public bool Telport;
    public bool InHalf;
    public float InHalfValue;

    public float AfterTIME = 1;
    public float TelportTime = 1;
    private float timer;

    private Vector3 oldPosition;

    public GameObject Effect;

    void Update()
    {
        // timer counts from the component's creation and is never reset, so TelportTime and
        // AfterTIME are measured from then.
        timer += Time.deltaTime;
        if (InHalf)
        {
            // Runs even with no target, pinning local z to InHalfValue every frame.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, InHalfValue);
        }
        if (target != null)
        {
            if (LockAT)
            {
                transform.LookAt(target.target.transform);
            }
            else
            if (Telport && timer > TelportTime)
            {
                Telport = false;
                oldPosition = target.target.transform.localPosition;
                // This moves the target object itself 12.5 units along its local z, and only once,
                // since Telport is cleared first.
                target.target.transform.localPosition = new Vector3(oldPosition.x, oldPosition.y, oldPosition.z + 12.5f);
            }
            else
            if (immediately)
            {
                transform.position = target.target.transform.position;
            }
            else
            if (immediately1)
            {
                // A Lerp factor of 0.7 covers 70% of the remaining gap each frame, so speed
                // depends on frame rate: a gap of 10 units becomes 3, then 0.9.
                transform.position = Vector3.Lerp(transform.position, target.target.transform.position, .7f);
                transform.localPosition = new Vector3(transform.localPosition.x, 1, transform.localPosition.z);
            }
            else
            if (InTarget)
            {
                InTarget = false;
                oldPosition = transform.localPosition;
                // Clearing the flag makes this reparent happen only once; assigning parent this
                // way keeps the current world position.
                transform.parent = target.target.transform;
            }
            else
            if (Nearby)
            {
                transform.position = new Vector3(target.target.transform.position.x + 3, 0, target.target.transform.position.z);
            }
            else
            if (Half)
            {
                transform.position = Vector3.Lerp(transform.position, target.target.transform.position, .7f);
                transform.localPosition = new Vector3(transform.localPosition.x, 2, transform.localPosition.z);
            }
            else
            if (Smoth)
            {
                transform.position = Vector3.Lerp(transform.position, target.target.transform.position, .7f);
            }
            else
            if (RealisticEffect)
            {
                // EffectSettings is retargeted and its OnEnable called every frame while this flag
                // is the active one.
                Effect.GetComponent<EffectSettings>().Target = target.target;
                Effect.GetComponent<EffectSettings>().OnEnable();
            }

            if (AfterTime)
            {
                if (timer >= AfterTIME)
                {
                    // Turning on immediately1 changes behavior only if LockAT, a due Telport and
                    // immediately are all off, since they come earlier in the chain.
                    immediately1 = true;
                }
            }

        }
    }
}
