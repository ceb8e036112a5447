using UnityEngine;

/// <summary>
/// Controller class for blob shadow, e.g. SurvivalChaser
/// </summary>
public class BlobShadowController : MonoBehaviour
{
    private const float SHADOW_HEIGHT = 8.246965f;

    // Update
    private void Update()
    {
        // A fixed world-space offset above the parent that ignores the parent's tilt. LookRotation
        // points the shadow straight down and turns it with the parent's heading.
        transform.position = transform.parent.position + Vector3.up * SHADOW_HEIGHT;
        transform.rotation = Quaternion.LookRotation( -Vector3.up, transform.parent.forward );
    } // Update
} // class BlobShadowController
