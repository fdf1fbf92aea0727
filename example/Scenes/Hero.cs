using Cinemachine;
using UnityEngine;

namespace Example.Scenes
{
    // The hero of the game scene: one body (collider, Controller2D, PlayerManager) with every form's
    // script on it, the shared graphic with the animator and its events, the forms' cameras, and the
    // spear, nut, rope and hook markers the forms use.
    public static class Hero
    {
        public static readonly string[] SurfaceTags = { "Grass", "Stone", "Wood" };

        public static GameObject Build(GameUI ui)
        {
            // Mole reads the main camera's Animator at start.
            var mainCamera = Kit.Obj("Main Camera", 5f, 1f);
            mainCamera.tag = "MainCamera";
            mainCamera.AddComponent<Camera>();
            Kit.Animator(mainCamera);

            var go = Kit.Obj("Player", 5f, 1f, null, Layers.Player);
            go.tag = "Player";
            var box = Kit.Box(go, 0.541f, 0.963f);
            box.offset = new Vector2(-0.033f, 0.018f);
            var controller = Kit.Add<Controller2D>(go);
            controller.collisionMask = Layers.Mask(Layers.Ground, Layers.Wall, Layers.Soil);
            controller.whatIsThrough = Layers.Mask(Layers.Through);

            // The graphic all forms turn and flip; it carries the animator, so the animation events
            // reach PlayerAnimationManager and DeathManager on it.
            var graphic = Kit.Obj("PlayerGraphic", 0f, 0f, go.transform, Layers.Player);
            var animator = Kit.Animator(graphic,
                ("Heal", 0.4f, "Heal"),
                ("BiteAttack", 0.25f, "FoxAttack"),
                ("ThrowNut", 0.2f, "ThrowNut"),
                ("ThrowNutBack", 0.2f, "ThrowNutBack"),
                ("Dead", 1f, "ResetPlayer"));
            var graphics = new GameObject[6];
            string[] graphicNames = { "HeroGraphic", "FoxGraphic", "MoleGraphic", "FishGraphic", "SquirrelGraphic", "BirdGraphic" };
            for (int i = 0; i < graphics.Length; i++)
            {
                graphics[i] = Kit.Obj(graphicNames[i], 0f, 0f, graphic.transform, Layers.Player);
                graphics[i].SetActive(i == 0);
            }
            // Each form's walk and run clips step with that form's own sound.
            foreach (var (form, method) in new[] { (0, "PlayerFootsteps"), (1, "FoxFootSteps"), (4, "SquirrelFootsteps"), (5, "BirdFootsteps") })
            {
                EngineHost.AddAnimationEvent(animator, "Walking", 0.25f, method, graphics[form]);
                EngineHost.AddAnimationEvent(animator, "Running", 0.2f, method, graphics[form]);
            }

            // Cameras, one per form.
            var cameras = new CinemachineVirtualCamera[6];
            string[] cameraNames = { "HeroCamera", "FoxCamera", "SquirrelCamera", "BirdCamera", "MoleCamera", "FishCamera" };
            for (int i = 0; i < cameras.Length; i++)
            {
                cameras[i] = Kit.Add<CinemachineVirtualCamera>(Kit.Obj(cameraNames[i], 0f, 0f, go.transform));
                cameras[i].m_Priority = i == 0 ? 1 : 0;
            }

            var enemies = Layers.Mask(Layers.Enemy, Layers.Hitable, Layers.EnemyMole, Layers.EnemyFish);
            var water = Layers.Mask(Layers.Water);
            var through = Layers.Mask(Layers.Through);

            var manager = Kit.Add<PlayerManager>(go);

            var player = Kit.Add<Player>(go);
            BuildPlayer(player, go, graphic, ui, enemies, water, through);
            player.playerCamera = cameras[0];

            var fox = Kit.Add<Fox>(go);
            fox.playerGraphic = graphic;
            fox.playerSprite = graphics[1];
            fox.playerCamera = cameras[1];
            fox.whatIsWater = water;
            fox.footSteps = new AK.Wwise.Event("Play_FoxFootsteps");
            fox.moveSpeed = 8f;
            fox.maxJumpHeight = 3f;
            fox.minJumpHeight = 1f;
            fox.timeToJumpApex = 0.35f;
            fox.jumpForgivenessTimeValue = 0.1f;
            fox.whatIsThrough = through;
            fox.horizontalJumpBoostUp = 12f;
            fox.horizontalJumpBoostDown = 9f;
            fox.climbStepsVelocity = 5f;
            fox.attackVelocity = new Vector2(14f, 4f);
            fox.checkCollisionRange = 0.4f;
            fox.attackSize = new Vector2(1f, 0.8f);
            fox.attackTransform = Kit.Obj("FoxAttack", 0.7f, -0.2f, graphic.transform).transform;
            fox.enemyMask = enemies;
            fox.attackTimerValue = 0.3f;
            fox.damageAmount = 1f;
            fox.knockBackForce = 8f;
            Surfaces(fox);
            Stun(fox);

            var squirrel = Kit.Add<Squirrel>(go);
            squirrel.playerGraphic = graphic;
            squirrel.squirrelGraphic = graphics[4];
            squirrel.playerSprite = graphics[4];
            squirrel.playerCamera = cameras[2];
            squirrel.whatIsWater = water;
            squirrel.footSteps = new AK.Wwise.Event("Play_SquirrelFootsteps");
            squirrel.moveSpeed = 7f;
            squirrel.maxJumpHeight = 3f;
            squirrel.minJumpHeight = 1f;
            squirrel.timeToJumpApex = 0.35f;
            squirrel.jumpForgivenessTimeValue = 0.1f;
            squirrel.whatIsThrough = through;
            squirrel.wallSlideDownSpeed = 6f;
            squirrel.wallStickTime = 0.25f;
            squirrel.wallJumpClimb = new Vector2(7.5f, 16f);
            squirrel.wallJumpOff = new Vector2(8.5f, 7f);
            squirrel.wallLeap = new Vector2(18f, 17f);
            squirrel.wallSlideStaticSpeed = 1f;
            squirrel.checkNearWallLength = 0.8f;
            squirrel.checkCollisionRange = 0.4f;
            squirrel.nutGravity = 30f;
            squirrel.nutTime = 0.5f;
            squirrel.shootTransform = Kit.Obj("NutShootPosition", 0.3f, 0.2f, graphic.transform).transform;
            squirrel.throwRange = 8f;
            squirrel.enemyMask = enemies;
            squirrel.nutRotator = Kit.Obj("NutRotator", 0f, 0f, go.transform).transform;
            squirrel.nutHolder = Kit.Obj("NutHolder", 0f, 4f, squirrel.nutRotator).transform;
            squirrel.nutSize = new Vector2(3f, 8f);
            squirrel.defaultRange = 6f;
            squirrel.playerNut = BuildNut(enemies);
            Surfaces(squirrel);
            Stun(squirrel);

            var bird = Kit.Add<Bird>(go);
            bird.playerGraphic = graphic;
            bird.playerSprite = graphics[5];
            bird.playerCamera = cameras[3];
            bird.whatIsWater = water;
            bird.footSteps = new AK.Wwise.Event("Play_BirdFootsteps");
            bird.maxFlySpeed = 30f;
            bird.flydash = 8f;
            bird.downSpeed = 15f;
            bird.upSpeed = 10f;
            bird.flyRotationSpeed = 4f;
            bird.fallDownRotationSpeed = 5f;
            bird.fallDownTimerValue = 0.5f;
            bird.dashCoolDownValue = 0.3f;
            bird.minFlySpeed = 6f;
            bird.dashForce = 15f;
            bird.dashTimerValue = 0.2f;
            bird.checkDashPos = Kit.Obj("CheckDashPosition", 0f, 0.4f, graphic.transform).transform;
            bird.checkDashLength = 0.6f;
            bird.whatIsDashAble = Layers.Mask(Layers.Ground, Layers.Wall, Layers.Soil);
            bird.moveSpeed = 4f;
            bird.groundDashSpeedMax = 30f;
            bird.chargeTime = 1f;
            bird.horizontalBoost = 5f;
            bird.jumpHeight = 2f;
            bird.timeToJumpApex = 0.3f;
            bird.jumpTime = 0.3f;
            bird.whatIsThrough = through;
            bird.attackSize = new Vector2(1.2f, 1.2f);
            bird.damageTimerValue = 0.4f;
            bird.invincibleTimerValue = 0.4f;
            bird.enemyMask = enemies;
            bird.damageAmount = 1f;
            bird.knockBackAmount = 8f;
            bird.nosediveConeDownwards = -0.5f;
            bird.flipCone = 0.2f;
            bird.dashFlaps = ui.dashFlaps;
            var birdUI = Kit.Obj("BirdUI", 0f, 0f, ui.canvas);
            birdUI.SetActive(false);
            bird.BirdUI = birdUI;
            bird.checkCollisionRange = 0.4f;
            Surfaces(bird);
            Stun(bird);

            var mole = Kit.Add<Mole>(go);
            mole.playerGraphic = graphic;
            mole.playerSprite = graphics[2];
            mole.playerCamera = cameras[4];
            mole.digSpeed = 0.08f;
            mole.digRotationSpeed = 5f;
            mole.rotationSpeed = 3f;
            mole.minRotationSpeed = 1f;
            mole.maxRotationSpeed = 6f;
            mole.rotationSpeedmultiplier = 1f;
            mole.gravity = 30f;
            mole.airSpeed = 6f;
            mole.dashForce = 0.16f;
            mole.dashTimeValue = 0.3f;
            mole.dashCooldownValue = 0.6f;
            mole.digDashRotationSpeed = 3f;
            mole.airDashForce = 0.15f;
            mole.airDashTimeValue = 0.25f;
            mole.airDirectionGizmo = Kit.Obj("MoleAirDirection", 0f, 0f);
            mole.airDirectionGizmo.SetActive(false);
            mole.checkDigLength = 4f;
            mole.checkDigPos = Kit.Obj("CheckDigPosition", 0f, 0f, go.transform).transform;
            mole.checkDigRadius = 0.3f;
            mole.whatIsDigAble = Layers.Mask(Layers.Soil);
            mole.moleCollisionMask = Layers.Mask(Layers.Ground, Layers.Wall);
            mole.playerCollisionMask = controller.collisionMask;
            mole.whatIsWater = water;
            mole.moleTurn = Kit.Obj("MoleTurn", 0f, 0f, graphics[2].transform).transform;
            mole.moleTurnInput = Kit.Obj("MoleTurnInput", 0f, 0f, graphic.transform).transform;
            mole.digTypeTag = new[] { "Soil", "Stone" };
            mole.digTypeSwitches = new[] { new AK.Wwise.Switch("Soil"), new AK.Wwise.Switch("Stone") };
            mole.attackSize = new Vector2(1f, 1f);
            mole.invincibleTimerValue = 0.3f;
            mole.enemyMask = enemies;
            mole.damageAmount = 1f;
            mole.knockBackAmount = 8f;
            mole.checkCollisionRange = 0.3f;
            mole.animationTurnAngleUp = 60f;
            mole.animationTurnAngleDown = 60f;
            Stun(mole);

            var fish = Kit.Add<Fish>(go);
            fish.playerGraphic = graphic;
            fish.playerSprite = graphics[3];
            fish.playerCamera = cameras[5];
            fish.checkWaterRadius = 0.3f;
            fish.whatIsWater = water;
            fish.swimRotationSpeed = 5f;
            fish.swimGravity = 1f;
            fish.swimForceValue = 10f;
            fish.swimForceTime = 0.5f;
            fish.forceWhenGravity = 3f;
            fish.swimCoolDownValue = 0.4f;
            fish.dashTimeValue = 0.2f;
            fish.dashForce = 6f;
            fish.gravity = 30f;
            fish.fallRotationSpeed = 3f;
            fish.fishTurn = Kit.Obj("FishTurn", 0f, 0f, graphics[3].transform).transform;
            fish.fishTurnInput = Kit.Obj("FishTurnInput", 0f, 0f, graphic.transform).transform;
            fish.animationTurnAngleUp = 45f;
            fish.animationTurnAngleDown = 45f;
            fish.flipCone = 0.2f;
            fish.turnSpeed = 5f;
            fish.turnTimerValue = 0.2f;
            fish.attackSize = new Vector2(1f, 0.8f);
            fish.damageTimerValue = 0.3f;
            fish.invincibleTimerValue = 0.3f;
            fish.enemyMask = enemies;
            fish.damageAmount = 1f;
            fish.knockBackAmount = 8f;
            fish.checkCollisionRange = 0.3f;
            Stun(fish);

            var cameraManager = Kit.Add<CameraManager>(go);
            cameraManager.checkFixedCameraRadius = 0.5f;
            cameraManager.whatIsCamera = Layers.Mask(Layers.CameraZone);
            cameraManager.currentCamera = cameras[0];

            var animationManager = Kit.Add<PlayerAnimationManager>(graphic);
            Kit.Set(animationManager, "player", player);
            Kit.Set(animationManager, "playerFox", fox);
            Kit.Set(animationManager, "playerBird", bird);
            Kit.Set(animationManager, "playerSquirrel", squirrel);
            Kit.Add<DeathManager>(graphic);

            WireManager(manager, ui, animator, graphics);
            return go;
        }

