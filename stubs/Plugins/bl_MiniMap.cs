// Stand-in for the third-party minimap asset: the map keeps itself centred over m_Target.
using UnityEngine;

public class bl_MiniMap : MonoBehaviour
{
    public GameObject m_Target;

    void Update()
    {
        if (m_Target != null)
        {
            Vector3 target = m_Target.transform.position;
            transform.position = new Vector3(target.x, transform.position.y, target.z);
        }
    }
}
