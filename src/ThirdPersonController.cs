using UnityEngine;

/// <summary>
/// Character controller that SpringFollowCamera follows; it only reports whether the character
/// is in its jumping state.
/// </summary>
public class ThirdPersonController : MonoBehaviour
{
    public CharacterState m_CharacterState = CharacterState.Idle;

    public bool IsJumping()
    {
        return m_CharacterState == CharacterState.Jumping;
    }
}
