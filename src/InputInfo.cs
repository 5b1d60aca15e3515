/*
 * Plain holder for one input's identifier, screen position and time.
 */
using UnityEngine;

public class InputInfo
{
    public int id;
    public Vector2 pos;
    public float time;
}
