/*
 * Holds a reference to the GameObject that GetTarget follows or acts on.
 */
using UnityEngine;

public class Target : MonoBehaviour
{
    public GameObject target;
}
