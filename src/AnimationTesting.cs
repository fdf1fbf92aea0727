/*
 * Runs a test rig for several animal forms. Each frame it turns keyboard and controller input into
 * Animator parameters and simple movement: Transform.Translate for most forms, Rigidbody2D
 * velocity for the squirrel. Update reads the raw stick into directionalInput and lets keys 1 to 6
 * switch form through TransformInto. It then calls the per-form method for every form flag that is
 * still set. Each per-form method fires its form's trigger once, when the stored character
 * differs, and then maps buttons to triggers and bools. The main character, fox and squirrel share
 * one jump state (timeBeforeJump, fallingTime, decreaseFallingtime), but each keeps its own
 * mid-air and animation-buffer counters, which are restored from reset copies taken in Start.
 */
using UnityEngine;

public class AnimationTesting : MonoBehaviour
{
    /// <summary>
    /// Remembers which form's Animator trigger was fired last. Each per-form method compares
    /// against it so that its trigger fires only once per change of form, not every frame.
    /// </summary>
    private enum aktualCharacter
    {
      MainChar,
      Mole,
      Fish,
      Fox,
      Squirrel,
      Owl
    }
    [Space]
    [Tooltip("Is this an enemy?")]
    public bool enemy;
    private Animator animatorCharacters;
    /// <summary>
    /// Starts as MainChar, the enum's first member. Start fires the "MainChar" trigger itself, so
    /// the first MainChar() call sees no change and does not fire it again.
    /// </summary>
    private aktualCharacter character;
    /// <summary>
    /// The root object that is currently shown. TransformInto activates the new root and
    /// deactivates this one, so the main root must be the active one when the scene starts.
    /// </summary>
    private GameObject characterRoot;
    [Space]
    public bool mainChar;
    public GameObject mainCharRoot;
    public float mainCharMaxAnimtionSpeed = 2;
    public float mainCharMinAnimationSpeed = 0.2f;
    public float mainCharSpeed;
    /// <summary>
    /// Time that horizontal input must be held before the walk state is entered. Running past 0.8
    /// input does not wait for it. It is restored from the reset copy whenever the stick returns to
    /// the dead zone.
    /// </summary>
    public float mainCharAnimationBuffer;
    private float mainCharResetAnimationBuffer;
    public float mainCharTimeInMidAir;
    private float resetMainCharTimeInMidAir;
    public float mainCharJumpForce;
    /// <summary>
    /// Time spent rising while the jump is held. It is drained again during the descent at the same
    /// force, so the fall covers the distance of the rise. Example: rising for 0.5 s at force 20
    /// goes up 10 units, and the fall then lasts 0.5 s and goes down 10 units.
    /// </summary>
    private float fallingTime;
    private float resetFallingTime;
    /// <summary>
    /// Set once rising has actually begun. Without it a release during the pre-jump delay would
    /// start a descent from the ground.
    /// </summary>
    private bool decreaseFallingtime = false;
    /// <summary>
    /// Raw axes, with no smoothing. Keyboard input gives -1, 0 or 1, while analog sticks give
    /// values in between.
    /// </summary>
    private Vector2 directionalInput;
    public ParticleSystem HealingBurst;
    public ParticleSystem HealingCharacter;
    public GameObject spear;
    [Space]
    public bool mole;
    public GameObject moleRoot;
    public GameObject moleTurn;
    [Space]
    public bool fish;
    public GameObject fishRoot;
    public GameObject fishTurn;
    [Space]
    public bool fox;
    public GameObject foxRoot;
    public float foxSpeed = 35;
    public float foxJumpForce = 50;
    /// <summary>
    /// Delay with the jump button held before rising starts. It is declared among the fox fields,
    /// but MainChar and Squirrel count it down too.
    /// </summary>
    public float timeBeforeJump;
    private float resetTimeBeforeJump;
    public float foxMaxAnimtionSpeed = 2;
    public float foxMinAnimationSpeed = 0.2f;
    public float foxTimeInMidAir;
    private float foxResetTimeInMidAir;
    public float foxAnimationBuffer;
    private float foxResetAnimationBuffer;
    [Space]
    public bool squirrel;
    public GameObject squirrelRoot;
    public float squirrelSpeed = 33.3f;
    public float squirrelJumpForce = 500;
    public float squirrelMaxAnimtionSpeed = 2;
    public float squirrelMinAnimationSpeed = 0.2f;
    public float squirrelTimeInMidAir;
    private float resetSquirrelTimeInMidAir;
    public float squirrelAnimationBuffer;
    private float squirrelResetAnimationBuffer;
    /// <summary>
    /// Ray lengths used by Squirrel. The short wall rays (distanceToWall) mean the squirrel is on a
    /// wall, and the longer ones (distanceBeforeWall) mean it is near one.
    /// </summary>
    public float distanceToWall = 3;
    public float distanceBeforeWall = 10;
    public float distanceToGround = 2;
    Rigidbody2D rb;
    /// <summary>
    /// Divisor for the wall-slide descent, so it must be nonzero. A value of 2 halves both the
    /// drain of fallingTime and the distance moved per frame.
    /// </summary>
    public float wallSlidingSpeed;
    public GameObject Nut;
    [Space]
    public bool owl;
    public GameObject owlRoot;
    /// <summary>
    /// True while the owl faces left. It makes each Flip trigger fire once per crossing of the flip
    /// cone instead of every frame.
    /// </summary>
    bool fliped = false;
    [Range(0, -1)]
    public float nosediveConeDownwards = -0.6f;
    [Range(0, 1)]
    public float flipCone = 0.3f;
    [Space]
    public LayerMask whatIsGround;

