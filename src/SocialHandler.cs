/*
 * Another empty component with no members, so attaching it has no effect.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class SocialHandler : MonoBehaviour
{
}
