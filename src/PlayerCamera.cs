using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handles the Camera behaviour.
/// </summary>
public class PlayerCamera : MonoBehaviour
{
    /* Target Variables */
    public float m_TargetRadius;
    public float m_TargetHeight;

    /* Camera Variables */
    public float m_CameraHeight;
    public float m_CameraWidth;
    public float m_RotationOffset;

    /* Obsticles */
    public LayerMask m_Mask;
    public Material m_ObscuringMaterial;
    private Transform m_Target;
    private Dictionary<Transform, Material[]> m_ObscuredObjects;

    /* Lerping */
    private float m_LerpTime;
    private Vector3 m_LerpStartPos;
    private Quaternion m_LerpStartRot;

    private void Start()
    {
        /* Setup(Into) */
        m_ObscuredObjects = new Dictionary<Transform, Material[]>();
        m_TargetHeight = 0.0f;

        /* Settings */
        m_TargetRadius = 0.5f;
        m_CameraHeight = 25.0f;
        m_CameraWidth = 15.0f;
        m_RotationOffset = -30.0f;

        /* Invoke Repeating. */
        InvokeRepeating("CheckObscuringObjects", 0.0f, DefaultSettings.CameraCheckObscuredObjectsRate);
    }

    public Vector3 test;
    private void Update()
    {
        /* .Stop execution until a target has been added to the camera. */
        if (m_Target == null)
        {
            return;
        }

        /* Calculate Positions */
        Vector3 targetPos       = m_Target.position + new Vector3(0.0f, 1.0f, m_TargetRadius);
        // The focus point sits one radius further along z than the target point, so the camera
        // looks slightly ahead of the player.
        Vector3 focusPos        = targetPos + new Vector3(0.0f, 0.0f, m_TargetRadius);
        // Example with the defaults: the ideal position is 25 units above and 15 units behind the
        // target point on z, before the orbit by the rotation offset.
        Vector3 cameraIdealPos  = new Vector3(targetPos.x, targetPos.y + m_CameraHeight, targetPos.z - m_CameraWidth);

        /* Set Camera Position */
        Camera l_Cam = Camera.main;

        /* If normal; ( Not lerping to another target ) */
        if (m_LerpTime < 0)
        {
            l_Cam.transform.position = cameraIdealPos;
            // The look direction is taken from the camera's new position, as the blend below takes
            // it from the ideal position.
            l_Cam.transform.rotation = Quaternion.LookRotation(focusPos - l_Cam.transform.position);
            l_Cam.transform.RotateAround(targetPos, Vector3.up, m_RotationOffset);
        }
        else
        {
            /* If lerping; */
            float l_LerpTimePercent = (Time.time - m_LerpTime) / DefaultSettings.GameSpectatorLerpSpeed;

            // This component's own transform is used as a scratch pose to build the end of the
            // blend before the camera is moved toward it.
            Transform lT = this.transform;
            lT.position = cameraIdealPos;
            lT.rotation = Quaternion.LookRotation(focusPos - transform.position);
            lT.RotateAround(targetPos, Vector3.up, m_RotationOffset);

            l_Cam.transform.position = Vector3.Lerp(m_LerpStartPos, lT.position, l_LerpTimePercent);
            l_Cam.transform.rotation = Quaternion.Lerp(m_LerpStartRot, lT.rotation, l_LerpTimePercent);

            if (l_LerpTimePercent >= 1.0f)
            {
                // A negative lerp time is the flag for normal follow mode.
                m_LerpTime = -1.0f;
            }
        }
    }

    /// <summary>
    /// Give the player class to the camera.
    /// </summary>
    /// <param name="p_Target"></param>
    public void SetTarget(Player p_Target)
    {
        if (p_Target != null)
        {
            /* Add target + target information */
            m_Target = p_Target.transform;
            m_TargetHeight = p_Target.GetCapsuleHeight();
            // Plain SetTarget always cancels a running blend; SetTargetLerp sets the time again
            // after this call.
            m_LerpTime = -1.0f;
        }
    }

    /// <summary>
    /// Get current target transform.
    /// </summary>
    /// <returns></returns>
    public Transform GetTarget()
    {
        return m_Target;
    }

    /// <summary>
    /// Get current rotation offset.
    /// </summary>
    /// <returns></returns>
    public float GetRotationOffset()
    {
        return m_RotationOffset;
    }

    /// <summary>
    /// Smoothens the current targeting.
    /// </summary>
    /// <param name="p_Target"></param>
    public void SetTargetLerp(Player p_Target)
    {
        SetTarget(p_Target);
        m_LerpStartPos = Camera.main.transform.position;
        m_LerpStartRot = Camera.main.transform.rotation;

        // Must be set after SetTarget, which resets the lerp time to -1.
        m_LerpTime = Time.time;
    }