    /// <summary>
    /// Squirrel idle countdown. When it passes zero the squirrel sits, and any Rigidbody2D velocity
    /// restarts it from the reset copy.
    /// </summary>
    public float timeBeforIdleInterrupt;
    private float resetTimeBeforIdleInterrupt;

    /// <summary>
    /// Copies every countdown's Inspector value into its reset field before any per-frame code
    /// decrements it. Without these copies the timers could never be refilled.
    /// </summary>
    void Start()
    {
        characterRoot = mainCharRoot;

        animatorCharacters = GetComponent<Animator>();

        resetTimeBeforeJump = timeBeforeJump;
        foxResetTimeInMidAir = foxTimeInMidAir;
        resetSquirrelTimeInMidAir = squirrelTimeInMidAir;
        resetMainCharTimeInMidAir = mainCharTimeInMidAir;

        mainCharResetAnimationBuffer = mainCharAnimationBuffer;
        foxResetAnimationBuffer = foxAnimationBuffer;
        squirrelResetAnimationBuffer = squirrelAnimationBuffer;

        resetTimeBeforIdleInterrupt = timeBeforIdleInterrupt;

        // Cached for the gravity-scale changes in Squirrel, while the velocity reads and writes
        // there fetch the component again.
        rb = GetComponent<Rigidbody2D>();

        animatorCharacters.SetTrigger("MainChar");
    }

