/*
 * Tests for the lake in area 3: swimming, the Mole and Fish forms, their friendly animals and
 * enemies, and the fish boss. The helpers chain: Enter puts the hero on the shore, Learn also
 * finishes a teacher's dialog, and SwitchAt then presses E beside a friendly animal to take that
 * form. Positions come from World.AreaStart(3) and the Lake bounds. Private and Kit.Set reach into
 * component fields such as swimForce, fishStates, dashing, changePos and awareOfPlayer to check
 * internal state that the scene does not show.
 */
using System;
using Example.Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Area 3 (x 600..800): swimming, the Mole and Fish forms, their friendly animals and enemies, the fish boss.
    public class LakeTests
    {
        /// <summary>
        /// Read once, when the class is first used, from the start of area 3.
        /// </summary>
        static readonly float X0 = World.AreaStart(3);

        // Streams the lake in and stands the hero on its shore.
        static void Enter(TestGame g)
        {
            // Stands the hero at X0 + 7, height 1, then steps two frames.
            g.Teleport(X0 + 7f, 1f);
            g.Step(2);
        }

        // Talks to a teacher and reads the dialog to its end.
        static void Learn(TestGame g, string teacher)
        {
            Enter(g);
            // Steps 20 frames so the hero lands at the teacher's x before the interact tap.
            g.Teleport(TestGame.Named(teacher).transform.position.x, 1f);
            g.Step(20);
            g.Tap(KeyCode.Joystick1Button3);
            var dialog = TestGame.Find<DialogManager>();
            // While the text box stays open, the loop waits 40 steps and taps to advance. The cap
            // of 10 rounds stops a dialog that never closes from looping forever.
            for (int i = 0; i < 10 && dialog.textBox.activeSelf; i++)
            {
                g.Step(40);
                g.Tap(KeyCode.JoystickButton2);
            }
        }

        // Learns the form from its teacher, then switches into it beside the named friendly animal.
        static void SwitchAt(TestGame g, string teacher, string friendlyAnimal)
        {
            Learn(g, teacher);
            var animal = TestGame.Named(friendlyAnimal).transform.position;
            // The hero is placed 0.5 above the animal and given one step before E is tapped.
            g.Teleport(animal.x, animal.y + 0.5f);
            g.Step();
            g.Tap(KeyCode.E);
        }

        static KindOfAnimalType Form(TestGame g) => g.Player.currentAnimal.KindOfAnimal;

        // The signed turn between two angles in degrees, -180..180.
        static float Turn(float from, float to) => ((to - from) % 360f + 540f) % 360f - 180f;

        /// <summary>
        /// Casts the boxed field value from Kit.Get. For value types, the T given must match the
        /// field's type exactly or the unboxing throws.
        /// </summary>
        static T Private<T>(object o, string field) => (T)Kit.Get(o, field);

        [Fact]
        public void Swim_TheHeroSinksSlowlyStopsAtTheSurfaceAndJumpsOut()
        {
            using var g = new TestGame();
            var hero = g.Player.GetComponent<Player>();
            // Starts 3 left of the pond, lands, then walks right for 45 steps into the water
            // before the stick is released.
            g.Teleport(Lake.PondLeft - 3f, 1f);
            g.Step(20);

            g.Axis("Horizontal", 1f);
            g.Step(45);
            g.Axis("Horizontal", 0f);
            float deepest = 0f, fastestSink = 0f;
            // Over 180 steps the test keeps the lowest y and the most negative vertical speed.
            for (int i = 0; i < 180; i++)
            {
                g.Step();
                deepest = Math.Min(deepest, g.Position.y);
                fastestSink = Math.Min(fastestSink, hero.velocity.y);
            }
            Assert.True(deepest < -0.5f);
            // The sink speed is negative, so >= means it never went below maxWaterVelocity.
            Assert.True(fastestSink >= hero.maxWaterVelocity);
            float surface = g.Position.y;
            // Once settled, 30 more steps leave y unchanged to two decimals with zero vertical
            // speed, so the hero rests at the surface.
            g.Step(30);
            Assert.Equal(surface, g.Position.y, 2);
            Assert.Equal(0f, hero.velocity.y);

            // Holding left with jump held for 30 steps must carry the hero out over the left bank,
            // above 0.
            g.Axis("Horizontal", -1f);
            g.Hold(KeyCode.Space);
            g.Step(30);
            g.Release(KeyCode.Space);
            g.Step(30);
            Assert.True(g.Position.x < Lake.PondLeft);
            Assert.True(g.Position.y > 0f);
        }

        [Fact]
        public void FishForm_AStrokeHitsAnEnemyOnceAndTheNextStrokeHitsAgain()
        {
            using var g = new TestGame();
            SwitchAt(g, "FishTeacher", "FriendlyFish");
            Assert.Equal(KindOfAnimalType.Fish, Form(g));
            Assert.True(Example.Scenes.Game.UI.animalUI["Fish"].activeSelf);

            var enemy = TestGame.Named("EnemyFish").GetComponent<EnemyFish>();
            // Swims right at depth 5 for 30 steps. The enemy is then put 1.2 ahead before the
            // stroke.
            g.Teleport(Lake.PondRight - 14f, -5f);
            g.Axis("Horizontal", 1f);
            g.Step(30);
            enemy.transform.position = g.Position + new Vector3(1.2f, 0f, 0f);
            g.Tap(KeyCode.JoystickButton0);
            g.Step(20);
            // After 20 steps in contact the enemy has lost exactly one point and the hero none, so
            // one stroke hits once.
            Assert.Equal(enemy.maxHealthPoints - 1f, enemy.currentHealthPoints);
            Assert.Equal(g.Player.maxHealthPoints, g.Player.currentHealthPoints);

            // The enemy is moved to 1.5 ahead and given 10 steps before the second stroke, which
            // must trigger its death.
            enemy.transform.position = g.Position + new Vector3(1.5f, 0f, 0f);
            g.Step(10);
            g.Mark();
            g.Tap(KeyCode.JoystickButton0);
            g.Step(20);
            Assert.True(g.Saw("animator EnemyFishGraphic: trigger Die"));
        }

        [Fact]
        public void FishForm_LeapsOutOfTheWaterAndIsTheHeroAgainOnLand()
        {
            using var g = new TestGame();
            SwitchAt(g, "FishTeacher", "FriendlyFish");
            // Just inside the right bank at depth 2, the stick up-right and a stroke make the fish
            // leap. The loop waits up to 120 steps for the form to change.
            g.Teleport(Lake.PondRight - 3f, -2f);
            g.Axis("Horizontal", 1f);
            g.Axis("Vertical", 1f);
            g.Step(30);
            g.Tap(KeyCode.JoystickButton0);
            g.Axis("Horizontal", 0f);
            g.Axis("Vertical", 0f);
            for (int i = 0; i < 120 && Form(g) == KindOfAnimalType.Fish; i++) g.Step();

            // The hero must land right of the pond, above 0, in Player form.
            Assert.Equal(KindOfAnimalType.Player, Form(g));
            Assert.True(g.Position.x > Lake.PondRight);
            Assert.True(g.Position.y > 0f);
        }

        [Fact]
        public void FishForm_TheExitButtonWorksOnlyOutOfTheWater()
        {
            using var g = new TestGame();
            SwitchAt(g, "FishTeacher", "FriendlyFish");
            // JoystickButton1 is tapped in the water and the form stays Fish.
            g.Step(10);
            g.Tap(KeyCode.JoystickButton1);
            g.Step(5);
            Assert.Equal(KindOfAnimalType.Fish, Form(g));

            // Height 4 over PondLeft + 10 is above the water, and there the same tap switches back
            // at once.
            g.Teleport(Lake.PondLeft + 10f, 4f);
            g.Step();
            g.Tap(KeyCode.JoystickButton1);
            Assert.Equal(KindOfAnimalType.Player, Form(g));
        }

        [Fact]
        public void FriendlyFish_SwimsItsPatrolInPulsesAndDashesOutOfTheWater()
        {
            using var g = new TestGame();
            Enter(g);
            var fish = TestGame.Find<FriendlyFish>();
            float highest = -100f;
            int pulses = 0;
            float lastForce = 0f;
            // A rise of more than 1 in swimForce between two steps counts as a new pulse. Over 400
            // steps the fish needs at least three pulses, must get above 0.5 and must end back
            // under 0.
            for (int i = 0; i < 400; i++)
            {
                g.Step();
                highest = Math.Max(highest, fish.transform.position.y);
                float force = Private<float>(fish, "swimForce");
                if (force > lastForce + 1f) pulses++;
                lastForce = force;
            }
            Assert.True(pulses >= 3);
            Assert.True(highest > 0.5f);
            Assert.True(fish.transform.position.y < 0f);

            // Set to idle, a fish that has swum no stroke yet plays its swim at half speed, not frozen.
            fish.patrol = false;
            Kit.Set(fish, "swimForce", 0f);
            // Start is called directly, after patrol is turned off and swimForce is zeroed, to
            // reach the idle case.
            fish.Start();
            Assert.Equal(0.5f, fish.fishAnimator.GetFloat("Swim_Speed_Multiplier"));
        }

        [Fact]
        public void EnemyFish_TurnsAsideForTheOtherFishHuntsTheHeroByTheBankLeapsAtHimAndDiesOnLand()
        {
            using var g = new TestGame();
            Enter(g);
            var enemy = TestGame.Named("EnemyFish").GetComponent<EnemyFish>();
            var other = TestGame.Named("EnemyFish2").GetComponent<Collider2D>();
            var heading = enemy.enemyGraphic.transform;
            // The second fish patrols a single point: it reaches it and keeps to it.
            var single = other.GetComponent<EnemyFish>();
            single.patrolPoints = new[] { single.patrolPoints[0] };

            // Patrolling, the first fish swims after the second: when its ray along its heading
            // meets it, it turns away from it.
            int asides = 0;
            for (int i = 0; i < 300; i++)
            {
                // The ray and the angle to the other fish are taken before the step. An aside is
                // counted only when the ray was meeting the other fish and the step widened the
                // angle between the heading and it.
                var ahead = Physics2D.Raycast(enemy.checkFishPos.position, heading.up, enemy.checkFishLength, enemy.whatIsEnemyFish);
                Vector2 toOther = other.transform.position - enemy.transform.position;
                float before = Vector2.Angle(heading.up, toOther);
                g.Step();
                if (ahead.collider == other && Vector2.Angle(heading.up, toOther) > before) asides++;
            }
            Assert.Equal("Patrolling", Kit.Get(enemy, "fishStates").ToString());
            Assert.True(asides >= 10);
            // The single-point fish stays within 2 units of its point.
            Assert.True(Vector2.Distance(other.transform.position, single.patrolPoints[0].position) < 2f);

            // The hero waits near the surface just inside the right bank. Up to 600 steps run
            // until the enemy disables itself.
            g.Teleport(Lake.PondRight - 1.5f, -0.2f);
            g.Mark();
            for (int i = 0; i < 600 && enemy.enabled; i++) g.Step();

            Assert.Equal("Hunting", Kit.Get(enemy, "fishStates").ToString());
            // The enemy must be hunting, must have hurt the hero, died, disabled itself beyond the
            // right bank and hidden its health bar.
            Assert.True(g.Player.currentHealthPoints < g.Player.maxHealthPoints);
            Assert.True(g.Saw("animator EnemyFishGraphic: trigger Die"));
            Assert.False(enemy.enabled);
            Assert.True(enemy.transform.position.x > Lake.PondRight);
            Assert.False(enemy.healthbarHolder.gameObject.activeSelf);
        }

        [Fact]
        public void EnemyFish_ADeadFishTakesNoMoreHits()
        {
            using var g = new TestGame();
            Enter(g);
            var enemy = TestGame.Named("EnemyFish").GetComponent<EnemyFish>();
            // Damage equal to the maximum kills it. The second hit must leave health at 0 with no
            // Stun entry seen after the mark.
            enemy.GetDamage(enemy.maxHealthPoints, Vector2.zero);
            g.Mark();
            enemy.GetDamage(1f, Vector2.zero);
            Assert.Equal(0f, enemy.currentHealthPoints);
            Assert.False(g.Saw("Stun"));
        }

        [Fact]
        public void MoleForm_DigsThroughTheSoilSteeredByTheStickAndSurfacesAsTheHero()
        {
            using var g = new TestGame();
            // Down is held before the switch, so the mole heads down as soon as it appears.
            g.Axis("Vertical", -1f);
            SwitchAt(g, "MoleTeacher", "Molehill");
            Assert.Equal(KindOfAnimalType.Mole, Form(g));
            g.Step(30);
            // After 30 steps it is below -2 and the form cannot be changed.
            Assert.True(g.Position.y < -2f);
            Assert.False(g.Player.canChangeAnimal);

            g.Axis("Vertical", 0f);
            g.Axis("Horizontal", 1f);
            float x = g.Position.x;
            g.Step(60);
            // Sixty steps of right stick must cover more than 3 units while staying below -2.
            Assert.True(g.Position.x > x + 3f);
            Assert.True(g.Position.y < -2f);
            Assert.Equal(KindOfAnimalType.Mole, Form(g));

            g.Axis("Horizontal", 0f);
            g.Axis("Vertical", 1f);
            // Steering up for up to 200 steps must surface it as the hero, above 0.
            for (int i = 0; i < 200 && Form(g) == KindOfAnimalType.Mole; i++) g.Step();
            Assert.Equal(KindOfAnimalType.Player, Form(g));
            Assert.True(g.Position.y > 0f);
        }

        [Fact]
        public void MoleForm_TheDigDashDamagesAnEnemyMole()
        {
            using var g = new TestGame();
            g.Axis("Vertical", -1f);
            SwitchAt(g, "MoleTeacher", "Molehill");
            g.Step(20);
            g.Axis("Vertical", 0f);
            g.Axis("Horizontal", 1f);
            g.Step(40);

            var enemy = TestGame.Find<EnemyMole>();
            // The enemy mole is put 2 ahead before the dash, which must trigger the Dash
            // animation, take one point from the enemy and stun it.
            enemy.transform.position = g.Position + new Vector3(2f, 0f, 0f);
            g.Mark();
            g.Tap(KeyCode.Space);
            g.Step(10);
            Assert.True(g.Saw("animator PlayerGraphic: trigger Dash"));
            Assert.Equal(enemy.maxHealthPoints - 1f, enemy.currentHealthPoints);
            Assert.True(g.Saw("animator EnemyMoleGraphic: trigger Stun"));
        }

        [Fact]
        public void MoleForm_SurfacingInADashStaysAMoleInTheAirAndAnAirDashDigsBackIn()
        {
            using var g = new TestGame();
            g.Axis("Vertical", -1f);
            SwitchAt(g, "MoleTeacher", "Molehill");
            g.Step(15);
            g.Axis("Vertical", 1f);
            // Steers up until the mole is above -1, capped at 200 steps, then dashes. Up to 20
            // steps are given for it to pass y 1.
            for (int i = 0; i < 200 && g.Position.y < -1f; i++) g.Step();
            g.Tap(KeyCode.Space);
            for (int i = 0; i < 20 && g.Position.y < 1f; i++) g.Step();
            // In the air above 0.5 it must still be a Mole, with IsAirborn set.
            Assert.True(g.Position.y > 0.5f);
            Assert.Equal(KindOfAnimalType.Mole, Form(g));
            Assert.True(g.Player.playerAnimator.GetBool("IsAirborn"));

            // With the stick down, an air dash must take it back under 0, still a Mole and no
            // longer airborne.
            g.Axis("Vertical", -1f);
            g.Step();
            g.Tap(KeyCode.Space);
            g.Step(10);
            Assert.Equal(KindOfAnimalType.Mole, Form(g));
            Assert.True(g.Position.y < 0f);
            Assert.False(g.Player.playerAnimator.GetBool("IsAirborn"));
        }

        [Fact]
        public void FriendlyMole_DigsItsPatrolAndTheMolehillMoleTurnsItsHeadToTheHero()
        {
            using var g = new TestGame();
            Enter(g);
            var digger = TestGame.Named("FriendlyMole").transform;
            var start = digger.position;
            var hill = TestGame.Named("StaticFriendlyMole").GetComponent<FriendlyMole>();
            // The head angle is read before the hero comes near, as the baseline for both turn
            // checks.
            float headAngle = hill.moleTurn.eulerAngles.z;

            g.Teleport(hill.transform.position.x + 3f, 1f);
            g.Mark();
            float left = start.x, right = start.x;
            // Over 240 steps the patrolling mole must stay below 0, and its leftmost and rightmost
            // x are kept.
            for (int i = 0; i < 240; i++)
            {
                g.Step();
                left = Math.Min(left, digger.position.x);
                right = Math.Max(right, digger.position.x);
                Assert.True(digger.position.y < 0f);
            }
            Assert.True(g.Saw("animator StaticFriendlyMoleGraphic: NearPlayer = true"));
            // Turn gives the signed change, wrapped into -180..180: from 350 to 10, (-340 + 540) %
            // 360 - 180 = 20. Here the head must have turned more than 30 degrees the negative
            // way.
            Assert.True(Turn(headAngle, hill.moleTurn.eulerAngles.z) < -30f);

            g.Teleport(hill.transform.position.x + 10f, 1f);
            g.Step(60);
            Assert.True(g.Saw("animator StaticFriendlyMoleGraphic: NearPlayer = false"));
            // Ten units away, after 60 steps, the head is back within 5 degrees of its first
            // angle. The patrol must have spanned more than 2 left and 5 right of its start.
            Assert.True(Math.Abs(Turn(headAngle, hill.moleTurn.eulerAngles.z)) < 5f);
            Assert.True(left < start.x - 2f && right > start.x + 5f);
        }

        [Fact]
        public void EnemyMole_TurnsAsideForAnotherMoleHuntsTheHeroDashesOutOfTheSoilAndDiesOnLanding()
        {
            using var g = new TestGame();
            Enter(g);
            var enemy = TestGame.Find<EnemyMole>();
            // The hero waits on land 2 right of the soil. The enemy is put 6 inside the soil, at
            // depth 4.
            g.Teleport(Lake.SoilRight + 2f, 1f);
            enemy.transform.position = new Vector3(Lake.SoilRight - 6f, -4f, 0f);
            g.Mark();
            // Hunting, it meets a second mole standing still between it and the hero: when its ray
            // along its heading meets it, it turns away from it.
            g.Step(30);
            var heading = enemy.enemyGraphic.transform;
            // After 30 steps of hunting, a copy of the enemy is placed one unit past its check
            // point toward the hero. Disabling the copy's component keeps it standing still.
            var still = UnityEngine.Object.Instantiate(enemy, enemy.checkMolePos.position + (g.Position - enemy.transform.position).normalized, Quaternion.identity);
            still.enabled = false;
            var other = still.GetComponent<Collider2D>();
            int asides = 0;
            bool dashed = false;
            for (int i = 0; i < 600 && enemy.enabled; i++)
            {
                var ahead = Physics2D.Raycast(enemy.checkMolePos.position, heading.up, enemy.checkMoleLength, enemy.whatIsEnemyMole);
                Vector2 toOther = other.transform.position - enemy.transform.position;
                float before = Vector2.Angle(heading.up, toOther);
                g.Step();
                // The dashing flag is ORed in every step, so a dash lasting only a few frames is
                // still caught.
                dashed |= Private<bool>(enemy, "dashing");
                if (ahead.collider == other && Vector2.Angle(heading.up, toOther) > before) asides++;
            }

            // The enemy must have turned aside at least five times, dashed, hurt the hero, died
            // and stopped above 0.
            Assert.True(asides >= 5);
            Assert.True(dashed);
            Assert.True(g.Saw("animator EnemyMoleGraphic: trigger Dash"));
            Assert.True(g.Player.currentHealthPoints < g.Player.maxHealthPoints);
            Assert.True(g.Saw("animator EnemyMoleGraphic: trigger Die"));
            Assert.False(enemy.enabled);
            Assert.True(enemy.transform.position.y > 0f);
        }

        [Fact]
        public void EnemyMole_AKilledMoleFallsAndNoLongerHurts()
        {
            using var g = new TestGame();
            Enter(g);
            var enemy = TestGame.Find<EnemyMole>();
            g.Teleport(Lake.SoilRight + 5f, 1f);
            g.Step(20);
            // The enemy is put 3 above the standing hero and killed. Sixty steps later it has
            // fallen below 1 and has not hurt him.
            enemy.transform.position = g.Position + new Vector3(0f, 3f, 0f);
            enemy.GetDamage(enemy.maxHealthPoints, Vector2.zero);
            g.Step(60);

            Assert.False(enemy.enabled);
            Assert.True(enemy.transform.position.y < 1f);
            Assert.Equal(g.Player.maxHealthPoints, g.Player.currentHealthPoints);
        }

        [Fact]
        public void FishBoss_WakesForTheHeroInTheLakeChargesKillsHimAndResets()
        {
            using var g = new TestGame();
            Enter(g);
            var boss = TestGame.Find<FishBoss>();
            // Ten steps left of the boss area come before the mark. The hero is then teleported 20
            // inside its right edge and the test steps until he dies or 300 steps pass.
            g.Teleport(Lake.BossLeft - 4f, 1f);
            g.Step(10);
            g.Mark();
            g.Teleport(Lake.BossRight - 20f, 1f);
            for (int i = 0; i < 300 && !g.Player.dead; i++) g.Step();

            Assert.True(g.Saw("aware of Player"));
            Assert.True(g.Saw("animator FishBossGraphic: ChargeAttack = true"));
            Assert.True(g.Player.dead);
            // The boss must end within 0.5 of its start position and no longer be aware of the
            // player.
            Assert.True(Vector2.Distance(Private<Vector2>(boss, "startPosition"), boss.transform.position) < 0.5f);
            Assert.False(Private<bool>(boss, "awareOfPlayer"));

            // Ninety steps later the hero is alive again at the lake checkpoint, within one unit
            // of it.
            g.Step(90);
            Assert.False(g.Player.dead);
            Assert.Equal("LakeCheckPoint", g.Player.lastCheckpointTransform.name);
            Assert.True(Vector2.Distance(g.Player.lastCheckpointTransform.position, g.Position) < 1f);
        }

        [Fact]
        public void FishBoss_ChargingIntoTheSpikesDestroysIt()
        {
            using var g = new TestGame();
            Enter(g);
            var boss = TestGame.Find<FishBoss>();
            // The camera holder is captured first because the boss object will be destroyed. The
            // loop runs until the boss object converts to false, at most 300 steps.
            var camera = boss.BossCameraHolder;
            g.Teleport(Lake.BossLeft - 4f, 1f);
            g.Step(10);
            g.Teleport(Lake.BossLeft + 7f, 1f);
            for (int i = 0; i < 300 && boss; i++) g.Step();

            Assert.False(boss);
            Assert.False(camera.activeSelf);
            Assert.False(g.Player.dead);
        }

        [Fact]
        public void FishBoss_TheBankTriggersChooseThePointSetItSwimsTo()
        {
            using var g = new TestGame();
            Enter(g);
            var boss = TestGame.Find<FishBoss>();
            // Standing 2.5 right of the boss area, after 240 steps the boss is within 4 of the far
            // point and changePos is off.
            g.Teleport(Lake.BossRight + 2.5f, 1f);
            g.Step(240);
            var far = TestGame.Named("BossTriggerFarPoint1").transform.position;
            Assert.True(Vector2.Distance(boss.transform.position, far) < 4f);
            Assert.False(Private<bool>(boss, "changePos"));

            // From 5 left of the area, changePos is on. The boss sinks below -10, and its x lies
            // within 4 of the span between the two near points.
            g.Teleport(Lake.BossLeft - 5f, 1f);
            g.Step(240);
            var near = new[] { TestGame.Named("BossTriggerNearPoint0").transform.position, TestGame.Named("BossTriggerNearPoint1").transform.position };
            Assert.True(Private<bool>(boss, "changePos"));
            Assert.True(boss.transform.position.y < -10f);
            Assert.True(boss.transform.position.x > near[0].x - 4f && boss.transform.position.x < near[1].x + 4f);
        }
    }
}