        static void BuildPlayer(Player player, GameObject go, GameObject graphic, GameUI ui, LayerMask enemies, LayerMask water, LayerMask through)
        {
            player.playerGraphic = graphic;
            player.playerSprite = graphic.transform.GetChild(0).gameObject;
            player.whatIsWater = water;
            player.waterForce = 1.5f;
            player.swimOffset = 0.3f;
            player.maxWaterVelocity = -2f;
            player.swimSpeed = 4f;
            player.accelerationTimeGrounded = 0.1f;
            player.moveSpeed = 6f;
            player.jumpForgivenessTimeValue = 0.1f;
            player.maxJumpHeight = 4f;
            player.minJumpHeight = 1f;
            player.timeToJumpApex = 0.4f;
            player.accelerationTimeAirborne = 0.2f;
            player.whatIsThrough = through;
            player.wallSlideSpeedMax = 3f;
            player.wallStickTime = 0.25f;

            player.attackTimerValue = 0.3f;
            player.damage = 1f;
            player.knockBackForce = 10f;
            player.upVelocity = 12f;
            player.sideVelocity = 5f;
            player.downVelocity = 5f;
            player.attackPositions = new[]
            {
                Kit.Obj("AttackSide", 0.8f, 0f, graphic.transform).transform,
                Kit.Obj("AttackUp", 0f, 1f, graphic.transform).transform,
                Kit.Obj("AttackDown", 0f, -1f, graphic.transform).transform
            };
            player.attackSize = new[] { new Vector2(1.2f, 1f), new Vector2(1f, 1.2f), new Vector2(1f, 1.2f) };
            player.showSwordGizmo = new[] { true, true, true };
            player.whatIsHitAble = enemies;

            player.hookRange = 8f;
            player.whatIsHookable = Layers.Mask(Layers.HookTo, Layers.HookThrough, Layers.Enemy);
            player.hookThrough = Layers.Mask(Layers.HookThrough);
            player.hookOn = Layers.Mask(Layers.HookTo);
            player.hookEnemy = Layers.Mask(Layers.Enemy);
            var hookMarker = Kit.Obj("HookMarker", 0f, 0f, ui.canvas);
            hookMarker.SetActive(false);
            player.objectToHookUI = hookMarker.transform;
            player.hookRotator = Kit.Obj("HookRotator", 0f, 0f, go.transform).transform;
            player.hookHolder = Kit.Obj("HookHolder", 0f, 4f, player.hookRotator).transform;
            player.hookSize = new Vector2(3f, 8f);
            player.multiplySpeed = true;
            player.hookTimerValue = 0.2f;
            player.hookSpeed = 20f;
            player.maxHookSpeed = 30f;
            player.hookSpeedMultiplied = 15f;
            player.hookSpeedMultilpier = 30f;
            player.hookEnemyBoost = new Vector2(10f, 15f);
            player.hookOnBoost = new Vector2(10f, 18f);
            player.lineDrawSpeed = 60f;
            player.handTransform = Kit.Obj("Hand", 0.3f, 0.2f, graphic.transform).transform;
            var rope = Kit.Obj("HookRope", 0f, 0f, go.transform);
            var grapplingRope = Kit.Add<Rope.GrapplingRope>(rope);
            grapplingRope.lineRenderer = rope.AddComponent<LineRenderer>();
            player.grapplingRope = grapplingRope;

            // The marker that shows the nearest hookable point in reach, whatever the stick says.
            var hookRange = Kit.Add<GrapplingHook>(Kit.Obj("HookRange", 0f, 0f, go.transform));
            hookRange.hookRange = player.hookRange;
            hookRange.whatIsHookable = player.whatIsHookable;
            hookRange.objectToHookUI = Kit.Obj("HookRangeMarker", 0f, 0f, ui.canvas).transform;

            player.spearTimerValue = 1f;
            player.spear = BuildSpear(enemies);
            player.spearKnockback = 5f;
            player.loadSpearPosition = Kit.Obj("LoadSpearPosition", 0.3f, 0.3f, graphic.transform).transform;

            player.healAmount = 1f;
            player.healPlayerTimerValue = 0.5f;
            player.healEffect = Kit.Obj("HealEffect", 0f, 0f, go.transform).AddComponent<ParticleSystem>();

            player.interactingRange = 1.5f;
            player.whatIsInteractable = Layers.Mask(Layers.Interactable);

            Surfaces(player);
            player.footSteps = new AK.Wwise.Event("Play_Footsteps");
            player.footstepCounterValue = 0.3f;
            player.hookSurfaceTag = SurfaceTags;
            player.hookSurfaceSwitches = Switches();
            player.swordSurfacetypeTags = SurfaceTags;
            player.swordSurfaceSwitches = Switches();
            player.checkCollisionRange = 0.4f;
            player.gizmoCollider = go.GetComponent<BoxCollider2D>();
            Stun(player);
        }

