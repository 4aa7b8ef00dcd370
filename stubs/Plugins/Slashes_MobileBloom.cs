// Stand-in for the third-party camera bloom image effect; nothing is rendered here, so it does nothing.
using UnityEngine;

public class Slashes_MobileBloom : MonoBehaviour
{
}
