/*
 * Drives a fish enemy that swims in water and flops through the air when it leaves it. Each frame,
 * Update checks the dead and stunned states first, then advances the patrol target, then picks
 * patrol or hunt steering in water or ballistic motion in air, and finally moves through the
 * Controller2D. Steering rotates enemyGraphic, and Swimming turns its up axis into velocity.
 * Contact damage, the stun after GetDamage, and the animator parameters read the same velocity and
 * swimForce fields.
 */
using UnityEngine;

public class EnemyFish : EnemyAnimals
{
    [HeaderAttribute("Settings")]
    public bool showGizmo;
    [HeaderAttribute("Player")]
    public LayerMask whatIsPlayer;
    public LayerMask whatIsHitable;
    public GameObject player;
    [HeaderAttribute("Enemy")]
    public GameObject enemyGraphic;
    /// <summary>
    /// Velocity is passed to controller.Move each frame after being multiplied by deltaTime.
    /// </summary>
    Vector2 velocity;
    Controller2D controller;
    [HeaderAttribute("Attack")]
    public float knockBackAmount;
    public float damageAmount;
    [HeaderAttribute("CheckWater")]
    public float checkWaterRadius;
    public LayerMask whatIsWater;
    [HeaderAttribute("Patrolling")]
    public float patrolRange;
    public float patrolSwimTimer;
    public float patrolSwimForce;
    public float patrolRotationSpeed;
    public Transform[] patrolPoints;
    int currentPatrolPoint;
    bool goForward;
    Vector2 nextPatrolpoint;
    Vector2 startPosition;
    [HeaderAttribute("Hunting")]
    public float huntRange;
    public float huntRotationSpeed;
    public float huntSwimTimer;
    public float huntSwimForce;
    [HeaderAttribute("Swimming")]
    float swimTimerValue;
    float swimTimer;
    float swimForceValue;
    float swimForce;
    [RangeAttribute(0, 1)]
    public float swimForceTime;
    FishAI fishStates;
    enum FishAI
    {
        Patrolling,
        Hunting,
    }
    [HeaderAttribute("InAir")]
    public float gravity;
    public float fallRotationSpeed;
    public float dashTimerValue;
    float dashTimer;
    public float dashForce;
    [HeaderAttribute("CheckFish")]
    public int checkFishRayAmount;
    public Transform checkFishPos;
    public float rotationSpacing;
    public float checkFishLength;
    public LayerMask whatIsEnemyFish;
    [HeaderAttribute("Animation")]
    public Animator fishAnimator;
    public Transform fishTurn;
    public float rightTurnTimerValue;
    float rightTurnTimer;
    public float leftTurnTimerValue;
    float leftTurnTimer;
    [HeaderAttribute("Combat")]
    public float accelerationTimeStun;
    public float stunTime;
    float stunTimer;
    public ParticleSystem getDamageEffect;
    bool die;
    public UnityEngine.UI.Image healthBar;
    public UnityEngine.UI.Image healthbarHolder;
    float velocityXSmoothing;
    float velocityYSmoothing;
    void Start()
    {
        // Needs exactly one PlayerManager in the scene and at least one entry in patrolPoints, or
        // Start throws.
        player = FindObjectOfType<PlayerManager>().gameObject;
        controller = GetComponent<Controller2D>();
        fishStates = FishAI.Patrolling;
        swimTimerValue = patrolSwimTimer;
        swimForceValue = patrolSwimForce;
        nextPatrolpoint = patrolPoints[0].position;
        currentHealthPoints = maxHealthPoints;
    }
    void Update()
    {
        // A dead fish drifts to a stop horizontally until it lands, then disables this script, the
        // controller and its collider so Update no longer runs. Vertical speed here is set anew
        // from gravity each frame rather than accumulated.
        if (die)
        {
            if (controller.collisions.below)
            {
                this.enabled = false;
                controller.enabled = false;
                controller.collider.enabled = false;
            }

            velocity.y = Time.deltaTime * -gravity;
            velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref velocityXSmoothing, accelerationTimeStun);
            controller.Move(velocity * Time.deltaTime);
            return;
        }

        // Runs before the stun check, so contact damage still applies while the fish is stunned.
        DoDamage();

