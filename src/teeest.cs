/*
 * Loads a sound bank on Awake and posts an ambience event with a switch on Start, using the Wwise
 * integration. Every frame it logs whether enemies overlap a box on the object, and a gamepad
 * button toggles slow motion and a low frame rate. A gizmo shows a damage-check box, and a nested
 * static helper draws arrows with four head lines as gizmos or debug lines.
 */
using AK.Wwise;
using UnityEngine;
using UnityEngine.UI;

public class teeest : MonoBehaviour
{
    private Vector2 directionalInput;

    /// <summary>
    /// Each overload draws the shaft from pos to pos + direction, then four head lines from its
    /// tip.
    /// </summary>
    public static class DrawArrow {

    public static void ForGizmo(Vector3 pos, Vector3 direction, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f) {
        Gizmos.DrawRay(pos, direction);
        
        // This overload uses the current Gizmos.color for the head.
        DrawArrowEnd(true,pos, direction, Gizmos.color, arrowHeadLength, arrowHeadAngle);
    }
    
    public static void ForGizmo(Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f) {
        Gizmos.DrawRay(pos, direction);
        
        DrawArrowEnd(true,pos, direction, color, arrowHeadLength, arrowHeadAngle);
    }

    public static void ForDebug(Vector3 pos, Vector3 direction, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f) {
        Debug.DrawRay(pos, direction);
        
        // The shaft uses Debug.DrawRay's default white, while the head takes the current
        // Gizmos.color.
        DrawArrowEnd(false,pos, direction, Gizmos.color, arrowHeadLength, arrowHeadAngle);
    }

    public static void ForDebug(Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f) {
        Debug.DrawRay(pos, direction, color);
        
        DrawArrowEnd(false,pos, direction, color, arrowHeadLength, arrowHeadAngle);
    }
    

    private static void DrawArrowEnd(bool gizmos, Vector3 pos, Vector3 direction, Color color, float arrowHeadLength = 0.25f, float arrowHeadAngle = 20.0f) {
        // LookRotation maps local forward onto direction. Tilting by arrowHeadAngle about local x
        // or y and taking local back gives four unit vectors pointing back from the tip, spread
        // above, below, left and right.
        Vector3 right = Quaternion.LookRotation(direction) * Quaternion.Euler(arrowHeadAngle,0,0) * Vector3.back;
        Vector3 left = Quaternion.LookRotation(direction) * Quaternion.Euler(-arrowHeadAngle,0,0) * Vector3.back;
        Vector3 up = Quaternion.LookRotation(direction) * Quaternion.Euler(0,arrowHeadAngle,0) * Vector3.back;
        Vector3 down = Quaternion.LookRotation(direction) * Quaternion.Euler(0,-arrowHeadAngle,0) * Vector3.back;
        if (gizmos)
        {
            // Gizmos.color is left at this value, so later gizmo drawing keeps it.
            Gizmos.color = color;
            Gizmos.DrawRay(pos + direction, right * arrowHeadLength);
            Gizmos.DrawRay(pos + direction, left * arrowHeadLength);
            Gizmos.DrawRay(pos + direction, up * arrowHeadLength);
            Gizmos.DrawRay(pos + direction, down * arrowHeadLength);
        }
        else 
        {
            Debug.DrawRay(pos + direction, right * arrowHeadLength, color);
            Debug.DrawRay(pos + direction, left * arrowHeadLength, color);
            Debug.DrawRay(pos + direction, up * arrowHeadLength, color);
            Debug.DrawRay(pos + direction, down * arrowHeadLength, color); 
        }
        
    }

    
    	
    }
    
     
     public int targetFrameRate;
    private bool x;


    public ParticleSystem ps;
    public SpriteMask sm;
    public Transform checkDamagePosition;
    public Vector2 checkDamageBoxSize;
    public LayerMask whatIsDamage;
    public SpriteRenderer spriterenderer;


    public ParticleSystem particle;
    
    private float timer = 0f;
    
    public bool slowMo;
    public bool slowFps;

    public Bank atmo;
    public AK.Wwise.Event atmoEvent;
    public AK.Wwise.Switch currentAtmo;


    public LayerMask enemyMask;
    public Vector2 attackSize;

    private void Awake()
    {
        // vSync is turned off so the frame rates set in Update take effect. The bank loads in
        // Awake so it is ready before Start posts the event.
        QualitySettings.vSyncCount = 0;
        atmo.Load();
    }

    private void Start()
    {
        // The switch is set before the event is posted, so the event starts with that value.
        currentAtmo.SetValue(gameObject);
        atmoEvent.Post(gameObject);
    }
    
    private void PrintBox()
    {
        // Uses the object's own z rotation and attackSize against enemyMask, and logs one of the
        // two messages every frame; no hit gives an empty array.
        Collider2D[] enemys = Physics2D.OverlapBoxAll((Vector2) transform.position, attackSize, transform.localEulerAngles.z, enemyMask);

        if (enemys.Length != 0)
        {
            print("ThereIsAnEnemy -- Surprise");
        }
        else
        {
            print("ThereIsNoEnemy -- Die");
        }
    }

    private void Update()
    {
        PrintBox();

        // Each press toggles x. The first press enters slow mode with a 20 fps target and/or time
        // scale 0.2, as enabled; the next restores a 1500 fps target and scale 1. The two flags
        // are read at press time, so changing them between presses can leave one effect in place.
        if (Input.GetKeyDown(KeyCode.JoystickButton3))
        {
            if (x)
            {
                if (slowFps)
                {
                    Application.targetFrameRate = 1500;
                }

                if (slowMo)
                {
                    Time.timeScale = 1;
                }

                x = !x;
            }
            else
            {
                if (slowFps)
                {
                    Application.targetFrameRate = 20;
                }

                if (slowMo)
                {
                    Time.timeScale = .2f;
                }

                x = !x;
            }
                
        }
    }

    private void FixedUpdate()
    {
    }

    private void OnDrawGizmos()
    {
        // Physics is queried from OnDrawGizmos, so this runs in the editor as well, and it needs
        // checkDamagePosition assigned.
        if (Physics2D.OverlapBox(checkDamagePosition.position, checkDamageBoxSize, transform.rotation.eulerAngles.z, whatIsDamage))
        {
            Gizmos.DrawCube(checkDamagePosition.position, checkDamageBoxSize);
        }
        else
        {
            Gizmos.DrawWireCube(checkDamagePosition.position,checkDamageBoxSize);
        }
    }
}
