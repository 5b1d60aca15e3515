using UnityEngine;

/// <summary>
/// Interface to define a general workflow for prefab pooling. Used in PhotonNetwork.Instantiate and Destroy().
/// </summary>
public interface IPunPrefabPool
{
    /// <summary>
    /// Called to get an instance of a prefab. Provide the prefabId, position and rotation.
    /// </summary>
    /// <param name="prefabId"></param>
    /// <param name="position"></param>
    /// <param name="rotation"></param>
    /// <returns></returns>
    GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);

    /// <summary>
    /// Called to destroy (or just deactivate) a GameObject (and it's PhotonView).
    /// </summary>
    /// <param name="gameObject"></param>
    void Destroy(GameObject gameObject);
}