        static ThrowingSpear BuildSpear(LayerMask enemies)
        {
            var go = Kit.Obj("HeroSpear", 0f, 0f);
            var spear = Kit.Add<ThrowingSpear>(go);
            spear.speed = 25f;
            spear.range = 30f;
            spear.whatIsGround = Layers.Mask(Layers.Ground, Layers.Wall, Layers.Soil);
            spear.damageRange = 0.4f;
            spear.damageAmount = 2f;
            spear.knockBackAmount = 8f;
            spear.whatIsEnemy = enemies;
            go.SetActive(false);
            return spear;
        }

        static PlayerNut BuildNut(LayerMask enemies)
        {
            var go = Kit.Obj("HeroNut", 0f, 0f);
            var nut = Kit.Add<PlayerNut>(go);
            nut.hitTimerValue = 1.5f;
            nut.nutGraphic = Kit.Obj("NutGraphic", 0f, 0f, go.transform).transform;
            nut.damageRange = 0.4f;
            nut.damageAmount = 1f;
            nut.knockBackAmount = 5f;
            nut.whatIsEnemy = enemies;
            go.SetActive(false);
            return nut;
        }

        static AK.Wwise.Switch[] Switches()
        {
            var switches = new AK.Wwise.Switch[SurfaceTags.Length];
            for (int i = 0; i < switches.Length; i++) switches[i] = new AK.Wwise.Switch(SurfaceTags[i]);
            return switches;
        }

        static void Surfaces(Animal animal)
        {
            Kit.Set(animal, "surfaceTags", SurfaceTags);
            Kit.Set(animal, "surfaceSwitches", Switches());
        }

        static void Stun(Animal animal)
        {
            animal.stunAcceleration = 0.2f;
            animal.stunTime = 0.3f;
        }

        static void WireManager(PlayerManager manager, GameUI ui, Animator animator, GameObject[] graphics)
        {
            manager.playerAnimator = animator;
            manager.playerGraphics = graphics;
            manager.selectRange = 2f;
            manager.whatIsFriendlyAnimal = Layers.Mask(Layers.Friendly);
            manager.maxHealthPoints = 5;
            manager.maxHealthPotionAmount = 2;
            manager.healthPotionAmount = 2;
            manager.invincibleTimerValue = 1f;
            manager.maxSpearAmount = 3;
            manager.currentSpearAmount = 3;
            manager.healthBar = ui.healthBar;
            manager.healthPotionText = ui.potionText;
            manager.healthBarAnimator = ui.healthBarAnimator;
        }
    }
}
