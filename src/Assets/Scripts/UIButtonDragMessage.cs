/*
 * Calls functionName on target, passing this object, for every drag with nonzero movement; a
 * missing receiver or null target is ignored.
 */
using UnityEngine;

public class UIButtonDragMessage : MonoBehaviour
{
    public GameObject target;
    public string functionName;

    void OnDrag (Vector2 delta)
    {
        if (delta.x != 0f || delta.y != 0f)
        {
            if (target != null)
            {
                target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
