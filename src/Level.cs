/*
 * Activates a level region: every frame each collider transform is tested as a box using its
 * position, scale as size, and Z rotation. The first box touching the player layer hands this
 * level's scene, its neighbouring scenes and this component to ManageScenes.SwitchScene.
 */
using UnityEngine;

public class Level : MonoBehaviour
{
    [SerializeField]
    private int myScene;
    [SerializeField]
    private int[] nearbyScenes;

    ManageScenes sceneManager;
    [SerializeField] private LayerMask whatIsPlayer;
    [SerializeField] private Transform[] colliderTransforms;
    private Vector2 colliderScale;

    public AK.Wwise.Switch levelAtmo;

    private void Awake()
    {
        sceneManager = FindObjectOfType<ManageScenes>();
    }

    private void OnDrawGizmos()
    {
        foreach (Transform transform in colliderTransforms)
        {
            // The gizmo boxes use the same position and scale as the overlap test but ignore
            // rotation.
            Gizmos.DrawWireCube(transform.position, transform.localScale);
        }
    }

    private void Update()
    {
        foreach (Transform transform in colliderTransforms)
        {
            if (Physics2D.OverlapBox(transform.position, transform.localScale, transform.eulerAngles.z, whatIsPlayer))
            {
                sceneManager.SwitchScene(myScene, nearbyScenes, this);
                return;
            }
        }
    }

}
