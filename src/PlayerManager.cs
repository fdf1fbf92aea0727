using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The hero's state beside his forms: health, potions, spears, the learned forms and the current
/// one, switching into a selected friendly animal, damage, death and the respawn at the last
/// checkpoint.
/// </summary>
public class PlayerManager : MonoBehaviour, IDamage
{
    [Header("Graphics")]
    public Animator playerAnimator;
    /// <summary>
    /// One graphic per form: 0 hero, 1 fox, 2 mole, 3 fish, 4 squirrel, 5 bird.
    /// </summary>
    public GameObject[] playerGraphics;

    [Header("Animals")]
    public List<Animal> animals = new List<Animal>();
    [HideInInspector] public Animal currentAnimal;
    [HideInInspector] public bool canChangeAnimal = true;
    [HideInInspector] public Vector2 lastAnimalVelocity;
    [HideInInspector] public float lookDirection = 1;
    Animal playerAnimal;

    [Header("Select Animal")]
    public float selectRange;
    public LayerMask whatIsFriendlyAnimal;
    FriendlyAnimal selectedAnimal;

    [Header("Health")]
    public int maxHealthPoints;
    [HideInInspector] public float currentHealthPoints;
    public int maxHealthPotionAmount;
    public int healthPotionAmount;
    public float invincibleTimerValue;
    [HideInInspector] public float invincibleTimer;
    [HideInInspector] public bool invincible;
    [HideInInspector] public bool dead;

    [Header("Spear")]
    public int maxSpearAmount;
    public int currentSpearAmount;

    [Header("UI")]
    public Image healthBar;
    public TextMeshProUGUI healthPotionText;
    public Animator healthBarAnimator;

    [Header("Checkpoint")]
    [HideInInspector] public Transform lastCheckpointTransform;
    [HideInInspector] public Animal lastCheckpointAnimal;
    Vector3 startPosition;

    /// <summary>
    /// Seconds played.
    /// </summary>
    [HideInInspector] public float time;

    void Awake()
    {
        // Disabled forms run no Start, so each gets its references here; currentAnimal is set
        // before any other script's first Update reads it.
        foreach (Animal animal in GetComponents<Animal>())
        {
            animal.SetController();
            animal.enabled = false;
        }
        playerAnimal = GetComponent<Player>();
        playerAnimal.enabled = true;
        currentAnimal = playerAnimal;

        lastCheckpointAnimal = playerAnimal;
        startPosition = transform.position;
        currentHealthPoints = maxHealthPoints;
    }

    void Start()
    {
        UpdateHealthbar();
    }

    void Update()
    {
        time += Time.deltaTime;

        if (invincible)
        {
            invincibleTimer -= Time.deltaTime;
            if (invincibleTimer <= 0)
            {
                invincible = false;
            }
        }

        // Same 0.25 deadzone as the hero form, so stick drift does not flip the facing.
        float horizontal = Input.GetAxisRaw("Horizontal");
        if (Mathf.Abs(horizontal) > 0.25f)
        {
            lookDirection = Mathf.Sign(horizontal);
        }
    }

    /// <summary>
    /// Runs after FriendlyAnimal's Update has reset the materials, so the highlight stays visible.
    /// </summary>
    void LateUpdate()
    {
        if (currentAnimal != playerAnimal || dead || !canChangeAnimal)
        {
            SetSelectedAnimal(null);
            return;
        }

        // The selection is the one from the last frame, so a form that turned back with the same
        // button this frame had none and is not switched again at once.
        if (selectedAnimal != null && (Input.GetKeyDown(KeyCode.JoystickButton1) || Input.GetKeyDown(KeyCode.E)))
        {
            selectedAnimal.SwitchAnimal();
            ChangeAnimal(LearnedAnimal(selectedAnimal.KindOfAnimal));
            SetSelectedAnimal(null);
            return;
        }

        SelectAnimal();
    }

    /// <summary>
    /// Selects the nearest friendly animal in range whose kind is a learned form.
    /// </summary>
    void SelectAnimal()
    {
        FriendlyAnimal nearestAnimal = null;
        float nearestDistance = Mathf.Infinity;
        foreach (Collider2D hit in Physics2D.OverlapCircleAll(transform.position, selectRange, whatIsFriendlyAnimal))
        {
            FriendlyAnimal friendlyAnimal = hit.GetComponent<FriendlyAnimal>();
            if (friendlyAnimal == null || LearnedAnimal(friendlyAnimal.KindOfAnimal) == null)
            {
                continue;
            }

            float distance = Vector2.Distance(transform.position, hit.transform.position);
            if (distance < nearestDistance)
            {
                nearestDistance = distance;
                nearestAnimal = friendlyAnimal;
            }
        }

        SetSelectedAnimal(nearestAnimal);
        if (selectedAnimal != null)
        {
            selectedAnimal.ShowSelection();
        }
    }

    void SetSelectedAnimal(FriendlyAnimal friendlyAnimal)
    {
        if (selectedAnimal != null)
        {
            selectedAnimal.selected = false;
        }
        selectedAnimal = friendlyAnimal;
        if (selectedAnimal != null)
        {
            selectedAnimal.selected = true;
        }
    }

    Animal LearnedAnimal(KindOfAnimalType kindOfAnimal)
    {
        return animals.Find(animal => animal.KindOfAnimal == kindOfAnimal);
    }

    public void SwitchToPlayer()
    {
        ChangeAnimal(playerAnimal);
    }

    void ChangeAnimal(Animal newAnimal)
    {
        // OnExitAnimal hands the velocity on through lastAnimalVelocity; AnimalTransition takes it
        // over and shows the form's graphic. CameraManager follows currentAnimal by itself.
        currentAnimal.OnExitAnimal();
        EnterAnimal(newAnimal);
    }

    void EnterAnimal(Animal newAnimal)
    {
        // A disabled form's coroutines go on: its collider retry must not resize the next form's.
        currentAnimal.StopAllCoroutines();
        currentAnimal.enabled = false;
        newAnimal.enabled = true;
        currentAnimal = newAnimal;
        currentAnimal.AnimalTransition();
    }

    public void GetDamage(float damage, Vector2 knockBack)
    {
        if (invincible || dead)
        {
            return;
        }

        currentHealthPoints -= damage;
        currentAnimal.GetKnockBack(knockBack);
        currentAnimal.getDamage.Post(gameObject);

        invincible = true;
        invincibleTimer = invincibleTimerValue;
        UpdateHealthbar();

        if (currentHealthPoints <= 0)
        {
            Die();
        }
    }

    public void Die()
    {
        dead = true;
        playerAnimator.SetBool("Dead", true);
        currentAnimal.die.Post(gameObject);
    }

    /// <summary>
    /// Called from the death animation's event through DeathManager: back at the last checkpoint
    /// (or the start) in the form the checkpoint recorded, with full health.
    /// </summary>
    public void ResetPlayer()
    {
        transform.position = lastCheckpointTransform != null ? lastCheckpointTransform.position : startPosition;
        dead = false;
        // A mole that died while digging never set this back.
        canChangeAnimal = true;
        playerAnimator.SetBool("Dead", false);
        currentHealthPoints = maxHealthPoints;
        UpdateHealthbar();

        // The fall while dead is not carried over into the respawned form.
        currentAnimal.OnExitAnimal();
        lastAnimalVelocity = Vector2.zero;
        EnterAnimal(lastCheckpointAnimal);
    }

    public void UpdateHealthbar()
    {
        healthBar.fillAmount = currentHealthPoints / maxHealthPoints;
        healthPotionText.text = healthPotionAmount.ToString();
    }
}
