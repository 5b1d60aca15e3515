/*
 * Empty component with no fields or methods; adds no behavior.
 */
using UnityEngine;

public class GravityController : MonoBehaviour
{
}
