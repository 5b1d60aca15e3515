/// <summary>Options to optimize the occasional sync of a PhotonRigidbodyView or PhotonRigidbody2DView.</summary>
public enum OnSerializeRigidBody
{
    /// <summary>
    /// Only synchronize the velocity
    /// </summary>
    OnlyVelocity,
    /// <summary>
    /// Only synchronize the angular velocity
    /// </summary>
    OnlyAngularVelocity,
    /// <summary>
    /// Synchronize both the velocity and angular velocity
    /// </summary>
    All
}
