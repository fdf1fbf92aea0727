using UnityEngine;

namespace Rope
{
    /// <summary>
    /// Draws the grappling rope as a two point line from the hand to the rope's tip. The line is
    /// only shown between Grapple and UnGrapple.
    /// </summary>
    public class GrapplingRope : MonoBehaviour
    {
        public LineRenderer lineRenderer;
        bool grappling;

        private void Start()
        {
            lineRenderer.enabled = grappling;
        }

        public void Grapple(Vector3 start, Vector3 end)
        {
            grappling = true;
            lineRenderer.positionCount = 2;
            lineRenderer.enabled = true;
            UpdateStart(start, end);
        }

        // Called every frame by the player, also while no rope is out.
        public void UpdateStart(Vector3 start, Vector3 end)
        {
            if (!grappling)
            {
                return;
            }
            lineRenderer.SetPosition(0, start);
            lineRenderer.SetPosition(1, end);
        }

        public void UnGrapple()
        {
            grappling = false;
            lineRenderer.enabled = false;
        }
    }
}
