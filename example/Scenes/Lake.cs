/*
 * Lays out area 3 of the world as blocks and preconfigured creatures. Build registers the zone and
 * cuts the ground at three gaps: the pond, the soil field and the boss lake. It fills each gap
 * with a bed and a water or soil volume, then places the teachers, pond fish, moles, molehill, two
 * checkpoints and the fish boss. Every world x is an offset from X0, and the public bounds fields
 * are read by both Build and FishBoss. Each creature builder makes a root with a body and a child
 * graphic, adds the behaviour and fills its tuning fields.
 */
using Anima2D;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    // The lake: the Mole and Fish teachers, a pond with fish, a soil field with moles, and the boss lake.
    public static class Lake
    {
        /// <summary>
        /// Area index of the lake; it picks the start through World.AreaStart and goes to
        /// World.Zone with 2 and 4, the indices on either side of it.
        /// </summary>
        const int Area = 3;
        /// <summary>
        /// With the three gaps measured from it, the ground pieces run X0 to X0 + 15, X0 + 65 to X0
        /// + 85, X0 + 135 to X0 + 145 and X0 + 195 to the area's end.
        /// </summary>
        static readonly float X0 = World.AreaStart(Area);

        // The pieces, by world x.
        public static readonly float PondLeft = X0 + 15f, PondRight = X0 + 65f, PondBottom = -12f;
        /// <summary>
        /// The soil field is 50 wide, 20 right of the pond, and reaches 12 below the surface at y =
        /// 0.
        /// </summary>
        public static readonly float SoilLeft = X0 + 85f, SoilRight = X0 + 135f, SoilBottom = -12f;
        /// <summary>
        /// The boss lake is also 50 wide but 20 deep; its centre, X0 + 170, is where FishBoss puts
        /// the boss and its camera.
        /// </summary>
        public static readonly float BossLeft = X0 + 145f, BossRight = X0 + 195f, BossBottom = -20f;

        // The dig type tag of the soil, as the hero's Mole names it.
        public const string SoilTag = "Soil";

        /// <summary>
        /// Builds terrain first, then the volumes that fill the gaps, then creatures and
        /// checkpoints, and the boss last.
        /// </summary>
        public static void Build()
        {
            World.Zone(Area, new[] { 2, 4 }, "Lake");

            // The ground: its top is y = 0, broken by the pond, the soil field and the boss lake.
            Ground("LakeShore", X0, PondLeft);
            // The banks between the gaps are 20 wide (pond to soil) and 10 wide (soil to boss
            // lake).
            Ground("PondBank", PondRight, SoilLeft);
            Ground("SoilBank", SoilRight, BossLeft);
            // FarShore runs from the boss lake's right edge to X0 + World.AreaWidth, the end of
            // the area.
            Ground("FarShore", BossRight, X0 + World.AreaWidth);
            // Each bed is centred 5 below its gap's bottom and is 10 high, so its top is that
            // bottom: the pond bed spans y -22 to -12 across the whole gap.
            Kit.Block("PondBed", (PondLeft + PondRight) / 2f, PondBottom - 5f, PondRight - PondLeft, 10f);
            Kit.Block("SoilBed", (SoilLeft + SoilRight) / 2f, SoilBottom - 5f, SoilRight - SoilLeft, 10f);
            Kit.Block("BossLakeBed", (BossLeft + BossRight) / 2f, BossBottom - 5f, BossRight - BossLeft, 10f);

            // Water fills from the given bottom up to y = 0: the pond spans y -12 to 0, and the
            // boss lake spans -20 to 0.
            Water("Pond", PondLeft, PondRight, PondBottom);
            Water("BossLake", BossLeft, BossRight, BossBottom);
            // Same span as the pond's water, y -12 to 0, but on the Soil layer with SoilTag; the
            // enemy mole's whatIsDigAble mask selects that layer.
            Kit.Block("Soil", (SoilLeft + SoilRight) / 2f, SoilBottom / 2f, SoilRight - SoilLeft, -SoilBottom, Layers.Soil, 0f, SoilTag);

            // Both teachers stand on LakeShore, 4 and 11 right of X0, before the pond begins at X0
            // + 15.
            Kit.Teacher("MoleTeacher", X0 + 4f, LearnAbility.AnimalToLearn.Mole, "Old Mole",
                "Dig with me! Near a molehill, switch into a mole and dig through the soil.");
            Kit.Teacher("FishTeacher", X0 + 11f, LearnAbility.AnimalToLearn.Fish, "Old Carp",
                "Swim with me! Near a fish in the water, switch into a fish.");

            // Starts 6 below the surface; its second patrol point is at y = 1.5, above the water's
            // top at 0.
            FriendlyFish("FriendlyFish", PondLeft + 8f, -6f,
                new Vector2(PondLeft + 5f, -7f), new Vector2(PondLeft + 20f, 1.5f));
            // Patrols from 15 to 3 left of the pond's right edge at y = -6, half the pond's depth.
            EnemyFish("EnemyFish", PondRight - 10f, -6f,
                new Vector2(PondRight - 15f, -6f), new Vector2(PondRight - 3f, -6f));
            // A second one a unit ahead on the same patrol: the first swims after it and turns aside.
            EnemyFish("EnemyFish2", PondRight - 11f, -6f,
                new Vector2(PondRight - 15f, -6f), new Vector2(PondRight - 3f, -6f));

            // Starts inside the soil (y -12 to 0) and patrols between 7 and 9 below its top.
            FriendlyMole("FriendlyMole", SoilLeft + 15f, -7f, false,
                new Vector2(SoilLeft + 12f, -7f), new Vector2(SoilLeft + 25f, -9f));
            // Stands on the soil's top at y = 0.5 and passes no points, so its params array is
            // empty.
            FriendlyMole("StaticFriendlyMole", SoilLeft + 35f, 0.5f, true);
            // Sits 6 in from the soil's left edge, on the surface, near where the field begins.
            Molehill("Molehill", SoilLeft + 6f, 0.3f);
            // Patrols 15 units of soil at y = -5, from 20 to 5 left of the soil's right edge.
            EnemyMole("EnemyMole", SoilRight - 12f, -5f,
                new Vector2(SoilRight - 20f, -5f), new Vector2(SoilRight - 5f, -5f));

            // A checkpoint in the middle, where the hero passes on his way through, and the one before
            // the boss lake.
            Kit.CheckPoint("SoilFieldCheckPoint", X0 + 100f, 1f);
            // Built by hand rather than through Kit.CheckPoint: it gets its animator from a child
            // graphic, a 2 by 3 interactionSize and the Player mask. It stands on SoilBank, 3 left
            // of the boss lake.
            var checkPoint = Kit.Add<CheckPoint>(Kit.Obj("LakeCheckPoint", BossLeft - 3f, 1f));
            checkPoint.checkpointAnimator = Kit.Animator(Kit.Obj("LakeCheckPointGraphic", 0f, 0f, checkPoint.transform));
            checkPoint.interactionSize = new Vector2(2f, 3f);
            checkPoint.whatIsPLayer = Layers.Mask(Layers.Player);

            FishBoss();
        }

        /// <summary>
        /// A block 30 high centred at y = -15, so it spans y -30 to 0; for example, PondBank from
        /// X0 + 65 to X0 + 85 is centred at X0 + 75 and is 20 wide.
        /// </summary>
        static void Ground(string name, float left, float right)
        {
            Kit.Block(name, (left + right) / 2f, -15f, right - left, 30f);
        }

        /// <summary>
        /// The block spans from bottom up to y = 0 on the Water layer, and its collider is made a
        /// trigger, so bodies enter it instead of standing on it.
        /// </summary>
        static GameObject Water(string name, float left, float right, float bottom)
        {
            var water = Kit.Block(name, (left + right) / 2f, bottom / 2f, right - left, -bottom, Layers.Water);
            water.GetComponent<BoxCollider2D>().isTrigger = true;
            return water;
        }

        /// <summary>
        /// Makes a friendly fish: a root on the Friendly layer with a 0.8 body against Ground, and
        /// a child graphic that gets the highlight and the animator. One child transform under the
        /// graphic and one under the root serve as the turn fields. Its patrolPoints come from
        /// Kit.Points under the fish's name.
        /// </summary>
        static FriendlyFish FriendlyFish(string name, float x, float y, params Vector2[] points)
        {
            var go = Kit.Obj(name, x, y, null, Layers.Friendly);
            Kit.Body(go, 0.8f, 0.8f, Layers.Mask(Layers.Ground));
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            var fish = Kit.Add<FriendlyFish>(go);
            Kit.Highlight(fish, graphic);
            // Every friendly fish made here patrols; its swimForceTime 0.3, gravity 30 and
            // fallRotationSpeed 3 match the enemy fish.
            fish.patrol = true;
            fish.whatIsPlayer = Layers.Mask(Layers.Player);
            fish.checkPlayerRange = 4f;
            fish.friendlyAnimalGraphic = graphic;
            fish.swimForceTime = 0.3f;
            fish.swimTimerValue = 1.2f;
            fish.swimForceValue = 8f;
            fish.whatIsWater = Layers.Mask(Layers.Water);
            fish.checkWaterRange = 0.2f;
            fish.gravity = 30f;
            fish.fallRotationSpeed = 3f;
            fish.dashTimerValue = 0.2f;
            fish.dashForce = 4f;
            fish.patrolRotationSpeed = 4f;
            fish.patrolPoints = Kit.Points(name, points);
            fish.fishAnimator = Kit.Animator(graphic);
            fish.fishTurn = Kit.Obj(name + "Turn", 0f, 0f, graphic.transform).transform;
            fish.fishTurnInput = Kit.Obj(name + "TurnInput", 0f, 0f, go.transform).transform;
            fish.rightTurnTimerValue = 0.2f;
            fish.leftTurnTimerValue = 0.2f;
            fish.animationTurnAngleUp = 45f;
            fish.animationTurnAngleDown = 45f;
            return fish;
        }

        /// <summary>
        /// Makes an enemy fish on the EnemyFish layer with 2 health and Wwise damage and death
        /// events. A particle system on a child serves as its damage effect. Kit.HealthBar writes
        /// the bar's holder and bar back into the fish through out.
        /// </summary>
        static EnemyFish EnemyFish(string name, float x, float y, params Vector2[] points)
        {
            var go = Kit.Obj(name, x, y, null, Layers.EnemyFish);
            Kit.Body(go, 0.8f, 0.8f, Layers.Mask(Layers.Ground));
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            var fish = Kit.Add<EnemyFish>(go);
            fish.maxHealthPoints = 2f;
            fish.getDamageSound = new AK.Wwise.Event("Play_FishDamage");
            fish.dieSound = new AK.Wwise.Event("Play_FishDie");
            fish.whatIsPlayer = Layers.Mask(Layers.Player);
            // Unlike the enemy mole, this hit mask takes Ground as well as Player.
            fish.whatIsHitable = Layers.Mask(Layers.Player, Layers.Ground);
            fish.enemyGraphic = graphic;
            fish.knockBackAmount = 10f;
            fish.damageAmount = 1f;
            fish.checkWaterRadius = 0.2f;
            fish.whatIsWater = Layers.Mask(Layers.Water);
            // Hunting values are wider and stronger than the patrol ones: range 12 against 8, swim
            // force 11 against 5, and timer 0.8 against 1.5.
            fish.patrolRange = 8f;
            fish.patrolSwimTimer = 1.5f;
            fish.patrolSwimForce = 5f;
            fish.patrolRotationSpeed = 3f;
            fish.patrolPoints = Kit.Points(name, points);
            fish.huntRange = 12f;
            fish.huntRotationSpeed = 6f;
            fish.huntSwimTimer = 0.8f;
            fish.huntSwimForce = 11f;
            fish.swimForceTime = 0.3f;
            fish.gravity = 30f;
            fish.fallRotationSpeed = 3f;
            fish.dashTimerValue = 0.3f;
            fish.dashForce = 6f;
            // Uses three rays of length 2 with rotationSpacing 20, from a point 0.7 above the
            // graphic's origin. whatIsEnemyFish is the fish's own layer, so the check finds the
            // other enemy fish, such as the second one in the pond.
            fish.checkFishRayAmount = 3;
            fish.checkFishPos = Kit.Obj(name + "CheckFish", 0f, 0.7f, graphic.transform).transform;
            fish.rotationSpacing = 20f;
            fish.checkFishLength = 2f;
            fish.whatIsEnemyFish = Layers.Mask(Layers.EnemyFish);
            fish.fishAnimator = Kit.Animator(graphic);
            fish.fishTurn = Kit.Obj(name + "Turn", 0f, 0f, graphic.transform).transform;
            fish.rightTurnTimerValue = 0.2f;
            fish.leftTurnTimerValue = 0.2f;
            fish.accelerationTimeStun = 0.2f;
            fish.stunTime = 0.4f;
            fish.getDamageEffect = Kit.Obj(name + "DamageEffect", 0f, 0f, go.transform).AddComponent<ParticleSystem>();
            Kit.HealthBar(go, out fish.healthbarHolder, out fish.healthBar);
            return fish;
        }

        /// <summary>
        /// Makes a friendly mole; the stationary flag is passed in, so the resting mole differs
        /// from the digging one only by that flag and its empty point list.
        /// </summary>
        static FriendlyMole FriendlyMole(string name, float x, float y, bool stationary, params Vector2[] points)
        {
            var go = Kit.Obj(name, x, y, null, Layers.Friendly);
            Kit.Body(go, 0.6f, 0.6f, Layers.Mask(Layers.Ground));
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            var mole = Kit.Add<FriendlyMole>(go);
            Kit.Highlight(mole, graphic);
            mole.stationary = stationary;
            mole.playerGraphic = graphic;
            mole.whatIsPLayer = Layers.Mask(Layers.Player);
            mole.rotationSpeed = 4f;
            mole.digSpeed = 4f;
            mole.checkPlayerRange = 4f;
            // Here patrolRange is a Vector2, 12 by 6, while the enemy mole's is a single float.
            mole.patrolRange = new Vector2(12f, 6f);
            mole.patrolPoints = Kit.Points(name, points);
            mole.molehillRange = 5f;
            mole.moleAnimator = Kit.Animator(graphic);
            mole.moleTurn = Kit.Obj(name + "Turn", 0f, 0f, graphic.transform).transform;
            mole.moleTurnInput = Kit.Obj(name + "TurnInput", 0f, 0f, go.transform).transform;
            mole.animationTurnAngleUp = 60f;
            return mole;
        }

        /// <summary>
        /// A Friendly-layer object with a 1.5 by 0.6 box, a child graphic and the Molehill
        /// behaviour highlighted on that graphic.
        /// </summary>
        static Molehill Molehill(string name, float x, float y)
        {
            var go = Kit.Obj(name, x, y, null, Layers.Friendly);
            Kit.Box(go, 1.5f, 0.6f, true);
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            var hill = Kit.Add<Molehill>(go);
            Kit.Highlight(hill, graphic);
            return hill;
        }

        /// <summary>
        /// Makes an enemy mole with the same root, graphic, damage effect and health bar pattern as
        /// the enemy fish; whatIsDigAble limits it to the Soil layer.
        /// </summary>
        static EnemyMole EnemyMole(string name, float x, float y, params Vector2[] points)
        {
            var go = Kit.Obj(name, x, y, null, Layers.EnemyMole);
            Kit.Body(go, 0.6f, 0.6f, Layers.Mask(Layers.Ground));
            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            Kit.Animator(graphic);
            var mole = Kit.Add<EnemyMole>(go);
            mole.maxHealthPoints = 2f;
            mole.getDamageSound = new AK.Wwise.Event("Play_MoleDamage");
            mole.dieSound = new AK.Wwise.Event("Play_MoleDie");
            mole.whatIsPlayer = Layers.Mask(Layers.Player);
            mole.enemyGraphic = graphic;
            mole.gravity = 30f;
            mole.digRange = 0.2f;
            mole.whatIsDigAble = Layers.Mask(Layers.Soil);
            mole.whatIsHitable = Layers.Mask(Layers.Player);
            // enemyTurn takes the child GameObject itself, where the fish builders store a
            // transform.
            mole.enemyTurn = Kit.Obj(name + "Turn", 0f, 0f, graphic.transform);
            mole.whatIsWater = Layers.Mask(Layers.Water);
            mole.patrolRotationSpeed = 3f;
            mole.patrolDigSpeed = 3f;
            // Hunting values are faster than the patrol ones: rotation 5 against 3, dig speed 6
            // against 3, and range 14 against 10.
            mole.huntingRotationSpeed = 5f;
            mole.huntingDigSpeed = 6f;
            mole.gravityRotationSpeed = 3f;
            mole.checkMolePos = Kit.Obj(name + "CheckMole", 0f, 0.6f, graphic.transform).transform;
            mole.checkMoleLength = 1.5f;
            mole.rotationSpacing = 20f;
            mole.checkMoleRayAmount = 3;
            // As with the enemy fish, this mask is the mole's own layer.
            mole.whatIsEnemyMole = Layers.Mask(Layers.EnemyMole);
            mole.patrolRange = 10f;
            mole.patrolPoints = Kit.Points(name, points);
            mole.huntingRange = 14f;
            mole.dashSpeed = 14f;
            mole.dashTimerValue = 0.3f;
            mole.checkDigPosition = Kit.Obj(name + "CheckDig", 0f, 0.3f, graphic.transform).transform;
            mole.checkDigLength = 1f;
            mole.damageAmount = 1f;
            mole.knockBackAmount = 10f;
            mole.accelerationTimeStun = 0.2f;
            mole.stunTime = 0.4f;
            mole.getDamageEffect = Kit.Obj(name + "DamageEffect", 0f, 0f, go.transform).AddComponent<ParticleSystem>();
            Kit.HealthBar(go, out mole.healthbarHolder, out mole.healthBar);
            return mole;
        }

        /// <summary>
        /// Places the boss, its Cinemachine camera holder, the two bank triggers, the area that
        /// wakes it and the spike rock, all from the boss-lake bounds; middle is X0 + 170. The
        /// spikes are centred at (-20 - 1.5) / 2 = -10.75 and are 18.5 high, so they rise from the
        /// bed at -20 to 1.5 below the surface.
        /// </summary>
        static FishBoss FishBoss()
        {
            float middle = (BossLeft + BossRight) / 2f;
            // y = -12 is inside the lake, 8 above its bed at -20.
            var go = Kit.Obj("FishBoss", middle, -12f);
            var boss = Kit.Add<FishBoss>(go);
            boss.whatIsPlayer = Layers.Mask(Layers.Player);
            var camera = Kit.Obj("BossCameraHolder", middle, -8f);
            Kit.Add<CinemachineVirtualCamera>(camera);
            boss.BossCameraHolder = camera;
            boss.bossAnim = Kit.Animator(Kit.Obj("FishBossGraphic", 0f, 0f, go.transform));
            // This is the Spikes layer, the same layer the BossSpikes block gets below.
            boss.whatIsKillingMe = Layers.Mask(Layers.Spikes);
            boss.awareOfPlayerTimerValue = 1f;
            boss.chargeTimerValue = 1f;
            boss.chargeSwimSpeed = 6f;
            boss.chargeOffset = 3f;
            boss.attackSwimSpeed = 12f;
            boss.attackSize = new Vector2(2f, 3f);
            // The near trigger sits at BossLeft - 5 = X0 + 140 on SoilBank, with floor targets at
            // X0 + 165 and X0 + 187, y = -15. The far trigger sits at X0 + 197.5 on FarShore, with
            // targets (X0 + 185, -10) and (X0 + 189, -5).
            boss.nextBossPositionTrigger = new[]
            {
                // Standing on the near bank: the boss patrols the lake's floor.
                BossTrigger("BossTriggerNear", BossLeft - 5f, true, -1, new Vector2(BossLeft + 20f, -15f), new Vector2(BossRight - 8f, -15f)),
                // Standing on the far bank: the boss swims up to wait under it.
                BossTrigger("BossTriggerFar", BossRight + 2.5f, false, -1, new Vector2(BossRight - 10f, -10f), new Vector2(BossRight - 6f, -5f))
            };

            // The area: the hero in the lake wakes the boss.
            var area = Kit.Obj("FishBossArea", middle, BossBottom / 2f, null, Layers.Trigger);
            // A 50 by 20 box centred at y = -10, covering the same span as the BossLake water, y
            // -20 to 0.
            Kit.Box(area, BossRight - BossLeft, -BossBottom, true);
            Kit.Add<FishBossArea>(area).whatIsPlayer = Layers.Mask(Layers.Player);

            // A spiked rock in the lake, up to just under the surface: the boss dies on it.
            Kit.Block("BossSpikes", BossLeft + 12f, (BossBottom - 1.5f) / 2f, 2f, -1.5f - BossBottom, Layers.Spikes);
            return boss;
        }

        /// <summary>
        /// Every trigger made here shares a 5 by 4 triggerScale, bossSpeed 6 and rotation speeds 3
        /// and 2. Its pivot sits 1 above the ground's top at the given x, and its targets go
        /// through Kit.Points under the trigger's name.
        /// </summary>
        static FishBoss.BossTrigger BossTrigger(string name, float x, bool patrol, int direction, params Vector2[] points)
        {
            var pivot = Kit.Obj(name, x, 1f);
            return new FishBoss.BossTrigger
            {
                patrol = patrol,
                targetPositions = Kit.Points(name, points),
                triggerPivot = pivot.transform,
                triggerScale = new Vector2(5f, 4f),
                bossSpeed = 6f,
                bossRotationSpeed = 3f,
                bossWaitingRotationSpeed = 2f,
                direction = direction
            };
        }
    }
}
