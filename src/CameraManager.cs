/*
 * Picks which Cinemachine virtual camera is live by raising its priority. A fixed camera found in
 * a circle around this object wins with priority 2; otherwise the current animal's own camera gets
 * priority 1. The camera being replaced drops to 0. Both checks run every frame, the animal camera
 * first and then the fixed one.
 */
using Cinemachine;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    private PlayerManager playerManager;

    public float checkFixedCameraRadius;
    public LayerMask whatIsCamera;
    /// <summary>
    /// Set while a fixed camera is found, and it stops SwitchAnimalCamera from taking control back.
    /// </summary>
    private bool fixedCamera;

    public CinemachineVirtualCamera currentCamera;

    void Start()
    {
        playerManager = GetComponent<PlayerManager>();
    }

    void Update()
    {
        SwitchAnimalCamera();
        SwitchFixedCameras();
    }

    void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, checkFixedCameraRadius);
    }

    void SwitchFixedCameras()
    {
        Collider2D hit = Physics2D.OverlapCircle(transform.position, checkFixedCameraRadius, whatIsCamera);
        if(hit == null)
        {
            // This call runs while the flag is still true, so the fixed camera stays live for this
            // frame. The animal camera returns in the next Update, once the flag has been cleared.
            SwitchAnimalCamera();
            fixedCamera = false;
            return;
        }

        CinemachineVirtualCamera cameraToSwitch = hit.GetComponentInChildren<CinemachineVirtualCamera>();
        if(cameraToSwitch == null)
        {
            fixedCamera = false;
            return;
        }

        fixedCamera = true;
        currentCamera.m_Priority = 0;
        currentCamera = cameraToSwitch;
        currentCamera.m_Priority = 2;
    }

    public void SwitchAnimalCamera()
    {
        if (fixedCamera)
        {
            return;
        }
        currentCamera.m_Priority = 0;
        currentCamera = playerManager.currentAnimal.playerCamera;
        currentCamera.m_Priority = 1;
    }
}
