using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Hunts4Props.Controllers.AI
{
    public class AIView : MonoBehaviour
    {
        // Maximum distance which gameobjects in FOV are considered visibles
        public float ViewRadius;
        // Angle of visibility of gameobjects
        [Range(0, 360)]
        public float ViewAngle;
        // Layer mask of the targets
        public LayerMask TargetLayerMask;
        // List of visible targets
        public Dictionary<Transform, float> VisibleTargets = new Dictionary<Transform, float>();

        private void Start()
        {
        }

        private void Update()
        {
            FindVisibleTargets();
        }

        // Method to find the direction to the angle
        public Vector3 DirFromAngle(float angleInDegrees, bool angleIsGlobal)
        {
            // A local angle is offset by the object's yaw. For example, 0 local with yaw 90 gives
            // (1, 0, 0).
            if (!angleIsGlobal)
            {
                angleInDegrees += transform.eulerAngles.y;
            }
            return new Vector3(Mathf.Sin(angleInDegrees * Mathf.Deg2Rad), 0, Mathf.Cos(angleInDegrees * Mathf.Deg2Rad));
        }

        // Process to find visible targets
        private void FindVisibleTargets()
        {
            // Cleared every frame, so the dictionary only holds targets from the latest check.
            VisibleTargets.Clear();
            Collider[] targetsInViewRadius;
            targetsInViewRadius = Physics.OverlapSphere(transform.position, ViewRadius, TargetLayerMask);

            for (int i = 0; i < targetsInViewRadius.Length; i++)
            {
                Transform target = targetsInViewRadius[i].transform;
                Vector3 directionToTarget = (target.position - transform.position).normalized;
                // ViewAngle is the full cone width, so 70 means 35 degrees either side of forward.
                // Height is not flattened, so vertical offset counts.
                if (Vector3.Angle(transform.forward, directionToTarget) < ViewAngle / 2)
                {
                    float distanceToTarget = Vector3.Distance(transform.position, target.position);
                    RaycastHit hit;
                    Ray ray = new Ray(transform.position, directionToTarget);
                    // The ray is capped at the target's distance. The target counts as visible
                    // only when the first collider the ray hits is the target's own (or a child's),
                    // and the value kept is the distance to it.
                    if (Physics.Raycast(ray, out hit, distanceToTarget) && hit.collider.transform.IsChildOf(target))
                    {
                        VisibleTargets[target] = hit.distance;
                    }
                }
            }
        }

        // Process used to update the visible targets list
        private IEnumerator IterateAndFindVisibleTargets()
        {
            while (true)
            {
                // Rechecks every 0.2 s instead of every frame.
                yield return new WaitForSeconds(0.2f); // Temporize every 0.2s
                FindVisibleTargets();
            }
        }
    }
}
