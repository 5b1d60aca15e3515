using UnityEngine;

/// <summary>
/// Spins the object about its Y axis every frame, keeping the X and Z angles it started with.
/// </summary>
public class Rotate : MonoBehaviour
{
    Vector3 angle;


    // Use this for initialization
    void Start()
    {
        angle = transform.eulerAngles;
    }

    // Update is called once per frame
    void Update()
    {
        // Scaling by deltaTime gives 100 degrees per second, whatever the frame rate.
        angle.y += Time.deltaTime * 100;
        transform.eulerAngles = angle;
    }
}
