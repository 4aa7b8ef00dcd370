// Stand-in for the third-party on-screen joystick asset: it reads the stick that the host holds.
using UnityEngine;

public class Joystick : MonoBehaviour
{
    static float heldHorizontal, heldVertical;

    public static void Hold(float horizontal, float vertical)
    {
        heldHorizontal = Mathf.Clamp(horizontal, -1f, 1f);
        heldVertical = Mathf.Clamp(vertical, -1f, 1f);
    }

    public float Horizontal => heldHorizontal;
    public float Vertical => heldVertical;
}