        if (stunTimer > 0)
        {
            velocity.x = Mathf.SmoothDamp(velocity.x, 0, ref velocityXSmoothing, accelerationTimeStun);
            velocity.y = Mathf.SmoothDamp(velocity.y, 0, ref velocityYSmoothing, accelerationTimeStun);
            controller.Move(velocity * Time.deltaTime);
            stunTimer -= Time.deltaTime;
            return;
        }

        CheckNextPatrolPoint();

        // Water is detected by overlap at the pivot; leaving it switches to InAir, and touching
        // ground while out of water kills the fish.
        if (Physics2D.OverlapCircle(transform.position, checkWaterRadius, whatIsWater))
        {
            switch (fishStates)
            {
                case FishAI.Patrolling:
                    PatrolSwimming();
                    break;
                case FishAI.Hunting:
                    HuntSwimming();
                    break;
            }
        }
        else
        {
            InAir();
            if (controller.collisions.below)
            {
                Die();
            }
        }

        controller.Move(velocity * Time.deltaTime);
    }
    void LateUpdate()
    {
        // Runs after Update so the animator sees this frame's swimForce and velocity.
        if (fishAnimator != null)
        {
            UpdateAnimations();
        }
    }
    void OnDrawGizmos()
    {
        if (showGizmo)
        {
            Gizmos.DrawWireSphere(transform.position, huntRange);
            Gizmos.DrawWireSphere(transform.position, patrolRange);

            // Mirrors the ray fan in CheckForFish so the editor shows the same directions that are
            // tested at runtime.
            float radian = enemyGraphic.transform.eulerAngles.z + 90;
            float radian2 = radian;
            for (int i = 0; i < checkFishRayAmount; i++)
            {
                Gizmos.DrawRay(checkFishPos.position, RadianToVector2(radian * Mathf.Deg2Rad) * checkFishLength);
                Gizmos.DrawRay(checkFishPos.position, RadianToVector2(radian2 * Mathf.Deg2Rad) * checkFishLength);
                radian += rotationSpacing;
                radian2 -= rotationSpacing;
            }
        }
    }
    void DoDamage()
    {
        // The box is the fish's scale shrunk by 0.1 and rotated with it. With no cooldown here,
        // damage is dealt every frame the overlap lasts.
        Collider2D collider = Physics2D.OverlapBox(transform.position, new Vector2(transform.localScale.x - 0.1f, transform.localScale.y - 0.1f), transform.localEulerAngles.z, whatIsPlayer);
        if (collider != null)
        {
            IDamage damage = collider.GetComponent<IDamage>();
            if (damage != null)
            {
                // Knockback points from the fish toward the player, scaled to knockBackAmount.
                Vector2 knockBack = (collider.transform.position - transform.position).normalized * knockBackAmount;
                damage.GetDamage(damageAmount, knockBack);
            }
        }
    }
    public override void GetDamage(float damage, Vector2 knockBack)
    {
        // Once dead, further hits are ignored so the death animation and sounds are not triggered
        // again.
        if (die) return;

        base.GetDamage(damage, knockBack);
        // The knockback is amplified and then damped to zero by the stun branch of Update; AI
        // steering is paused until stunTimer runs out.
        velocity = knockBack * 4;
        stunTimer = stunTime;
        fishAnimator.SetTrigger("Stun");
        getDamageEffect.Play();
        // The bar shows the remaining fraction of health after the base class has applied the
        // damage.
        healthBar.fillAmount = currentHealthPoints / maxHealthPoints;
        getDamageSound.Post(gameObject);
    }
    public override void Die()
    {
        fishAnimator.SetTrigger("Die");
        healthbarHolder.gameObject.SetActive(false);
        die = true;
        dieSound.Post(gameObject);
    }
    void PatrolSwimming()
    {
        // Hunting starts when the player is visible within patrolRange and ends in HuntSwimming
        // when it is out of sight or beyond huntRange, so two different ranges can give
        // hysteresis. The swim timer is not reset, so the new force applies from the next pulse.
        if (CheckForPlayer(patrolRange))
        {
            fishStates = FishAI.Hunting;
            swimTimerValue = huntSwimTimer;
            swimForceValue = huntSwimForce;
        }

        // If another fish blocks the straight-ahead ray, steering switches to the first clear
        // direction from CheckForFish instead of the patrol point.
        if (Physics2D.Raycast(checkFishPos.position, enemyGraphic.transform.up, checkFishLength, whatIsEnemyFish))
        {
            Vector2 dir = CheckForFish();
            // Atan2 gives the angle from the +x axis, and subtracting 90 makes the graphic's up
            // axis face dir; for example dir (1,0) gives -90 degrees, which turns up to point
            // right.
            Quaternion lookAt = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, lookAt, Time.deltaTime * patrolRotationSpeed);
        }
        else
        {
            Vector2 dir = (nextPatrolpoint - new Vector2(transform.position.x, transform.position.y));
            Quaternion lookAt = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, lookAt, Time.deltaTime * patrolRotationSpeed);
        }

        // The vector from target to fish plus 180 degrees equals the angle toward the target, so
        // fishTurn's x axis faces the patrol point.
        Vector2 fishTurnDir = new Vector2(transform.position.x, transform.position.y) - nextPatrolpoint;
        Quaternion fishTurnAngle = Quaternion.AngleAxis(Mathf.Atan2(fishTurnDir.y, fishTurnDir.x) * Mathf.Rad2Deg + 180, Vector3.forward);
        fishTurn.rotation = Quaternion.Slerp(fishTurn.rotation, fishTurnAngle, Time.deltaTime * 10);

        fishAnimator.SetBool("Mouth_Open", false);
        Swimming();
    }
    void HuntSwimming()
    {
        if (!CheckForPlayer(huntRange))
        {
            fishStates = FishAI.Patrolling;
            swimTimerValue = patrolSwimTimer;
            swimForceValue = patrolSwimForce;
        }
        if (Physics2D.Raycast(checkFishPos.position, enemyGraphic.transform.up, checkFishLength, whatIsEnemyFish))
        {
            Vector2 dir = CheckForFish();
            Quaternion lookAt = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, lookAt, Time.deltaTime * huntRotationSpeed);
        }
        else
        {
            // While hunting, the fish steers straight at the player unless a fish is in the way.
            Vector2 dir = (player.transform.position - transform.position);
            Quaternion lookAt = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
            enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, lookAt, Time.deltaTime * huntRotationSpeed);
        }

        Vector2 fishTurnDir = new Vector2(transform.position.x, transform.position.y) - new Vector2(player.transform.position.x, player.transform.position.y);
        Quaternion fishTurnAngle = Quaternion.AngleAxis(Mathf.Atan2(fishTurnDir.y, fishTurnDir.x) * Mathf.Rad2Deg + 180, Vector3.forward);
        fishTurn.rotation = Quaternion.Slerp(fishTurn.rotation, fishTurnAngle, Time.deltaTime * 10);

        fishAnimator.SetBool("Mouth_Open", false);
        Swimming();
    }
    void Swimming()
    {
        // Swimming is pulsed: every swimTimerValue seconds the force jumps back to swimForceValue.
        // It then decays by swimForce*(1-swimForceTime)*deltaTime; for example force 10,
        // swimForceTime 0.5 and deltaTime 0.02 lose 0.1 that frame.
        if (swimTimer <= 0)
        {
            swimForce = swimForceValue;
            swimTimer = swimTimerValue;
        }
        swimTimer -= Time.deltaTime;
        swimForce -= Mathf.Lerp(swimForce, 0, swimForceTime) * Time.deltaTime;

        // Keeping dashTimer full while in water means the dash in InAir lasts dashTimerValue
        // seconds after leaving the water.
        dashTimer = dashTimerValue;

        // Velocity is replaced each frame, not accumulated, so movement always follows the
        // graphic's facing.
        velocity = enemyGraphic.transform.up * swimForce;
    }
    void InAir()
    {
        // Hitting floor or ceiling ends the dash and cancels vertical speed.
        if (controller.collisions.below || controller.collisions.above)
        {
            dashTimer = 0;
            velocity.y = 0;
        }

        if (dashTimer > 0)
        {
            velocity = enemyGraphic.transform.up * (swimForce + dashForce);
            dashTimer -= Time.deltaTime;
        }
        else
        {
            // After the dash, swimForce is held at its full value and gravity takes over, tilting
            // the fish nose-down once it falls.
            swimForce = swimForceValue;

            if (velocity.y < 0)
            {
                Vector2 dir = Vector2.down;
                Quaternion lookAt = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg - 90, Vector3.forward);
                enemyGraphic.transform.rotation = Quaternion.Slerp(enemyGraphic.transform.rotation, lookAt, Time.deltaTime * fallRotationSpeed);
            }

            velocity.y -= gravity * Time.deltaTime;
        }
    }
    void CheckNextPatrolPoint()
    {
        // Patrol points are visited back and forth. With three points the order is 0,1,2,1,0,1,...
        // With one point both flags are set, goForward ends false and Mathf.Max keeps the index at
        // 0.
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
            {
                currentPatrolPoint++;
            }
            else
            {
                currentPatrolPoint = Mathf.Max(currentPatrolPoint - 1, 0);
            }
            nextPatrolpoint = patrolPoints[currentPatrolPoint].position;
        }
    }
    Vector2 CheckForFish()
    {
        // The angle variables hold degrees until converted; z+90 is the graphic's up direction.
        // With z 0, spacing 15 and three rays, the pairs checked are 90/90, 105/75 and 120/60
        // degrees.
        float radian = enemyGraphic.transform.eulerAngles.z + 90;
        float radian2 = radian;
        for (int i = 0; i < checkFishRayAmount; i++)
        {
            RaycastHit2D hit = Physics2D.Raycast(checkFishPos.position, RadianToVector2(radian * Mathf.Deg2Rad), checkFishLength, whatIsEnemyFish);
            RaycastHit2D hit2 = Physics2D.Raycast(checkFishPos.position, RadianToVector2(radian2 * Mathf.Deg2Rad), checkFishLength, whatIsEnemyFish);
            // Within each step the positive-angle ray is preferred; the first unblocked direction
            // wins.
            if (hit == false)
            {
                Debug.DrawRay(checkFishPos.position, RadianToVector2(radian * Mathf.Deg2Rad) * 5, Color.yellow);
                print(checkFishRayAmount);
                return RadianToVector2(radian * Mathf.Deg2Rad).normalized;
            }
            else if (hit2 == false)
            {
                Debug.DrawRay(checkFishPos.position, RadianToVector2(radian2 * Mathf.Deg2Rad) * 5, Color.yellow);
                print(checkFishRayAmount);
                return RadianToVector2(radian2 * Mathf.Deg2Rad).normalized;
            }

            radian += rotationSpacing;
            radian2 -= rotationSpacing;
        }

        Debug.DrawRay(checkFishPos.position, -enemyGraphic.transform.forward * 5, Color.yellow);
        // If every ray is blocked, the fish turns to face backwards.
        return -enemyGraphic.transform.up;
    }
    public static Vector2 RadianToVector2(float radian)
    {
        return new Vector2(Mathf.Cos(radian), Mathf.Sin(radian));
    }
    void UpdateAnimations()
    {
        // Animation speed follows the decaying pulse; a force of 5 out of 10 plays the swim at
        // half speed.
        fishAnimator.SetFloat("Swim_Speed_Multiplier", swimForce / swimForceValue);

        // A facing flip needs the horizontal direction to persist for the turn timer's duration;
        // each branch resets the other timer so brief reversals do not flip the sprite. Zero x
        // velocity counts as the else branch.
        if (velocity.x < 0)
        {
            leftTurnTimer = leftTurnTimerValue;
            rightTurnTimer -= Time.deltaTime;
            if (rightTurnTimer < 0)
            {
                enemyGraphic.transform.localScale = new Vector2(1, 1);
                fishTurn.transform.localScale = new Vector2(-1, 1);
            }
        }
        else
        {
            rightTurnTimer = rightTurnTimerValue;
            leftTurnTimer -= Time.deltaTime;
            if (leftTurnTimer < 0)
            {
                enemyGraphic.transform.localScale = new Vector2(-1, 1);
                fishTurn.transform.localScale = new Vector2(1, 1);
            }
        }
    }
    bool CheckForPlayer(float checkPlayerRange)
    {
        // This is a line-of-sight test: the first collider in whatIsHitable along the ray must
        // belong to the player object itself, so walls on that mask block detection.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, (player.transform.position - transform.position).normalized, checkPlayerRange, whatIsHitable);

        if (hit.collider != null && hit.collider.gameObject == player.gameObject)
        {
            return true;
        }

        return false;
    }
}