    private void CheckObscuringObjects()
    {
        if (m_Target == null)
        {
            return;
        }

        /* Init new list */
        List<Transform> l_Obj = new List<Transform>();

        /* Setup Raycast */
        Vector3 targetFocusPos = m_Target.position + new Vector3(0.0f, -(m_TargetHeight * 0.5f), 0.0f);

        Vector3 cameraPos = Camera.main.transform.position;
        Vector3 lookAtDir = targetFocusPos - cameraPos;

        float lookAtDist = Vector3.Distance(cameraPos, targetFocusPos);

        /* Raycast */
        RaycastHit[] hits = Physics.RaycastAll(cameraPos, lookAtDir, lookAtDist, m_Mask.value);

        /* Sphere Overlapping */
        Collider[] overlaps = Physics.OverlapSphere(Camera.main.transform.position, 1, m_Mask.value);


        /* Add raycast hits to the list */
        for (int i = 0; i < hits.Length; i++)
        {
            l_Obj.Add(hits[i].transform);
        }

        /* Add overlap hits to the list */
        for (int i = 0; i < overlaps.Length; i++)
        {
            l_Obj.Add(overlaps[i].transform);
        }

        /* Fade ( Go through Objects ) */
        for (int i = 0; i < l_Obj.Count; i++)
        {
            Transform newHit    = l_Obj[i].transform;
            Renderer l_MeshRen  = newHit.GetComponent<Renderer>();

            /* If No Renderer, Get From Parent; */
            if (l_MeshRen == null)
            {
                // Colliders on child objects without their own renderer are faded through the
                // parent's renderer; a root collider without one has nothing to fade.
                newHit = l_Obj[i].transform.parent;
                l_MeshRen = newHit != null ? newHit.GetComponent<Renderer>() : null;
            }

            // The first stored material set per object is the original one; the key check stops an
            // already faded object from saving the faded materials as its originals.
            if (l_MeshRen != null && !m_ObscuredObjects.ContainsKey(newHit))
            {
                // Reading materials gives per-renderer instances, and these are what get put back
                // when the object stops obscuring.
                m_ObscuredObjects.Add(newHit, l_MeshRen.materials);

                Material[] l_MeshMaterialArr = new Material[l_MeshRen.materials.Length];

                /* Assign Player Material */
                for (int j = 0; j < l_MeshMaterialArr.Length; j++)
                {
                    l_MeshMaterialArr[j] = m_ObscuringMaterial;
                }

                /* Assign New(Faded) Material  */
                l_MeshRen.materials = l_MeshMaterialArr;
            }
        }

        /* Objects that no longer obscure the target */
        List<Transform> l_UnobscuredObjects = new List<Transform>();

        /* For check */
        foreach (KeyValuePair<Transform, Material[]> keyPair in m_ObscuredObjects)
        {
            // True means the object is still obscuring.
            bool l_StillObscuring = false;

            /* Check if the obstacle is still in the way, */
            for (int i = 0; i < l_Obj.Count; i++)
            {
                Renderer l_CurRenderer = l_Obj[i].transform.GetComponent<Renderer>();

                /* Get Obstacle */
                if ((l_CurRenderer != null && l_Obj[i].transform == keyPair.Key) ||
                    (l_CurRenderer == null && l_Obj[i].transform.parent == keyPair.Key))
                {
                    l_StillObscuring = true;
                }
            }

            /* If it isnt anymore in the path, the material can be unfaded. */
            if (!l_StillObscuring)
            {
                Renderer l_CurRenderer = keyPair.Key.GetComponent<Renderer>();

                if (l_CurRenderer != null)
                {
                    keyPair.Key.GetComponent<Renderer>().materials = keyPair.Value;
                }

                l_UnobscuredObjects.Add(keyPair.Key);
            }
        }

        /* If unfaded, remove from list */
        foreach (Transform newHit in l_UnobscuredObjects)
        {
            // Removal happens after the loop because the dictionary cannot change while it is
            // being enumerated.
            m_ObscuredObjects.Remove(newHit);
        }
    }

    /// <summary>
    /// Forces the camera to shake, e.g. on an explosion.
    /// </summary>
    public void CameraShake(float p_MagnitudeRatio)
    {
        // Stops every coroutine on this component so shakes never stack, not only the running
        // shake.
        StopAllCoroutines();
        StartCoroutine(Shake(p_MagnitudeRatio));
    }

    /// <summary>
    /// Actual shake function.
    /// </summary>
    /// <returns></returns>
    IEnumerator Shake(float p_MagnitudeRatio)
    {
        float duration  = 0.5f;
        float magnitude = 0.5f * p_MagnitudeRatio;
        float elapsed   = 0.0f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float percentComplete       = elapsed / duration;
            // Full strength for the first 75% of the shake, then a linear fade to zero. Example:
            // at 0.875 complete, the damper is 1 - 0.5 = 0.5.
            float damper                = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            float x = Random.value * 2.0f - 1.0f;
            float y = Random.value * 2.0f - 1.0f;
            x *= magnitude * damper;
            y *= magnitude * damper;

            // Offsets add up on top of the current position and are never undone here, so the
            // normal follow in Update is what brings the camera back each frame.
            Camera.main.transform.position = new Vector3(Camera.main.transform.position.x + x,
                                                           Camera.main.transform.position.y + y,
                                                           Camera.main.transform.position.z);
            yield return null;
        }
    }
}
