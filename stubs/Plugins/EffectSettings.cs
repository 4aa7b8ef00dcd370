// Stand-in for the third-party move-effect asset: on enabling, the effect is put at its Target.
using UnityEngine;

public class EffectSettings : MonoBehaviour
{
    public GameObject Target;

    public void OnEnable()
    {
        if (Target != null)
        {
            transform.position = Target.transform.position;
        }
    }
}