    void Update()
    {
        directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

        // The switch keys run before the per-form calls, so the flag set by TransformInto takes
        // effect in this same frame.
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
          TransformInto(aktualCharacter.MainChar, ref mainCharRoot, ref mainChar);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
          TransformInto(aktualCharacter.Mole, ref moleRoot, ref mole);
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
          TransformInto(aktualCharacter.Fish, ref fishRoot, ref fish);
        }

        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
          TransformInto(aktualCharacter.Fox, ref foxRoot, ref fox);
        }

        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
          TransformInto(aktualCharacter.Squirrel, ref squirrelRoot, ref squirrel);
        }

        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
          TransformInto(aktualCharacter.Owl, ref owlRoot, ref owl);
        }
        

        // Each flag is checked on its own. TransformInto leaves only one set, but flags ticked in
        // the Inspector would run several forms together.
        if (mainChar)
            MainChar();

        if (mole)
            Mole();

        if (fish)
            Fish();

        if (fox)
            Fox();

        if (squirrel)
            Squirrel();

        if (owl)
            Owl();
    }

    void MainChar()
    {
        // Fires the form trigger only on a change of form. The same trigger is fired again around
        // death to reset the Animator's trigger state.
        if (character != aktualCharacter.MainChar)
        {
            animatorCharacters.SetTrigger("MainChar");
            character = aktualCharacter.MainChar;
        }

        if (Input.GetButtonDown("Fire3"))
        {
            animatorCharacters.SetTrigger("Attack");
        }
        if (Input.GetKeyDown(KeyCode.Keypad7))
        {
            animatorCharacters.SetTrigger("Attack_Up");
        }
        if (Input.GetButtonDown("Fire2"))
        {
            animatorCharacters.SetTrigger("Attack_Down");
        }
        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            //Heal
            animatorCharacters.SetTrigger("Heal");
            HealingBurst.Play();
            HealingCharacter.Play();
        }
        if (Input.GetKeyDown(KeyCode.Keypad9))
        {
            // While Keypad9 is held, the spear is shown 10 units above the character and parented
            // to it so that it follows. Release unparents it and marks it as flying.
            animatorCharacters.SetBool("HoldingSpear", true);
            spear.SetActive(true);
            spear.transform.position = new Vector2(transform.position.x, transform.position.y + 10);
            spear.transform.parent = gameObject.transform;
            spear.GetComponent<Spear>().isFlying = false;
        }
        if (Input.GetKeyUp(KeyCode.Keypad9))
        {
            animatorCharacters.SetBool("HoldingSpear", false);
            spear.transform.parent = null;
            spear.GetComponent<Spear>().isFlying = true;
        }

        // Moves horizontally only, at mainCharSpeed units per second at full input. A controller
        // value of 0.5 moves half that.
        transform.Translate(new Vector2(directionalInput.x, 0) * mainCharSpeed * Time.deltaTime);

        // Input under 0.05 is treated as no movement, which clears both locomotion bools.
        if (Mathf.Abs(directionalInput.x) > 0.05)
        {
            // The buffer only delays entering Walking. A push past 0.8 sets Running in either
            // branch, whether or not the buffer has run out.
            mainCharAnimationBuffer -= Time.deltaTime;
            if (mainCharAnimationBuffer <= 0)
            {
                if (Mathf.Abs(directionalInput.x) > 0.8f)
                {
                    animatorCharacters.SetBool("Running", true);
                    // Facing comes from the sign of the x scale, and the magnitude is kept.
                    // Example: scale 3 with input -1 gives scale -3.
                    transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
                else
                {
                    animatorCharacters.SetBool("Running", false);
                    animatorCharacters.SetBool("Walking", true);

                    // Maps input linearly from min at 0 to max at 1. With the defaults 0.2 and 2,
                    // an input of 0.5 gives 1.8 × 0.5 + 0.2 = 1.1. Input past 0.8 runs instead, so
                    // walking tops out near 1.64.
                    var newAnimationSpeed = (mainCharMaxAnimtionSpeed - mainCharMinAnimationSpeed) * Mathf.Abs(directionalInput.x) + mainCharMinAnimationSpeed;
                    animatorCharacters.SetFloat("Walk_Speed_Multiplier", newAnimationSpeed);
                    transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
            }
            else
            {
                if (Mathf.Abs(directionalInput.x) > 0.8f)
                {
                    animatorCharacters.SetBool("Running", true);
                    transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
            }
        }
        else
        {
            animatorCharacters.SetBool("Running", false);
            animatorCharacters.SetBool("Walking", false);

            // Refills the buffer so that every new movement waits the full delay again.
            mainCharAnimationBuffer = mainCharResetAnimationBuffer;
        }

        if (Input.GetButton("Fire1"))
        {
            // Holding the jump keeps the mid-air timer full and counts down the pre-jump delay.
            // Once that delay reaches zero, each frame rises by jumpForce × deltaTime and adds
            // deltaTime to fallingTime.
            animatorCharacters.SetBool("Jumping", true);
            mainCharTimeInMidAir = resetMainCharTimeInMidAir;
            timeBeforeJump -= Time.deltaTime;

            if (timeBeforeJump <= 0)
            {
                fallingTime += Time.deltaTime;
                decreaseFallingtime = true;
                transform.Translate(Vector2.up * mainCharJumpForce * Time.deltaTime);
            }
        }
        else
        {
            // After release the character hangs for mainCharTimeInMidAir seconds before
            // descending. Jumping changes to Falling once, on the first released frame.
            mainCharTimeInMidAir -= Time.deltaTime;

            if (animatorCharacters.GetBool("Jumping"))
            {
                animatorCharacters.SetBool("Jumping", false);
                animatorCharacters.SetBool("Falling", true);
            }
            if (mainCharTimeInMidAir <= 0)
            {
                if (decreaseFallingtime)
                {
                    fallingTime -= Time.deltaTime;
                    transform.Translate(Vector2.down * mainCharJumpForce * Time.deltaTime);
                }
                // A release during the pre-jump delay leaves nothing to drain, so the reset
                // happens as soon as the hang time ends.
                if (fallingTime <= 0)
                {
                    animatorCharacters.SetBool("Falling", false);
                    decreaseFallingtime = false;
                    // Restoring both timers here, rather than on release, stops a new jump from
                    // starting until the fall has finished.
                    timeBeforeJump = resetTimeBeforeJump;
                    mainCharTimeInMidAir = resetMainCharTimeInMidAir;
                }
            }
        }
        // Look up is allowed only while W is held and the Animator is not jumping, falling or in
        // an attack. Otherwise the bool is cleared every frame.
        if (Input.GetKey(KeyCode.W) == true && animatorCharacters.GetBool("Jumping") == false && animatorCharacters.GetBool("Falling") == false && animatorCharacters.GetBool("Attack") == false && animatorCharacters.GetBool("Attack_Up") == false && animatorCharacters.GetBool("Attack_Down") == false)
        {
            animatorCharacters.SetBool("LookUp", true);
        }
        else
        {
            animatorCharacters.SetBool("LookUp", false);
        }
        if (Input.GetKey(KeyCode.S) == true && animatorCharacters.GetBool("Jumping") == false && animatorCharacters.GetBool("Falling") == false && animatorCharacters.GetBool("Attack") == false && animatorCharacters.GetBool("Attack_Up") == false && animatorCharacters.GetBool("Attack_Down") == false)
        {
            animatorCharacters.SetBool("LookDown", true);
        }
        else
        {
            animatorCharacters.SetBool("LookDown", false);
        }

        // The form trigger fires on both press and release of Keypad0, so Dead is held only while
        // the key is down.
        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("MainChar"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", true);
        }
        if (Input.GetKeyUp(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("MainChar"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", false);
        }
    }
    void Mole()
    {
        if (character != aktualCharacter.Mole)
        {
            animatorCharacters.SetTrigger("Mole");
            character = aktualCharacter.Mole;
        }

        // A dead zone of 0.2 on the stick length keeps the last heading when the stick is
        // released, instead of snapping to angle 0.
        if(directionalInput.magnitude > 0.2)
        {
            float angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            // Subtracting 90 makes up input the unrotated pose. Example: right input (0 degrees)
            // rotates the turn object to -90.
            moleTurn.transform.rotation = Quaternion.Euler(0, 0, angle - 90);
        }

        if (Input.GetButtonDown("Fire2"))
        {
            animatorCharacters.SetTrigger("Dash");
        }

        if (Input.GetButtonDown("Fire1"))
        {
            // Fire1 toggles IsAirborn, so each press switches between the two states.
            if (animatorCharacters.GetBool("IsAirborn"))
            {
                animatorCharacters.SetBool("IsAirborn", false);
            }
            else
            {
                animatorCharacters.SetBool("IsAirborn", true);
            }
        }

        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Mole"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", true);
        }
        if (Input.GetKeyUp(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Mole"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", false);
        }
    }

    void Fish()
    {
        if (character != aktualCharacter.Fish)
        {
            animatorCharacters.SetTrigger("Fish");
            character = aktualCharacter.Fish;
        }
        if (directionalInput.magnitude > 0.2)
        {
            float angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            // Subtracting 180 makes left input the unrotated pose. Example: up input (90 degrees)
            // gives -90.
            fishTurn.transform.rotation = Quaternion.Euler(0, 0, angle - 180);
        }

        //swim Animation faster or slower depending on time after last swim
        if(animatorCharacters.GetFloat("Swim_Speed_Multiplier") > 0.8f)
        {
            // Decays the swim speed by 0.3 per second until it is no longer above 0.8. After a
            // dash sets it to 3, the decay takes about 7.3 seconds.
            animatorCharacters.SetFloat("Swim_Speed_Multiplier", animatorCharacters.GetFloat("Swim_Speed_Multiplier") - 0.3f * Time.deltaTime);
        }

        if (Input.GetButtonDown("Fire1"))
        {
            animatorCharacters.SetTrigger("Dash");
            animatorCharacters.SetFloat("Swim_Speed_Multiplier", 3);
        }
        if (Input.GetKey(KeyCode.Space) == true)
        {
            animatorCharacters.SetBool("Mouth_Open", true);
        }
        else
        {
            animatorCharacters.SetBool("Mouth_Open", false);
        }
        // Mouth_Open was set from Space just above, so Fire2 attacks only while Space is held.
        if (Input.GetButtonDown("Fire2") && animatorCharacters.GetBool("Mouth_Open") == true)
        {
            animatorCharacters.SetTrigger("Attack");
        }
        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Fish");
            animatorCharacters.SetBool("Dead", true);
        }
        if (Input.GetKeyUp(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Fish");
            animatorCharacters.SetBool("Dead", false);
        }
    }
    void Fox()
    {
        // For an enemy neither branch runs, so LookUp and LookDown keep whatever value they
        // already had.
        if (Input.GetKey(KeyCode.W) == true && animatorCharacters.GetBool("Jumping") == false && animatorCharacters.GetBool("Falling") == false && animatorCharacters.GetBool("Attack") == false && animatorCharacters.GetBool("Attack_Up") == false && animatorCharacters.GetBool("Attack_Down") == false && !enemy)
        {
            animatorCharacters.SetBool("LookUp", true);
        }
        else if (!enemy)
        {
            animatorCharacters.SetBool("LookUp", false);
        }
        if (Input.GetKey(KeyCode.S) == true && animatorCharacters.GetBool("Jumping") == false && animatorCharacters.GetBool("Falling") == false && animatorCharacters.GetBool("Attack") == false && animatorCharacters.GetBool("Attack_Up") == false && animatorCharacters.GetBool("Attack_Down") == false && !enemy)
        {
            animatorCharacters.SetBool("LookDown", true);
        }
        else if (!enemy)
        {
            animatorCharacters.SetBool("LookDown", false);
        }

        // Enemies never record Fox as their character, so the form trigger is fired only for the
        // player's fox.
        if (character != aktualCharacter.Fox && !enemy)
        {
            animatorCharacters.SetTrigger("Wolve");
            character = aktualCharacter.Fox;
        }

        // Same movement, animation buffer and jump logic as MainChar, with the fox's speed, force
        // and counters. The pre-jump delay and falling state are shared with the other forms.
        transform.Translate(new Vector2(directionalInput.x, 0) * foxSpeed * Time.deltaTime);

        if (Mathf.Abs(directionalInput.x) > 0.05)
        {
            foxAnimationBuffer -= Time.deltaTime;
            if (foxAnimationBuffer <= 0)
            {
                if (Mathf.Abs(directionalInput.x) > 0.8f)
                {
                    animatorCharacters.SetBool("Running", true);
                    transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
                else
                {
                    animatorCharacters.SetBool("Running", false);
                    animatorCharacters.SetBool("Walking", true);

                    var newAnimationSpeed = (foxMaxAnimtionSpeed - foxMinAnimationSpeed) * Mathf.Abs(directionalInput.x) + foxMinAnimationSpeed;
                    animatorCharacters.SetFloat("Walk_Speed_Multiplier", newAnimationSpeed);
                    transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
            }
            else
            {
                if (Mathf.Abs(directionalInput.x) > 0.8f)
                {
                    animatorCharacters.SetBool("Running", true);
                    transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
            }
        }
        else
        {
            animatorCharacters.SetBool("Running", false);
            animatorCharacters.SetBool("Walking", false);

            foxAnimationBuffer = foxResetAnimationBuffer;
        }

        // Uses the shared timeBeforeJump and fallingTime, so a form switch in the middle of a jump
        // carries that state into the new form.
        if (Input.GetButton("Fire1"))
        {
            animatorCharacters.SetBool("Jumping", true);
            foxTimeInMidAir = foxResetTimeInMidAir;
            timeBeforeJump -= Time.deltaTime;

            if (timeBeforeJump <= 0)
            {
                fallingTime += Time.deltaTime;
                decreaseFallingtime = true;
                transform.Translate(Vector2.up * foxJumpForce * Time.deltaTime);
            }
        }
        else
        {
            foxTimeInMidAir -= Time.deltaTime;

            if (animatorCharacters.GetBool("Jumping"))
            {
                animatorCharacters.SetBool("Jumping", false);
                animatorCharacters.SetBool("Falling", true);
            }
            if (foxTimeInMidAir <= 0)
            {
                if (decreaseFallingtime)
                {
                    fallingTime -= Time.deltaTime;
                    transform.Translate(Vector2.down * foxJumpForce * Time.deltaTime);
                }
                if (fallingTime <= 0)
                {
                    animatorCharacters.SetBool("Falling", false);
                    decreaseFallingtime = false;
                    timeBeforeJump = resetTimeBeforeJump;
                    foxTimeInMidAir = foxResetTimeInMidAir;
                }
            }
        }

        if (Input.GetButtonDown("Fire2"))
        {
            // The player fox fires the form trigger again together with Attack, while an enemy
            // uses the separate TripleAttack trigger.
            if (!enemy)
            {
                animatorCharacters.SetTrigger("Wolve");
                animatorCharacters.SetTrigger("Attack");
            }
            else
            {
                animatorCharacters.SetTrigger("TripleAttack");
            }
        }
        if (enemy && Input.GetButtonDown("Fire3"))
        {
            animatorCharacters.SetTrigger("JumpAttack");
        }
        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Wolve"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", true);
        }
        if (Input.GetKeyUp(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Wolve"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", false);
        }
    }
    void Squirrel()
    {
        if (character != aktualCharacter.Squirrel)
        {
            animatorCharacters.SetTrigger("Squirrel");
            character = aktualCharacter.Squirrel;
        }

        // All rays start at the pivot and test only whatIsGround layers. A RaycastHit2D counts as
        // true when it hit a collider.
        var ground = Physics2D.Raycast(transform.position, Vector2.down, distanceToGround, whatIsGround);
        var wallLeft = Physics2D.Raycast(transform.position, Vector2.left, distanceToWall, whatIsGround);
        var wallRight = Physics2D.Raycast(transform.position, Vector2.right, distanceToWall, whatIsGround);
        var wallBeforeLeft = Physics2D.Raycast(transform.position, Vector2.left, distanceBeforeWall, whatIsGround);
        var wallBeforeRight = Physics2D.Raycast(transform.position, Vector2.right, distanceBeforeWall, whatIsGround);

        if (Input.GetKey(KeyCode.W) == true && animatorCharacters.GetBool("Jumping") == false && animatorCharacters.GetBool("Falling") == false && animatorCharacters.GetBool("Attack") == false && animatorCharacters.GetBool("Attack_Up") == false && animatorCharacters.GetBool("Attack_Down") == false && !enemy)
        {
            animatorCharacters.SetBool("LookUp", true);
        }
        else if (!enemy)
        {
            animatorCharacters.SetBool("LookUp", false);
        }
        if (Input.GetKey(KeyCode.S) == true && animatorCharacters.GetBool("Jumping") == false && animatorCharacters.GetBool("Falling") == false && animatorCharacters.GetBool("Attack") == false && animatorCharacters.GetBool("Attack_Up") == false && animatorCharacters.GetBool("Attack_Down") == false && !enemy)
        {
            animatorCharacters.SetBool("LookDown", true);
        }
        else if (!enemy)
        {
            animatorCharacters.SetBool("LookDown", false);
        }

        timeBeforIdleInterrupt -= Time.deltaTime;
        // Sitting is entered once the idle timer goes negative. The timer keeps running below zero
        // until movement resets it.
        if (timeBeforIdleInterrupt < 0)
        {
            animatorCharacters.SetBool("Sitting", true);
        }
        // Reads the velocity left by the previous frame and the physics step, before this frame
        // overwrites it below.
        if(GetComponent<Rigidbody2D>().velocity != Vector2.zero)
        {
            timeBeforIdleInterrupt = resetTimeBeforIdleInterrupt;
            animatorCharacters.SetBool("Sitting", false);
        }

        // Velocity is set outright each frame, so y is forced to zero. At full input the squirrel
        // runs squirrelSpeed units per second.
        GetComponent<Rigidbody2D>().velocity = new Vector2(directionalInput.x, 0) * squirrelSpeed;

        // The dead zone here is 0.03, smaller than the 0.05 that MainChar and Fox use.
        if (Mathf.Abs(directionalInput.x) > 0.03)
        {
            squirrelAnimationBuffer -= Time.deltaTime;
            if (squirrelAnimationBuffer <= 0)
            {
                if (Mathf.Abs(directionalInput.x) > 0.8f)
                {
                    animatorCharacters.SetBool("Running", true);
                    // && binds before ||, so the facing turns only when no wall is within
                    // distanceBeforeWall, or when the squirrel is grounded. Clinging to a wall in
                    // the air keeps the current facing.
                    if (!wallBeforeLeft && !wallBeforeRight || ground)
                        transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
                else
                {
                    animatorCharacters.SetBool("Running", false);
                    animatorCharacters.SetBool("Walking", true);

                    var newAnimationSpeed = (squirrelMaxAnimtionSpeed - squirrelMinAnimationSpeed) * Mathf.Abs(directionalInput.x) + squirrelMinAnimationSpeed;
                    animatorCharacters.SetFloat("Walk_Speed_Multiplier", newAnimationSpeed);
                    if (!wallBeforeLeft && !wallBeforeRight || ground)
                        transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
            }
            else
            {
                if (Mathf.Abs(directionalInput.x) > 0.8f)
                {
                    animatorCharacters.SetBool("Running", true);
                    if (!wallBeforeLeft && !wallBeforeRight || ground)
                        transform.localScale = new Vector2(Mathf.Sign(directionalInput.x) * Mathf.Abs(transform.localScale.x), transform.localScale.y);
                }
            }
        }
        else
        {
            animatorCharacters.SetBool("Running", false);
            animatorCharacters.SetBool("Walking", false);

            squirrelAnimationBuffer = squirrelResetAnimationBuffer;
        }

        if (Input.GetButton("Fire1"))
        {
            animatorCharacters.SetBool("Jumping", true);
            squirrelTimeInMidAir = resetSquirrelTimeInMidAir;
            timeBeforeJump -= Time.deltaTime;

            if (timeBeforeJump <= 0)
            {
                fallingTime += Time.deltaTime;
                decreaseFallingtime = true;
                transform.Translate(Vector2.up * squirrelJumpForce * Time.deltaTime);
            }
        }
        else
        {
            squirrelTimeInMidAir -= Time.deltaTime;

            if (animatorCharacters.GetBool("Jumping"))
            {
                animatorCharacters.SetBool("Jumping", false);
                animatorCharacters.SetBool("Falling", true);
            }

            // Touching the ground or either wall clears Falling at once, even during the hang
            // time. The translate-based descent below still goes on while fallingTime remains.
            if (ground || wallLeft || wallRight)
            {
                animatorCharacters.SetBool("Falling", false);
            }
            if (squirrelTimeInMidAir <= 0)
            {
                if (decreaseFallingtime)
                {
                    // On a wall, the drain and the descent are both divided by wallSlidingSpeed,
                    // so the same distance is covered more slowly. Example: with a value of 2, the
                    // fall takes twice as long at half the speed.
                    if (wallLeft || wallRight)
                    {
                        fallingTime -= Time.deltaTime/wallSlidingSpeed;
                        transform.Translate(Vector2.down * squirrelJumpForce * Time.deltaTime/wallSlidingSpeed);
                    }
                    else
                    {
                        fallingTime -= Time.deltaTime;
                        transform.Translate(Vector2.down * squirrelJumpForce * Time.deltaTime);
                    }
                }
                if (fallingTime <= 0)
                {
                    animatorCharacters.SetBool("Falling", false);
                    decreaseFallingtime = false;
                    timeBeforeJump = resetTimeBeforeJump;
                    squirrelTimeInMidAir = resetSquirrelTimeInMidAir;
                }
            }
        }

        // Near a wall means a hit on a long side ray while the ground ray misses.
        if (wallBeforeLeft && !ground || wallBeforeRight && !ground) //squirrel near wall
        {
            animatorCharacters.SetBool("NearWall", true);
        }
        else
        {
            animatorCharacters.SetBool("NearWall", false);
        }

        if (wallLeft && !ground || wallRight && !ground) //squirrel on wall
        {
            animatorCharacters.SetBool("Wall", true);
            // Gravity is lowered from 10 to 3 while the squirrel clings to a wall off the ground,
            // and restored as soon as either ray condition ends.
            rb.gravityScale = 3;
        }
        else
        {
            animatorCharacters.SetBool("Wall", false);
            rb.gravityScale = 10;
        }

        if (ground)
        {
            animatorCharacters.SetBool("IsAirborn", false);
        }
        else {
            animatorCharacters.SetBool("IsAirborn", true);
        }
        if (Input.GetButtonDown("Fire3"))
        {
            animatorCharacters.SetTrigger("Attack");
        }
        if (Input.GetButtonDown("Fire2"))
        {
            animatorCharacters.SetTrigger("Attack_Down");
        }
        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Squirrel"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", true);
        }
        if (Input.GetKeyUp(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Squirrel"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", false);
        }
    }

    void Owl()
    {
        // Reads the same raw axes that Update already stored.
        directionalInput = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));

        // The dot product with world right is the cosine of the owl's rotation. Example: a
        // rotation of 180 gives -1, which is below -0.3, so Flip fires once and fliped blocks a
        // repeat.
        if(Vector2.Dot(Vector2.right, transform.right) < -flipCone && !fliped)
        {
            fliped = true;
            animatorCharacters.SetTrigger("Flip");
        }
        if (Vector2.Dot(Vector2.right, transform.right) > flipCone && fliped)
        {
            fliped = false;
            animatorCharacters.SetTrigger("Flip");
        }

        // Debug.DrawRay is visible only in the Scene view, with gizmos shown.
        Debug.DrawRay(transform.position, transform.right);

        if (animatorCharacters.GetBool("IsAirborn") || enemy) {
            // Atan2(0, 0) is 0, so releasing the stick while airborne snaps the owl to face right.
            float angle = Mathf.Atan2(directionalInput.y, directionalInput.x) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0, 0, angle);

            // The dot product with world up is the sine of the rotation. Example: pointing
            // straight down gives -1, which is below -0.6, so Nosedive is set.
            if (Vector2.Dot(Vector2.up, transform.right) < nosediveConeDownwards)
            {
                animatorCharacters.SetBool("Nosedive", true);
            }
            else
            {
                animatorCharacters.SetBool("Nosedive", false);
            }
        }

        if (character != aktualCharacter.Owl)
        {
            animatorCharacters.SetTrigger("Owl");
            character = aktualCharacter.Owl;
        }

        if (Input.GetButton("Fire3"))
        {
            animatorCharacters.SetBool("Idle", true);
        }
        else
        {
            animatorCharacters.SetBool("Idle", false);
        }
        // For the player, Fire2 clears IsAirborn, and releasing Fire1 sets it again. While it is
        // clear, rotation and the nosedive check are skipped.
        if (Input.GetButtonDown("Fire2") && !enemy)
        {
            //Move sideways
            animatorCharacters.SetBool("IsAirborn", false);
        }
        if (Input.GetButtonDown("Fire1"))
        {
            if (!enemy)
            {
                //Dash
                animatorCharacters.SetTrigger("Dash");
            }
            else
            {
                animatorCharacters.SetTrigger("Attack");
            }
        }
        if (Input.GetButtonUp("Fire1"))
        {
            animatorCharacters.SetBool("IsAirborn", true);
        }

        // Uses the smoothed GetAxis with a 0.1 threshold, unlike the raw axes used for movement
        // elsewhere.
        if (Input.GetAxis("Horizontal") > 0.1 || Input.GetAxis("Horizontal") < -0.1)
        {
            animatorCharacters.SetBool("Walking", true);
        }
        else
        {
            animatorCharacters.SetBool("Walking", false);
        }

        if (Input.GetKey(KeyCode.W) == true && animatorCharacters.GetBool("Jumping") == false && animatorCharacters.GetBool("Falling") == false && animatorCharacters.GetBool("Attack") == false && animatorCharacters.GetBool("Attack_Up") == false && animatorCharacters.GetBool("Attack_Down") == false && !enemy)
        {
            animatorCharacters.SetBool("LookUp", true);
        }
        else if (!enemy)
        {
            animatorCharacters.SetBool("LookUp", false);
        }
        if (Input.GetKey(KeyCode.S) == true && animatorCharacters.GetBool("Jumping") == false && animatorCharacters.GetBool("Falling") == false && animatorCharacters.GetBool("Attack") == false && animatorCharacters.GetBool("Attack_Up") == false && animatorCharacters.GetBool("Attack_Down") == false && !enemy)
        {
            animatorCharacters.SetBool("LookDown", true);
        }
        else if (!enemy)
        {
            animatorCharacters.SetBool("LookDown", false);
        }

        if (Input.GetKeyDown(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Owl"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", true);
        }
        if (Input.GetKeyUp(KeyCode.Keypad0))
        {
            animatorCharacters.SetTrigger("Owl"); //to reset all animation triggers
            animatorCharacters.SetBool("Dead", false);
        }
    }

    //for owl nut attack
    public void ThrowNut()
    {
        // The spawn uses no rotation. The horizontal impulse is opposite in sign to the x scale
        // and grows with its size. Example: scale 1 gives (-50, 25), and scale -2 gives (100, 25).
        GameObject tempNut = Instantiate(Nut, transform.position, Quaternion.identity);
        tempNut.GetComponent<Rigidbody2D>().AddForce(new Vector2(-1 * transform.localScale.x * 50, 25), ForceMode2D.Impulse);
    }
    public void ThrowNutBack()
    {
        GameObject tempNut = Instantiate(Nut, transform.position, Quaternion.identity);
        // Mirror of ThrowNut: the horizontal impulse follows the sign of the x scale. Example:
        // scale 1 gives (50, 25).
        tempNut.GetComponent<Rigidbody2D>().AddForce(new Vector2(1 * transform.localScale.x * 50, 25), ForceMode2D.Impulse);
    }

    public void Flip()
    {
        // Negates the y scale, so two calls restore the original orientation.
        transform.localScale = new Vector2(transform.localScale.x, transform.localScale.y * -1);
    }

    void TransformInto(aktualCharacter transformIntoCharacter, ref GameObject root, ref bool setToChar) //auf ref geändert, weil ich mit rootGameobject nötigen Code gesparrt hab!
    {
        // For the player, the target form's method runs once here, before the flags change, so its
        // trigger fires at once. Update then runs it again in the same frame because its flag is
        // now set.
        if (!enemy)
        {
          if (transformIntoCharacter == aktualCharacter.MainChar)
          {
            MainChar();
          }
          if (transformIntoCharacter == aktualCharacter.Mole)
          {
            Mole();
          }
          if (transformIntoCharacter == aktualCharacter.Fish)
          {
            Fish();
          }
          if (transformIntoCharacter == aktualCharacter.Fox)
          {
            Fox();
          }
          if (transformIntoCharacter == aktualCharacter.Squirrel)
          {
            Squirrel();
          }
          if (transformIntoCharacter == aktualCharacter.Owl)
          {
            Owl();
          }

          // Clears every form flag before setting the target one, which leaves exactly one form
          // active for the player.
          mainChar = false;
          mole = false;
          fish = false;
          fox = false;
          squirrel = false;
          owl = false;

          // setToChar is passed by ref and aliases the form's own bool field, so this assignment
          // sets that field directly.
          setToChar = true;

          // Pressing the key of the current form finds the same root and toggles nothing.
          // Otherwise the new root is shown before the old one is hidden.
          if (characterRoot != root)
          {
            root.SetActive(true);
            characterRoot.SetActive(false);
            characterRoot = root;
          }
        }
        else if (root != gameObject && root != null)
          {
            // An enemy shows the target root and deactivates its own whole GameObject, which stops
            // this component's updates. This is skipped when the root is this object or
            // unassigned.
            root.SetActive(true);
            gameObject.SetActive(false);
          }
    }

    /// <summary>
    /// Drawn only while the squirrel flag is set. The long rays are grey, and the short wall and
    /// ground rays turn from white to red together when the ground ray hits.
    /// </summary>
    private void OnDrawGizmos() //only somewhat debugging for squirrel, not perfect
    {
        if (squirrel)
        {
            Gizmos.color = Color.grey;
            Gizmos.DrawRay(transform.position, Vector2.left * distanceBeforeWall);
            Gizmos.DrawRay(transform.position, Vector2.right * distanceBeforeWall);

            Gizmos.color = Color.white;
            if (Physics2D.Raycast(transform.position, Vector2.down, distanceToGround, whatIsGround))
            {
                Gizmos.color = Color.red;
            }
            Gizmos.DrawRay(transform.position, Vector2.left * distanceToWall);
            Gizmos.DrawRay(transform.position, Vector2.right * distanceToWall);
            Gizmos.DrawRay(transform.position, Vector2.down * distanceToGround);
        }
    }
}
