/*
 * Marks a team spawn point; its mesh is hidden on Awake so it is not drawn in play.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

public class Spawn : MonoBehaviour
{
    
    public int m_Team;

    public void Awake()
    {
        GetComponent<MeshRenderer>().enabled = false;
    }

}
