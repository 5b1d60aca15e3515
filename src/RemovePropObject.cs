/*
 * On Start, walks this object and all its descendants depth first, logging the name of each one
 * that carries a Prop component.
 */
using UnityEngine;

public class RemovePropObject : MonoBehaviour
{
    private void Start()
    {
        RemovePropComp(this.transform);
    }

    private void RemovePropComp(Transform trans)
    {
        Prop _componentCheck = trans.GetComponent<Prop>();
        if (_componentCheck != null)
        {
            print("Invalid prop found at: " + trans.name);
        }

        foreach(Transform child in trans)
        {
            RemovePropComp(child);
        }
    }
}
