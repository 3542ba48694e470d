// Stand-in for the outside scroll-list script UIWarpContent: only the row positions that
// DeviceItemCtrl asks for, in a vertical list.
using UnityEngine;

public class UIWarpContent : MonoBehaviour
{
    public float cellHeight = 100;
    public float spacing = 10;

    public Vector3 getLocalPositionByIndex(int index)
    {
        return new Vector3(0, -index * (cellHeight + spacing), 0);
    }
}
