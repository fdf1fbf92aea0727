using Anima2D;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    // The forest: the fox, squirrel and owl teachers, the friendly fox, squirrel and bird to switch
    // into, and the enemy fox, squirrel and bird.
    public static class Forest
    {
        const int Area = 2;
        static readonly float X0 = World.AreaStart(Area);

        static readonly LayerMask Ground = Layers.Mask(Layers.Ground);
        static readonly LayerMask Player = Layers.Mask(Layers.Player);
        static readonly LayerMask Trigger = Layers.Mask(Layers.Trigger);
        static readonly LayerMask Water = Layers.Mask(Layers.Water);
        static readonly LayerMask Spikes = Layers.Mask(Layers.Spikes);
        static readonly LayerMask Sight = Layers.Mask(Layers.Ground, Layers.Player);

        public static void Build()
        {
            World.Zone(Area, new[] { 1, 3 }, "Forest");
            // The floor: its top is y = 0 over the whole area, but for a pit (x 436..438) that the
            // friendly fox jumps.
            Kit.Block("ForestFloor", X0 + 18f, -5f, 36f, 10f);
            Kit.Block("ForestPit", X0 + 37f, -6.5f, 2f, 10f);
            Kit.Block("ForestFloor2", X0 + 119f, -5f, 162f, 10f);

            // Teachers: talking to them teaches the form and shows its UI.
            Kit.Teacher("FoxTeacher", X0 + 4f, LearnAbility.AnimalToLearn.Fox, "Old Fox", "Run with me, and bite!");
            Kit.Teacher("SquirrelTeacher", X0 + 10f, LearnAbility.AnimalToLearn.Squirrel, "Old Squirrel", "Climb the trees like me.");
            Kit.Teacher("OwlTeacher", X0 + 16f, LearnAbility.AnimalToLearn.Owl, "Old Owl", "Spread your wings and fly.");

            // Friendly fox: patrols from a turn trigger over the pit to a low wall and back.
            TurnTrigger("FoxTurnRight", X0 + 23f, "TurnRightTrigger");
            FriendlyFox("FriendlyFox", X0 + 28f);
            Kit.Block("FoxWall", X0 + 48.5f, 0.75f, 1f, 1.5f);

            // Enemy fox, between two turn triggers.
            TurnTrigger("EnemyFoxTurnRight", X0 + 56f, "TurnRightTrigger");
            TurnTrigger("EnemyFoxTurnLeft", X0 + 89f, "TurnLeftTrigger");
            EnemyFox("EnemyFox", X0 + 75f);

            // In the middle, where the hero passes on his way through: he respawns in the loaded world.
            Kit.CheckPoint("ForestCheckPoint", X0 + 99f, 1f);

            // A tree shaft to wall slide and hop in, then a tree stump the friendly squirrel climbs.
            // Spikes on the shaft's outer side, out to a climbing squirrel's middle: a second squirrel
            // climbing there leaps off them.
            Kit.Block("TreeLeft", X0 + 100.5f, 4f, 1f, 8f);
            Kit.Block("TreeSpikes", X0 + 99.75f, 4.5f, 0.5f, 3f, Layers.Spikes);
            TurnTrigger("SpikeSquirrelTurnRight", X0 + 92f, "TurnRightTrigger");
            FriendlySquirrel("SpikeSquirrel", X0 + 95f);
            Kit.Block("TreeRight", X0 + 104.5f, 4f, 1f, 8f);
            TurnTrigger("SquirrelTurnRight", X0 + 108f, "TurnRightTrigger");
            FriendlySquirrel("FriendlySquirrel", X0 + 110f);
            Kit.Block("Stump", X0 + 116f, 1.25f, 2f, 2.5f);
            TurnTrigger("SquirrelTurnLeft", X0 + 124f, "TurnLeftTrigger");

            // Enemy squirrel with its projectile.
            TurnTrigger("EnemySquirrelTurnRight", X0 + 128f, "TurnRightTrigger");
            TurnTrigger("EnemySquirrelTurnLeft", X0 + 142f, "TurnLeftTrigger");
            EnemySquirrel("EnemySquirrel", X0 + 135f);

            // A branch to bounce off, the friendly bird over the glade and the enemy bird.
            Kit.Block("Branch", X0 + 146.5f, 5.5f, 1f, 5f);
            FriendlyBird("FriendlyBird", X0 + 155f, new[] { new Vector2(X0 + 155f, 1.5f), new Vector2(X0 + 165f, 4f), new Vector2(X0 + 175f, 1.5f) });
            EnemyBird("EnemyBird", X0 + 190f, 5f);

            // A ledge under the enemy bird: a fox paces it, turning at both drops, too deep to jump.
            Kit.Block("FoxLedge", X0 + 195f, 0.75f, 6f, 1.5f);
            FriendlyFox("LedgeFox", X0 + 195f, 2.02f);
        }

        static void TurnTrigger(string name, float x, string tag)
        {
            var go = Kit.Obj(name, x, 0.5f, null, Layers.Trigger);
            go.tag = tag;
            Kit.Box(go, 0.5f, 1f, true);
        }

        static void FriendlyFox(string name, float x, float y = 0.52f)
        {
            var go = Kit.Obj(name, x, y, null, Layers.Friendly);
            Kit.Body(go, 1f, 1f, Ground);
            var fox = Kit.Add<FriendlyFox>(go);
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            fox.friendlyAnimalGraphic = graphic;
            fox.foxAnimator = Kit.Animator(graphic);
            Kit.Highlight(fox, graphic);
            fox.patrol = true;
            fox.lookDirection = 1;
            fox.whatIsPlayer = Player;
            fox.normalSpeed = 3f;
            fox.jumpSpeed = 5f;
            fox.checkJumpLength = 0.5f;
            fox.checkJumpPositionOffset1 = 0.2f;
            fox.checkJumpPositionOffset2 = 2.5f;
            fox.whatIsTrigger = Trigger;
            fox.horizontalJumpBoostUp = 4f;
            fox.horizontalJumpBoostDown = 6f;
            fox.maxJumpHeight = 2f;
            fox.timeToJumpApex = 0.35f;
            fox.turnAroundTimerValue = 0.5f;
        }

        static void FriendlySquirrel(string name, float x)
        {
            var go = Kit.Obj(name, x, 0.42f, null, Layers.Friendly);
            Kit.Body(go, 0.8f, 0.8f, Ground);
            var squirrel = Kit.Add<FriendlySquirrel>(go);
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            squirrel.friendlyAnimalGraphic = graphic;
            squirrel.squirrelAnimator = Kit.Animator(graphic);
            Kit.Highlight(squirrel, graphic);
            squirrel.patrol = true;
            squirrel.lookDirection = 1;
            squirrel.maxJumpHeight = 2f;
            squirrel.timeToJumpApex = 0.35f;
            squirrel.wallSlideSpeed = 3f;
            squirrel.accelerationTimeGrounded = 0.1f;
            squirrel.moveSpeed = 3f;
            squirrel.whatIsTrigger = Trigger;
            squirrel.turnTimerValue = 0.5f;
            squirrel.playerInRange = 6f;
            squirrel.playerInNear = 2f;
            squirrel.checkJumpLength = 1f;
            squirrel.checkJumpPositionOffset2 = 2f;
            squirrel.wallSlideTimerValue = 0.2f;
            squirrel.wallJumpClimb = new Vector2(3f, 10f);
            squirrel.wallLeap = new Vector2(8f, 8f);
            squirrel.wallClimbTimerValue = 0.1f;
            squirrel.wallLeapTimerValue = 0.3f;
            squirrel.checkDamageLength = 0.5f;
            squirrel.checkDamageBoxSize = new Vector2(0.5f, 0.5f);
            squirrel.checkDamagePositionFront = Kit.Obj(name + "DamageFront", 1f, 0f, go.transform).transform;
            squirrel.checkDamagePositionBack = Kit.Obj(name + "DamageBack", -1f, 0f, go.transform).transform;
            squirrel.whatIsDamage = Spikes;
            squirrel.checkNearWallLength = 1f;
        }

        static void FriendlyBird(string name, float x, Vector2[] points)
        {
            var go = Kit.Obj(name, x, points[0].y, null, Layers.Friendly);
            Kit.Body(go, 0.8f, 0.8f, Ground);
            var bird = Kit.Add<FriendlyBird>(go);
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            bird.friendlyAnimalGraphic = graphic;
            bird.birdAnimator = Kit.Animator(graphic);
            Kit.Highlight(bird, graphic);
            bird.patrol = true;
            bird.waitForNextPatrolpoint = true;
            bird.lookDirectionWhenIdleing = 1;
            bird.whatIsPlayer = Player;
            bird.checkPlayerRange = 3f;
            bird.maxFlySpeed = 6f;
            bird.minFlySpeed = 1f;
            bird.flySpeedMultiplier = 4f;
            bird.flyRotationSpeed = 5f;
            bird.flySpeedLerpTime = 0.1f;
            bird.patrolPoints = Kit.Points(name, points);
            bird.patrolTimerValue = 1f;
            bird.nosediveConeDownwards = -0.5f;
            bird.flipCone = 0.2f;
        }

        // The enemy's health bar over its head and the effect its hits play.
        static void Combat(GameObject go, out Image healthBar, out Image holder, out ParticleSystem effect)
        {
            Kit.HealthBar(go, out holder, out healthBar);
            effect = Kit.Obj(go.name + "HitEffect", 0f, 0f, go.transform).AddComponent<ParticleSystem>();
        }

        static void EnemyFox(string name, float x)
        {
            // Lower than the hero (0.963), so its top sight ray meets him standing on the floor.
            var go = Kit.Obj(name, x, 0.48f, null, Layers.Enemy);
            Kit.Body(go, 1f, 0.92f, Ground);
            var fox = Kit.Add<EnemyFox>(go);
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            fox.enemyGraphic = graphic;
            // The clips' events, relayed by the animation manager on the graphic.
            fox.foxAnimator = Kit.Animator(graphic,
                ("TripleAttack", 0.15f, "StartDamage"), ("TripleAttack", 0.2f, "TripleAttackLeap"), ("TripleAttack", 0.7f, "StopDamage"),
                ("JumpAttack", 0.2f, "JumpAttackLeap"), ("JumpAttack", 0.25f, "StartDamage"), ("JumpAttack", 0.8f, "StopDamage"));
            Kit.Add<EnemyFoxAnimationManager>(graphic);
            fox.maxHealthPoints = 3f;
            fox.whatIsPlayer = Player;
            fox.whatIsWater = Water;
            fox.checkJumpLength = 0.5f;
            fox.checkJumpPositionOffset1 = 0.2f;
            fox.checkJumpPositionOffset2 = 2.5f;
            fox.whatIsTrigger = Trigger;
            fox.horizontalJumpBoostUp = 4f;
            fox.horizontalJumpBoostDown = 6f;
            fox.maxJumpHeight = 2f;
            fox.timeToJumpApex = 0.35f;
            fox.patrolRange = 6f;
            fox.patrolSpeed = 2f;
            fox.huntRange = 8f;
            fox.huntingSpeed = 5f;
            fox.huntingTimerValue = 0.4f;
            fox.attackRange = 2.2f;
            fox.tripleAttackForce = 12f;
            fox.closeAttackRange = 1.2f;
            // The graphic faces left unflipped, so its front is at negative local x.
            fox.attackTransform = Kit.Obj(name + "Attack", -0.8f, 0f, graphic.transform).transform;
            fox.attackSize = new Vector2(1.2f, 1f);
            fox.attackTimerJump = 1f;
            fox.attackTimerTriple = 1.2f;
            fox.chargeTimerValue = 0.5f;
            fox.jumpAttackVelocity = new Vector2(14f, 7f);
            fox.damageAmount = 1f;
            fox.knockBackAmount = 8f;
            fox.turnAroundTimerValue = 0.5f;
            fox.accelerationTimeHit = 0.2f;
            fox.stunTime = 0.3f;
            Combat(go, out fox.healthBar, out fox.healthbarHolder, out fox.getDamageEffect);
        }

        static void EnemySquirrel(string name, float x)
        {
            var go = Kit.Obj(name, x, 0.42f, null, Layers.Enemy);
            Kit.Body(go, 0.8f, 0.8f, Ground);
            var squirrel = Kit.Add<EnemySquirrel>(go);
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            squirrel.enemyGraphic = graphic;
            squirrel.squirrelAnimator = Kit.Animator(graphic, ("Attack_Down", 0.3f, "StartRangeAttack"));
            Kit.Add<EnemySquirrelAnimationManager>(graphic).enemySquirrel = squirrel;
            squirrel.maxHealthPoints = 2f;
            squirrel.lookDirection = -1;
            squirrel.whatIsPlayer = Player;
            squirrel.whatIsHitable = Sight;
            squirrel.whatIsWater = Water;
            squirrel.maxJumpHeight = 2f;
            squirrel.timeToJumpApex = 0.35f;
            squirrel.whatIsTrigger = Trigger;
            squirrel.checkJumpLength = 1f;
            squirrel.checkJumpPositionOffset2 = 2f;
            squirrel.projectile = Projectile(name + "Projectile", x);
            squirrel.wallJumpClimb = new Vector2(3f, 10f);
            squirrel.wallLeap = new Vector2(8f, 8f);
            squirrel.wallClimbTimerValue = 0.1f;
            squirrel.wallLeapTimerValue = 0.3f;
            squirrel.whatIsDamage = Spikes;
            squirrel.checkDamageLength = 0.5f;
            squirrel.checkDamageBoxSize = new Vector2(0.5f, 0.5f);
            squirrel.checkDamagePositionFront = Kit.Obj(name + "DamageFront", 1f, 0f, go.transform).transform;
            squirrel.checkDamagePositionBack = Kit.Obj(name + "DamageBack", -1f, 0f, go.transform).transform;
            squirrel.wallSlideSpeed = 3f;
            squirrel.wallSlideTimerValue = 0.2f;
            squirrel.patrolSpeed = 2f;
            squirrel.turnAroundTimerValue = 0.5f;
            squirrel.rangeAttackRange = 10f;
            squirrel.rangeAttackTimerValue = 1.5f;
            squirrel.attackTransform = Kit.Obj(name + "Throw", 0f, 0.6f, go.transform).transform;
            squirrel.nutTime = 0.8f;
            squirrel.knockBackAmount = 6f;
            squirrel.damageAmount = 1f;
            squirrel.accelerationTimeStun = 0.2f;
            squirrel.stunTime = 0.3f;
            squirrel.runAwayRange = 4f;
            squirrel.runAwaySpeed = 5f;
            squirrel.checkNearWallLength = 1f;
            Combat(go, out squirrel.healthBar, out squirrel.healthbarHolder, out squirrel.getDamageEffect);
        }

        // The squirrel's one projectile: it waits in the scene and switches itself off at start.
        static EnemySquirrelProjectile Projectile(string name, float x)
        {
            var go = Kit.Obj(name, x, 1f, null, Layers.Projectile);
            Kit.Body(go, 0.3f, 0.3f, Ground);
            var projectile = Kit.Add<EnemySquirrelProjectile>(go);
            projectile.gravity = 20f;
            projectile.timeToReachTargetValue = 0.8f;
            projectile.timeToReachTarget = 0.8f;
            projectile.invincibleTime = 0.2f;
            projectile.projectileGraphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform).transform;
            projectile.speedMultiplyar = 5f;
            projectile.followPlayerRange = 3f;
            projectile.followPlayerRotationSpeed = 5f;
            projectile.whatIsPlayer = Player;
            projectile.damageRange = 1.5f;
            projectile.damageAmount = 1f;
            projectile.knockBackAmount = 6f;
            return projectile;
        }

        static void EnemyBird(string name, float x, float y)
        {
            var go = Kit.Obj(name, x, y, null, Layers.Enemy);
            Kit.Body(go, 1f, 1f, Ground);
            var bird = Kit.Add<EnemyBird>(go);
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            bird.enemyGraphic = graphic;
            bird.enemySprite = Kit.Obj(name + "Sprite", 0f, 0f, graphic.transform);
            bird.birdAnimator = Kit.Animator(graphic);
            bird.maxHealthPoints = 2f;
            bird.whatIsPlayer = Player;
            bird.whatIsHitable = Sight;
            bird.whatIsWater = Water;
            bird.patrolSpeed = 3f;
            bird.patrolRotationSpeed = 3f;
            bird.rangeToHunt = 10f;
            bird.huntSpeed = 5f;
            bird.huntRotationSpeed = 4f;
            bird.attackRange = 6f;
            bird.waitAttackTimerValue = 1f;
            bird.dashAttackSpeed = 14f;
            bird.returnSpeed = 8f;
            bird.returnRotationSpeed = 4f;
            bird.returnPointOffSet = 2f;
            bird.damageAmount = 1f;
            bird.knockBackAmount = 8f;
            bird.accelerationTimeStun = 0.2f;
            bird.stunTime = 0.3f;
            bird.gravity = 30f;
            bird.flipCone = 0.2f;
            Combat(go, out bird.healthBar, out bird.healthbarHolder, out bird.getDamageEffect);
        }
    }
}
