/*
 * Drives a burrowing enemy that moves through diggable ground, either patrolling back and forth
 * along patrolPoints or chasing the player, and dashes once no ground lies ahead. Each Update
 * first handles death: the mole falls until it is inside diggable ground or lands, then disables
 * itself. Otherwise it deals contact damage, eases off knockback while stunned, and then chooses
 * between a dash, the current state's steering, or free fall. Patrolling and Hunting only set the
 * heading and the shared velocity, and Update then makes a single controller.Move call. Start must
 * run first because it fetches the player, the controller and the animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnemyMole : EnemyAnimals
{
    /////////////////////////////////////// variables
    [Header("Player")]
    public LayerMask whatIsPlayer;
    public GameObject player;

    [Header("Enemy")]
    public GameObject enemyGraphic;
    public float gravity;

    /// <summary>
    /// Radius of the overlap circle that decides whether the mole counts as inside diggable ground;
    /// outside it the mole falls under gravity.
    /// </summary>
    public float digRange;
    public LayerMask whatIsDigAble;
    public LayerMask whatIsHitable;

    private bool digging;

    private Controller2D controller;

    /// <summary>
    /// Changed only by Patrolling and Hunting, which each hand control to the other.
    /// </summary>
    private MoleAI moleState;

    private Animator enemyMoleAnimator;

    /// <summary>
    /// Snapped straight to each new heading, while enemyGraphic turns toward it gradually with
    /// Slerp.
    /// </summary>
    public GameObject enemyTurn;

    public LayerMask whatIsWater;

    [Header("Movement")]
    public float patrolRotationSpeed;
    public float patrolDigSpeed;
    public float huntingRotationSpeed;
    public float huntingDigSpeed;
    public float gravityRotationSpeed;
    /// <summary>
    /// Shared by every movement path: Patrolling, Hunting and Dashing overwrite it, while gravity
    /// and stun damping change it in place.
    /// </summary>
    private Vector3 velocity;

    [Header("CheckMole")]
    public Transform checkMolePos;
    public float checkMoleLength;
    /// <summary>
    /// Degrees added on each step of the ray fan in CheckForMole and OnDrawGizmos.
    /// </summary>
    public float rotationSpacing;
    public int checkMoleRayAmount;
    public LayerMask whatIsEnemyMole;

    [Header("Patrolling")]
    public float patrolRange;
    public Transform[] patrolPoints;
    private int currentPatrolPoint;
    /// <summary>
    /// Direction of travel along patrolPoints; it flips at either end so the route runs back and
    /// forth.
    /// </summary>
    private bool goForward;
    private Vector2 nextPatrolpoint;
    Vector2 startPosition;

    [Header("Hunting")]
    public float huntingRange;

    [Header("Dash")]
    public float dashSpeed;
    public float dashTimerValue;
    /// <summary>
    /// Counts down from dashTimerValue while dashing and is reset when the dash ends.
    /// </summary>
    private float dashTimer;
    public Transform checkDigPosition;
    public float checkDigLength;
    private bool dashing;

    [Header("Attack")]
    public float damageAmount;
    public float knockBackAmount;

    [Header("Combat")]
    public float accelerationTimeStun;
    public float stunTime;
    private float stunTimer;

    public ParticleSystem getDamageEffect;

    private bool die;

    public Image healthBar;
    public Image healthbarHolder;


    /// <summary>
    /// SmoothDamp keeps its state in these fields, so they must persist between frames.
    /// </summary>
    float velocityXSmoothing;
    float velocityYSmoothing;
    /// ///////////////////////////////////// variables

    /// ///////////////////////////////////// Start runs at the beggining of the scene
    void Start()
    {
        moleState = MoleAI.Patrolling;
        //setting the player
        player = FindObjectOfType<PlayerManager>().gameObject;
        //getting components
        controller = (Controller2D)GetComponent(typeof(Controller2D));

        // With zero or one patrol point, nextPatrolpoint keeps its default zero vector.
        if (patrolPoints.Length > 1)
        {
            nextPatrolpoint = patrolPoints[0].position;
        }

        enemyMoleAnimator = GetComponentInChildren<Animator>();

        currentHealthPoints = maxHealthPoints;
        dashTimer = dashTimerValue;


    }// end of start
    /// ///////////////////////////////////// Start runs at the beggining of the scene

    /// ///////////////////////////////////// Update runs every frame
    void Update()
    {
        // Once dead, the mole no longer attacks. It disables this component and its controller at
        // once if it is inside diggable ground, or else after falling and landing on something.
        if (die)
        {
            if (Physics2D.OverlapCircle(transform.position, digRange, whatIsDigAble))
            {
                enabled = false;
                controller.enabled = false;
                controller.collider.enabled = false;
            }
            else
            {
                velocity.y -= Time.deltaTime * gravity;
                controller.Move(velocity * Time.deltaTime);

                if (controller.collisions.below)
                {
                    enabled = false;
                    controller.enabled = false;
                    controller.collider.enabled = false;
                }
            }
            return;
        }

        // Runs even while stunned, so contact damage continues during knockback.
        DoDamage();
        if (stunTimer > 0)
        {
            // Eases the knockback velocity toward zero over about accelerationTimeStun seconds,
            // until stunTime has passed.
            velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref velocityXSmoothing, accelerationTimeStun);
            velocity.y = Mathf.SmoothDamp(velocity.y, 0, ref velocityYSmoothing, accelerationTimeStun);
            controller.Move(velocity * Time.deltaTime);

            stunTimer -= Time.deltaTime;
        }
        else
        {
            // Touching water within 0.2 units kills the mole; this frame still runs the rest of
            // the update.
            if (Physics2D.OverlapCircle(transform.position, 0.2f, whatIsWater))
            {
                Die();
            }

            // Runs in both states, so the patrol target can still advance while hunting.
            CheckNextPatrolPoint();

            //if not stanned
            if (dashing)
            {
                Dashing();
            }
            else
            {
                if (Physics2D.OverlapCircle(transform.position, digRange, whatIsDigAble))
                {
                    // Inside ground with no diggable ground within checkDigLength ahead of
                    // checkDigPosition, the mole starts a dash. The return skips the Move below
                    // because Dashing moves the mole itself.
                    if (!Physics2D.Raycast(checkDigPosition.position, enemyGraphic.transform.up, checkDigLength, whatIsDigAble))
                    {
                        dashing = true;
                        enemyMoleAnimator.SetTrigger("Dash");
                        return;
                    }
                    else
                    {
                        
                        enemyMoleAnimator.SetBool("IsAirborn", false);
                        switch (moleState)
                        {
                            case MoleAI.Patrolling:
                                Patrolling();
                                break;
                            case MoleAI.Hunting:
                                Hunting();
                                break;
                        }
                    }
                }
                else
                {
                    // Outside the ground and touching something below means the mole has landed
                    // outside diggable ground, so it dies. Gravity and the move still apply this
                    // frame, and the death branch takes over on the next frame.
                    if (controller.collisions.below)
                    {
                        Die();

                        getDamageEffect.Play();
                    }

                    velocity.y -= gravity * Time.deltaTime;

                    if (enemyMoleAnimator != null)
                        enemyMoleAnimator.SetBool("IsAirborn", true);

                    // While falling, the nose turns downward. Here atan2(-1, 0) is -90°, and
                    // subtracting 90 gives -180°, which points the graphic's up vector straight
                    // down.
                    if (velocity.y < 0)
                    {
                        Vector2 direction = Vector2.down;
                        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
                        Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);

                        enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, rotation, Time.deltaTime * gravityRotationSpeed);

                        float addangle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                        enemyTurn.transform.rotation = Quaternion.Euler(0, 0, addangle - 90);
                    }
                }

                // The one Move for the steering and falling paths, using whatever velocity the
                // branch above left.
                controller.Move(velocity * Time.deltaTime);
            }
        }
    }

    /// <summary>
    /// Ignored after death. The knockback becomes the mole's velocity directly, and the health bar
    /// fill is the ratio read after base.GetDamage; for example, 30 of 100 points gives 0.3.
    /// </summary>
    public override void GetDamage(float damage, Vector2 knockBack)
    {
        if (die) return;
        base.GetDamage(damage, knockBack);

        velocity = knockBack;
        stunTimer = stunTime;
        enemyMoleAnimator.SetTrigger("Stun");
        getDamageEffect.Play();
        healthBar.fillAmount = currentHealthPoints / maxHealthPoints;
        getDamageSound.Post(this.gameObject);
    }

    /// <summary>
    /// Setting die sends the next Update into the falling branch; the health bar holder is hidden
    /// at once.
    /// </summary>
    public override void Die()
    {
        if (enemyMoleAnimator != null)
            enemyMoleAnimator.SetTrigger("Die");

        healthbarHolder.gameObject.SetActive(false);

        die = true;
        dieSound.Post(this.gameObject);
    }

    /// <summary>
    /// Checks a box centred on the mole, sized by its local scale minus 0.1 on each axis and
    /// rotated by its local z angle. Knockback points from the mole to the player, scaled by
    /// knockBackAmount. This runs every frame, so damage is applied on each frame of overlap.
    /// </summary>
    private void DoDamage()
    {
        //HIT ON PLAYER
        //check if the player is in the attackhitbox
        Collider2D hitBox = Physics2D.OverlapBox(new Vector2(transform.position.x, transform.position.y), new Vector2(transform.localScale.x - 0.1f, transform.localScale.y - 0.1f), transform.localEulerAngles.z, whatIsPlayer);
        if (hitBox != null)
        {
            //get the damageinterface if it has one
            IDamage damageObject = hitBox.GetComponent<IDamage>();
            if (damageObject != null)
            {
                //Take damage
                Vector2 direction = (hitBox.transform.position - transform.position).normalized * knockBackAmount;
                damageObject.GetDamage(damageAmount, direction);
            }
        }
    }

    /// <summary>
    /// Spotting the player within patrolRange switches to Hunting, but this frame still steers
    /// toward the patrol point. The subtraction of 90 turns the atan2 angle, measured from +x, into
    /// a rotation whose up vector follows the direction; for example, (0,1) gives 90-90 = 0, which
    /// is no rotation. Velocity follows the graphic's smoothed up vector, not the target direction.
    /// </summary>
    void Patrolling()
    {
        if (CheckForPlayer(patrolRange))
            moleState = MoleAI.Hunting;

        if (Physics2D.Raycast(checkMolePos.position, enemyGraphic.transform.up, checkMoleLength, whatIsEnemyMole))
        {
            Vector2 direction = CheckForMole();

            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;

            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, rotation, Time.deltaTime * patrolRotationSpeed);

            float addangle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            enemyTurn.transform.rotation = Quaternion.Euler(0, 0, addangle - 90);
        }
        else
        {
            Vector2 direction = nextPatrolpoint - new Vector2(transform.position.x, transform.position.y);
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, rotation, Time.deltaTime * patrolRotationSpeed);

            float addangle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            enemyTurn.transform.rotation = Quaternion.Euler(0, 0, addangle - 90);
        }
        velocity = enemyGraphic.transform.up * patrolDigSpeed;

    }

    /// <summary>
    /// Mirrors Patrolling but steers toward the player, and falls back to Patrolling when the
    /// player is no longer visible within huntingRange.
    /// </summary>
    void Hunting()
    {
        if (!CheckForPlayer(huntingRange))
            moleState = MoleAI.Patrolling;

        if (Physics2D.Raycast(checkMolePos.position, enemyGraphic.transform.up, checkMoleLength, whatIsEnemyMole))
        {
            Vector2 direction = CheckForMole();

            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;

            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, rotation, Time.deltaTime * huntingRotationSpeed);

            float addangle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            enemyTurn.transform.rotation = Quaternion.Euler(0, 0, addangle - 90);
        }
        else
        {
            Vector2 direction = new Vector2(player.transform.position.x, player.transform.position.y) - new Vector2(transform.position.x, transform.position.y);
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90;
            Quaternion rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, rotation, Time.deltaTime * huntingRotationSpeed);

            float addangle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
            enemyTurn.transform.rotation = Quaternion.Euler(0, 0, addangle - 90);
        }

        velocity = enemyGraphic.transform.up * huntingDigSpeed;
    }

    /// <summary>
    /// Moves along the graphic's up vector at dashSpeed until dashTimer runs out. The timer is then
    /// refilled, and the ground checks in Update resume on the next frame.
    /// </summary>
    private void Dashing()
    {
        if (dashTimer <= 0)
        {
            dashing = false;
            dashTimer = dashTimerValue;
            return;
        }

        // Uses the velocity from the previous frame, before it is overwritten below.
        float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
        enemyTurn.transform.rotation = Quaternion.Euler(0, 0, angle - 90);

        dashTimer -= Time.deltaTime;
        velocity = enemyGraphic.transform.up * dashSpeed;
        controller.Move(velocity * Time.deltaTime);
    }

    /// <summary>
    /// Fans out pairs of rays from the current heading: eulerAngles.z + 90 is the world angle of
    /// the graphic's up vector. Each step widens both sides by rotationSpacing and tests the
    /// counter-clockwise side first. For example, with a spacing of 30, three rays per side and z =
    /// 0, it checks 90, then 120 and 60, then 150 and 30. It returns the first clear direction, or
    /// the reverse of up if none is clear.
    /// </summary>
    Vector2 CheckForMole()
    {
        float angle = enemyGraphic.transform.eulerAngles.z + 90;

        float leftAngle = angle;
        for (int i = 0; i < checkMoleRayAmount; i++)
        {
            RaycastHit2D rightHit2D = Physics2D.Raycast(checkMolePos.position, RadianToVector2((angle) * Mathf.Deg2Rad), checkMoleLength, whatIsEnemyMole);
            RaycastHit2D leftHit2D = Physics2D.Raycast(checkMolePos.position, RadianToVector2((leftAngle) * Mathf.Deg2Rad), checkMoleLength, whatIsEnemyMole);

            if (!rightHit2D)
            {
                Debug.DrawRay(checkMolePos.position, RadianToVector2((angle) * Mathf.Deg2Rad) * 5, Color.yellow);
                print(checkMoleRayAmount);
                return RadianToVector2((angle) * Mathf.Deg2Rad).normalized;
            }
            else if (!leftHit2D)
            {
                Debug.DrawRay(checkMolePos.position, RadianToVector2((leftAngle) * Mathf.Deg2Rad) * 5, Color.yellow);
                print(checkMoleRayAmount);
                return RadianToVector2((leftAngle) * Mathf.Deg2Rad).normalized;
            }

            angle += rotationSpacing;
            leftAngle -= rotationSpacing;
        }

        Debug.DrawRay(checkMolePos.position, -enemyGraphic.transform.forward * 5, Color.yellow);
        return -enemyGraphic.transform.up;
    }

    /// <summary>
    /// Within 1 unit of the target, the index bounces between the ends. For three points the route
    /// is 0, 1, 2, 1, 0. With a single point both checks pass, goForward ends false, and the index
    /// stays 0.
    /// </summary>
    void CheckNextPatrolPoint()
    {
        if (Vector2.Distance(transform.position, nextPatrolpoint) < 1f)
        {
            if (currentPatrolPoint == 0)
            {
                goForward = true;
            }
            if (currentPatrolPoint == patrolPoints.Length - 1)
            {
                goForward = false;
            }

            if (goForward)
                currentPatrolPoint++;
            else
                currentPatrolPoint = Mathf.Max(currentPatrolPoint - 1, 0);

            nextPatrolpoint = patrolPoints[currentPatrolPoint].position;
        }
    }

    /// <summary>
    /// Draws both detection ranges and the same ray fan that CheckForMole casts, for tuning in the
    /// editor.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.DrawWireSphere(transform.position, huntingRange);
        Gizmos.DrawWireSphere(transform.position, patrolRange);

        float angle = enemyGraphic.transform.eulerAngles.z + 90;
        float leftAngle = angle;
        for (int i = 0; i < checkMoleRayAmount; i++)
        {
            Gizmos.DrawRay(checkMolePos.position, RadianToVector2((angle) * Mathf.Deg2Rad) * checkMoleLength);
            Gizmos.DrawRay(checkMolePos.position, RadianToVector2((leftAngle) * Mathf.Deg2Rad) * checkMoleLength);

            angle += rotationSpacing;
            leftAngle -= rotationSpacing;
        }
    }

    /// <summary>
    /// Returns the unit vector at the given angle, measured counter-clockwise from +x.
    /// </summary>
    public static Vector2 RadianToVector2(float radian)
    {
        return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
    }

    /// <summary>
    /// Returns true only when the first whatIsHitable collider along the line to the player is the
    /// player, so anything on that layer mask that stands in between blocks detection.
    /// </summary>
    bool CheckForPlayer(float checkPlayerRange)
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, (player.transform.position - transform.position).normalized, checkPlayerRange, whatIsHitable);
        if (hit.collider != null && hit.collider.gameObject == player.gameObject)
        {
            return true;
        }
        else
            return false;
    }
    //^^^^^ end of state machine ^^^^^

    private enum MoleAI
    {
        Patrolling,
        Hunting
    }
}
