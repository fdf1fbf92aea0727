/*
 * Drives the first area through TestGame: each test starts a fresh game, places the hero with
 * Teleport or StandAt, feeds keys and axes, advances frames, and then checks position, velocity,
 * collision flags, health and the log. The static helpers read the live scene through
 * TestGame.Find and Named on every access, so they only work while a TestGame is alive. Time is
 * counted at 60 frames per second. Axis and Hold values stay set until they are changed, so each
 * scenario resets its inputs before the next step that must not inherit them.
 */
using System.Linq;
using System.Reflection;
using Example.Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Area 0 (x 0..200): the hero's own moves and fights.
    public class MeadowTests
    {
        /// <summary>
        /// Looked up again on every use instead of cached, because each test builds a new game and
        /// only the current Player belongs to it.
        /// </summary>
        static Player Hero => TestGame.Find<Player>();
        static Vector3 Velocity => Hero.velocity;
        /// <summary>
        /// Collision flags are read from the Controller2D on the PlayerManager's object, not from
        /// the Player component.
        /// </summary>
        static Controller2D Body => TestGame.Find<PlayerManager>().GetComponent<Controller2D>();
        static ExampleEnemy Enemy(string name) => TestGame.Named(name).GetComponent<ExampleEnemy>();
        /// <summary>
        /// FindObjectsOfType returns only active objects, so an effect that has been disabled or
        /// destroyed no longer counts. Spawned effects carry the "(Clone)" suffix that Instantiate
        /// adds, so callers pass that full name.
        /// </summary>
        static int Count(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

        // Stands the hero at x on the floor (or on what is under him) and lets him land.
        static void StandAt(TestGame g, float x, float y = 1f)
        {
            // y defaults to one unit above the floor, so the hero drops onto whatever lies below
            // x.
            g.Teleport(x, y);
            // Twenty frames, a third of a second, are allowed for the fall and for settling before
            // the caller acts.
            g.Step(20);
        }

        // Steps until the hero stands on something again and returns the highest y he reached.
        static float Peak(TestGame g, int frames)
        {
            // The start height is the first candidate, so a jump that never rises returns the
            // starting y. The loop always runs exactly frames steps, so frames must cover the
            // whole jump.
            float top = g.Position.y;
            for (int i = 0; i < frames; i++)
            {
                g.Step();
                top = Mathf.Max(top, g.Position.y);
            }
            return top;
        }

        /// <summary>
        /// A swing is a one-frame press of Joystick1Button2 followed by a release frame, which is
        /// two steps in total.
        /// </summary>
        static void Swing(TestGame g) => g.Tap(KeyCode.Joystick1Button2);

        [Fact]
        public void RunAndJump_TheWallStopsTheHeroAndAJumpClearsIt()
        {
            using var g = new TestGame();
            // The world's west end is a wall too.
            g.Axis("Horizontal", -1f);
            // 1.5 s is 90 frames of left input from the spawn point.
            g.Seconds(1.5f);
            Assert.InRange(g.Position.x, 1f, 1.5f);
            Assert.True(Body.collisions.left);

            // The Horizontal axis is still -1 here, but StandAt only teleports and steps, and the
            // axis is set to +1 before the run starts.
            StandAt(g, 15f);
            g.Axis("Horizontal", 1f);
            g.Seconds(1.5f);
            // The east wall stops him between x 18.8 and 19.5, with the right collision flag set.
            Assert.InRange(g.Position.x, 18.8f, 19.5f);
            Assert.True(Body.collisions.right);

            // The axis stays at +1 during the jump, so the jump carries him forward over the wall.
            // He must land past x 21 at floor height, 0.4 to 0.6.
            g.Hold(KeyCode.Space);
            g.Seconds(1.5f);
            g.Release(KeyCode.Space);
            Assert.True(g.Position.x > 21f);
            Assert.InRange(g.Position.y, 0.4f, 0.6f);
        }

        [Fact]
        public void RunAndJump_ReleasingJumpEarlyGivesALowerJump()
        {
            using var g = new TestGame();
            StandAt(g, 10f);
            // Heights are measured from the landed y, so both jumps are compared from the same
            // floor.
            float ground = g.Position.y;

            g.Hold(KeyCode.Space);
            // Space is held through all 60 frames, so this is the full jump height, expected to be
            // 3.6 to 4.1.
            float full = Peak(g, 60) - ground;
            g.Release(KeyCode.Space);
            // Thirty frames let him land before the short jump.
            g.Step(30);

            // Tap holds Space for a single frame, so the jump is cut off at once. The hop must
            // peak at 0.9 to 1.6, well below the full jump.
            g.Tap(KeyCode.Space);
            float hop = Peak(g, 60) - ground;

            Assert.InRange(full, 3.6f, 4.1f);
            Assert.InRange(hop, 0.9f, 1.6f);
        }

        [Fact]
        public void RunAndJump_ClimbsTheGentleSlopeButSlidesOffTheSteepOne()
        {
            using var g = new TestGame();
            StandAt(g, 27f);
            // Walking up, he steps onto the plateau at its height and never falls.
            g.Mark();
            // Half input walks him slowly up the gentle slope. After 3.5 s (210 frames) he must
            // stand on the plateau at x 35.5 to 40 and height 3.3 to 3.6.
            g.Axis("Horizontal", 0.5f);
            g.Seconds(3.5f);
            Assert.InRange(g.Position.x, 35.5f, 40f);
            Assert.InRange(g.Position.y, 3.3f, 3.6f);
            Assert.False(g.Saw("PlayerGraphic: Falling = true"));
            // The axis is left at full right for the run into the steep slope after the next
            // teleport.
            g.Axis("Horizontal", 1f);

            StandAt(g, 45f);
            g.Seconds(1.5f);
            // Running at the steep slope for 1.5 s from x 45 must not carry him up it: x stays
            // below 48.2 and y below 1.2.
            Assert.True(g.Position.x < 48.2f);
            Assert.True(g.Position.y < 1.2f);

            // Set down on the steep slope at rest, he slides off it to the foot.
            g.Axis("Horizontal", 0f);
            // The input is cleared and half a second passes, so no run input carries into the
            // slide.
            g.Seconds(0.5f);
            // Placed partway up the steep slope with no input.
            g.Teleport(48.6f, 3.5f);
            bool slid = false;
            // Any one of the 30 frames may show sliding, because the flag only holds while he is
            // on the slope. The final assertion puts him at its foot.
            for (int i = 0; i < 30; i++)
            {
                g.Step();
                slid |= Body.collisions.slidingDownMaxSlope;
            }
            Assert.True(slid);
            Assert.True(g.Position.x < 48.2f && g.Position.y < 1f);
        }

        [Fact]
        public void RunAndJump_JumpStillWorksJustAfterWalkingOffAnEdgeButNotLater()
        {
            using var g = new TestGame();
            // Runs the same walk off the ledge twice, pressing jump 3 frames and then 12 frames
            // after leaving it. With only these two values, the test shows that the grace window
            // includes 3 frames and excludes 12.
            foreach (int late in new[] { 3, 12 })
            {
                // Dropped from height 4, so he stands on the raised ground that this case walks
                // off.
                StandAt(g, 38f, 4f);
                g.Axis("Horizontal", 1f);
                while (Body.collisions.below) g.Step();
                g.Axis("Horizontal", 0f);
                g.Step(late);
                g.Hold(KeyCode.Space);
                g.Step();
                // Upward velocity on the frame after the press means the jump was accepted.
                Assert.Equal(late < 6, Velocity.y > 0f);
                g.Release(KeyCode.Space);
                // Sixty frames let him land before the next case places him again.
                g.Step(60);
            }
        }

        [Fact]
        public void RunAndJump_OneWayPlatformIsJumpedThroughAndDroppedThroughHoldingDown()
        {
            using var g = new TestGame();
            StandAt(g, 60f);
            g.Hold(KeyCode.Space);
            // Held jump from under the one-way platform passes up through it. He must end on top
            // of it, at 2.5 to 2.8.
            g.Seconds(1.5f);
            g.Release(KeyCode.Space);
            Assert.InRange(g.Position.y, 2.5f, 2.8f);

            // Jumping while holding down on it does not jump, it drops.
            g.Axis("Vertical", -1f);
            // With down held, the jump tap drops him through the platform. After a second he must
            // be back at floor height.
            g.Tap(KeyCode.Space);
            g.Seconds(1f);
            g.Axis("Vertical", 0f);
            Assert.InRange(g.Position.y, 0.4f, 0.6f);
        }

        [Fact]
        public void Sword_SideSwingHitsOncePerSwingWithKnockbackAndRecoil()
        {
            using var g = new TestGame();
            var enemy = Enemy("SwordEnemy");
            // He starts just left of the sword enemy. One frame of right input turns him to face
            // it, then ten idle frames let him stop before the swing.
            StandAt(g, 73.8f);
            g.Axis("Horizontal", 1f);
            g.Step();
            g.Axis("Horizontal", 0f);
            g.Step(10);
            // Both positions are taken after he stops, so the shifts measured below come from the
            // swing alone.
            float heroX = g.Position.x;
            float enemyX = enemy.transform.position.x;

            Swing(g);
            g.Step(10);

            // The exact value of 2 after a swing that lasts several frames is what checks that one
            // swing counts as one hit.
            Assert.Equal(2f, enemy.currentHealthPoints);
            // The enemy is pushed away to the right by more than 0.3, and the hero recoils left by
            // more than 0.1.
            Assert.True(enemy.transform.position.x > enemyX + 0.3f);
            Assert.True(g.Position.x < heroX - 0.1f);

            // In the Village's test corner (its stone switches it on) the training dummy, with no
            // health, in the swing beside an enemy: the enemy is hit all the same.
            StandAt(g, 346f, 31f);
            StandAt(g, 365.5f, 31f);
            g.Axis("Horizontal", 1f);
            g.Step();
            g.Axis("Horizontal", 0f);
            var squirrel = TestGame.Named("EnemySquirrel").GetComponent<EnemySquirrel>();
            // The squirrel is moved into the swing's reach next to the dummy, so both lie in the
            // same hit.
            squirrel.transform.position = new Vector3(366.3f, 30.42f, 0f);
            Swing(g);
            // Checked right after the swing's two frames. Any drop below max counts as a hit.
            Assert.True(squirrel.currentHealthPoints < squirrel.maxHealthPoints);
        }

        [Fact]
        public void Sword_UpAndAirDownSwingsHitAboveAndBelowAndBounceTheHero()
        {
            using var g = new TestGame();
            var enemy = Enemy("HookEnemy");
            // Under the flying enemy: the up swing pushes the hero down.
            StandAt(g, 118f, 2.8f);
            // After landing, he is lifted a tenth lower, so he stands just under the flying enemy.
            g.Teleport(118f, 2.7f);
            // Up is held only for the swing's tap and cleared right after.
            g.Axis("Vertical", 1f);
            Swing(g);
            g.Axis("Vertical", 0f);
            Assert.Equal(2f, enemy.currentHealthPoints);

            // Over it, in the air: the down swing bounces him up.
            g.Step(60);
            // Placed 1.2 above the enemy and stepped once, so he is in the air when the down swing
            // starts.
            g.Teleport(enemy.transform.position.x, enemy.transform.position.y + 1.2f);
            g.Step();
            g.Axis("Vertical", -1f);
            Swing(g);
            g.Axis("Vertical", 0f);
            Assert.Equal(1f, enemy.currentHealthPoints);
            // A bounce must leave him moving up faster than 5.
            Assert.True(Velocity.y > 5f);
        }

        [Fact]
        public void Sword_AnEnemyAtZeroHealthDies()
        {
            using var g = new TestGame();
            var enemy = Enemy("SwordEnemy");
            // He is placed again before each swing, because knockback and recoil push the two
            // apart. Twenty frames after each swing let it finish. Three hits must leave the enemy
            // inactive, with exactly one death effect spawned.
            for (int i = 0; i < 3; i++)
            {
                StandAt(g, enemy.transform.position.x - 1f);
                Swing(g);
                g.Step(20);
            }
            Assert.False(enemy.gameObject.activeSelf);
            Assert.Equal(1, Count("SwordEnemyDeathEffect(Clone)"));
        }

        [Fact]
        public void GrapplingHook_HookToPointHoldsTheHeroUntilJumpLaunchesHim()
        {
            using var g = new TestGame();
            StandAt(g, 88f);
            g.Step();
            // Standing at x 88 is enough for the marker to show on the hook point at (92, 5) after
            // one frame.
            Assert.True(TestGame.Named("HookMarker").activeSelf);
            Assert.Equal(new Vector3(92f, 5f, 0f), TestGame.Named("HookMarker").transform.position);

            // A positive TriggerAxis fires the hook. After 1.5 s he must be within one unit of the
            // point.
            g.Axis("TriggerAxis", 1f);
            g.Seconds(1.5f);
            g.Axis("TriggerAxis", 0f);
            Assert.True(Vector2.Distance(g.Position, new Vector2(92f, 5f)) < 1f);
            var held = g.Position;
            g.Step(30);
            // Exact equality after 30 more frames means he is held perfectly still, not just
            // slowly drifting.
            Assert.Equal(held, g.Position);

            g.Axis("Horizontal", 1f);
            // Joystick1Button0 with right input held launches him upward faster than 15 and
            // rightward faster than 8 within one frame.
            g.Hold(KeyCode.Joystick1Button0);
            g.Step();
            Assert.True(Velocity.y > 15f && Velocity.x > 8f);
            g.Release(KeyCode.Joystick1Button0);
        }

        [Fact]
        public void GrapplingHook_HookThroughPointPullsTheHeroPastIt()
        {
            using var g = new TestGame();
            StandAt(g, 101f);
            // A single frame of trigger is enough to start the pull. A second later he must be
            // above 3.5 and the rope hidden.
            g.Axis("TriggerAxis", 1f);
            g.Step();
            g.Axis("TriggerAxis", 0f);
            g.Seconds(1f);
            Assert.True(g.Position.y > 3.5f);
            Assert.False(TestGame.Named("HookRope").GetComponent<LineRenderer>().enabled);
        }

        [Fact]
        public void GrapplingHook_AttackDuringThePullToAnEnemyBoostsTheHeroOffIt()
        {
            using var g = new TestGame();
            StandAt(g, 113f);
            g.Axis("TriggerAxis", 1f);
            g.Step();
            g.Axis("TriggerAxis", 0f);
            // Fifteen frames into the pull toward the enemy, the attack button is held for one
            // frame.
            g.Step(15);
            g.Hold(KeyCode.Joystick1Button2);
            g.Step();
            g.Release(KeyCode.Joystick1Button2);
            g.Mark();
            // Waits at most 60 frames for the jump trigger line. He must then move left faster
            // than 5 and up faster than 10, away from the enemy.
            for (int i = 0; i < 60 && !g.Saw("trigger JumpTrigger"); i++) g.Step();
            Assert.True(g.Saw("trigger JumpTrigger"));
            Assert.True(Velocity.x < -5f && Velocity.y > 10f);
        }

        [Fact]
        public void Spear_ChargeAndReleaseThrowsOneSpearThatDamagesTheTarget()
        {
            using var g = new TestGame();
            var target = Enemy("SpearTarget");
            StandAt(g, 128f);
            // A negative TriggerAxis charges the spear. Releasing after 10 frames throws one,
            // leaving 2 spears, and the target drops to 1 health.
            g.Axis("TriggerAxis", -1f);
            g.Step(10);
            g.Axis("TriggerAxis", 0f);
            g.Seconds(1f);
            Assert.Equal(2, g.Player.currentSpearAmount);
            Assert.Equal(1f, target.currentHealthPoints);

            // Aimed up it meets nothing: past its range it is put away, and the next charge throws.
            g.Axis("Vertical", 1f);
            g.Axis("TriggerAxis", -1f);
            g.Step(10);
            g.Axis("TriggerAxis", 0f);
            g.Seconds(2f);
            Assert.False(TestGame.Named("HeroSpear").activeSelf);
            g.Axis("TriggerAxis", -1f);
            g.Step(10);
            g.Axis("TriggerAxis", 0f);
            g.Step(5);
            Assert.Equal(0, g.Player.currentSpearAmount);
        }

        [Fact]
        public void Spear_AFullChargeThrowsByItselfAndNoSpearsMeansNoThrow()
        {
            using var g = new TestGame();
            StandAt(g, 128f);
            // Holding the charge for 1.5 s throws by itself: the count is already 2 before
            // release, and the release afterwards throws nothing more.
            g.Axis("TriggerAxis", -1f);
            g.Seconds(1.5f);
            Assert.Equal(2, g.Player.currentSpearAmount);
            g.Axis("TriggerAxis", 0f);
            g.Step(5);
            Assert.Equal(2, g.Player.currentSpearAmount);

            // With the count forced to 0, a normal charge and release must neither change the
            // count nor start a throw.
            g.Player.currentSpearAmount = 0;
            g.Step(60);
            g.Axis("TriggerAxis", -1f);
            g.Step(10);
            g.Axis("TriggerAxis", 0f);
            g.Step(5);
            Assert.Equal(0, g.Player.currentSpearAmount);
            Assert.False(TestGame.Find<ThrowingSpear>().throwing);
        }

        [Fact]
        public void Heal_DpadUpHealsThroughTheAnimationEventAndUsesAPotion()
        {
            using var g = new TestGame();
            StandAt(g, 10f);
            var pm = g.Player;
            // The hero starts at 3 health.
            pm.currentHealthPoints = 3;
            g.Mark();
            // A one-frame ControlpadVertical of -1 starts the heal.
            g.Axis("ControlpadVertical", -1f);
            g.Step();
            g.Axis("ControlpadVertical", 0f);
            g.Seconds(1f);
            // One second later the heal has landed: 4 health, one potion left, the heal particles
            // played, and the bar at 4/5 = 0.8, checked to three places.
            Assert.Equal(4f, pm.currentHealthPoints);
            Assert.Equal(1, pm.healthPotionAmount);
            Assert.True(g.Saw("particles HealEffect: play"));
            Assert.Equal(0.8f, Example.Scenes.Game.UI.healthBar.fillAmount, 3);
        }

        /// <summary>
        /// The cases cover three situations. At 4.5 with 2 potions, health caps at 5 and a potion
        /// is used. At full health, nothing changes. With no potions at 3 health, nothing changes
        /// either.
        /// </summary>
        [Theory]
        [InlineData(4.5f, 2, 5f, 1)]
        [InlineData(5f, 2, 5f, 2)]
        [InlineData(3f, 0, 3f, 0)]
        public void Heal_CapsAtMaxAndNeedsAWoundAndAPotion(float health, int potions, float healthAfter, int potionsAfter)
        {
            using var g = new TestGame();
            StandAt(g, 10f);
            var pm = g.Player;
            pm.currentHealthPoints = health;
            pm.healthPotionAmount = potions;
            g.Axis("ControlpadVertical", -1f);
            g.Step();
            g.Axis("ControlpadVertical", 0f);
            g.Seconds(1f);
            Assert.Equal(healthAfter, pm.currentHealthPoints);
            Assert.Equal(potionsAfter, pm.healthPotionAmount);
        }

        [Fact]
        public void Interact_NearTheSignpostItsPromptShowsAndTheButtonOnTheGroundInteracts()
        {
            using var g = new TestGame();
            StandAt(g, 145f);
            // The mark is set before he walks up, so the prompt's "InNear" line is caught on
            // approach.
            g.Mark();
            StandAt(g, 149.5f);
            Assert.True(g.Saw("InNear"));

            // Tapping Joystick1Button3 on the ground interacts, which logs "Hello".
            g.Tap(KeyCode.Joystick1Button3);
            Assert.True(g.Saw("Hello"));

            // After a jump and 5 frames he is in the air, and the same tap must not interact.
            g.Tap(KeyCode.Space);
            g.Step(5);
            g.Mark();
            g.Tap(KeyCode.Joystick1Button3);
            Assert.False(g.Saw("Hello"));
        }

        [Fact]
        public void Damage_TouchingTheBruteHurtsKnocksBackAndGivesAShortInvincibility()
        {
            using var g = new TestGame();
            StandAt(g, 168f);
            var pm = g.Player;
            // Thirty frames of walking into the brute keep him in contact. Only one point of
            // health may be lost, which is the invincibility window at work, and the knockback
            // keeps him left of 168.8.
            g.Axis("Horizontal", 1f);
            g.Step(30);
            g.Axis("Horizontal", 0f);
            Assert.Equal(pm.maxHealthPoints - 1, pm.currentHealthPoints);
            Assert.True(g.Position.x < 168.8f);
        }

        [Fact]
        public void Death_AtZeroHealthTheHeroDiesAndRespawnsAtTheLastCheckpoint()
        {
            using var g = new TestGame();
            // Standing at 160 first makes that spot the last checkpoint.
            StandAt(g, 160f);
            var pm = g.Player;
            pm.currentHealthPoints = 1;
            StandAt(g, 168.5f);
            g.Axis("Horizontal", 1f);
            g.Step(20);
            g.Axis("Horizontal", 0f);
            // At 1 health, touching the brute kills him.
            Assert.True(pm.dead);

            // After 1.5 s he is alive again at full health, within a unit of x 160.
            g.Seconds(1.5f);
            Assert.False(pm.dead);
            Assert.Equal(pm.maxHealthPoints, pm.currentHealthPoints);
            Assert.InRange(g.Position.x, 159f, 161f);

            // Far from the Meadow, which is unloaded then, he respawns at the checkpoint he passed
            // last, in the world loaded around him: in the Forest at the Village's, in the Lake,
            // reached from the Meadow, at the Forest's.
            void RespawnsAt(string checkPoint)
            {
                // Each call is made far from the first area, so scene 0 must already be unloaded.
                Assert.False(TestGame.Loaded(0));
                pm.Die();
                g.Seconds(1.5f);
                Assert.Equal(checkPoint, pm.lastCheckpointTransform.name);
                // He must be standing on ground within half a unit of the checkpoint.
                Assert.True(Body.collisions.below);
                Assert.InRange(g.Position.x - pm.lastCheckpointTransform.position.x, -0.5f, 0.5f);
            }
            StandAt(g, 420f);
            RespawnsAt("VillageCheckPoint");
            // Passing x 160 on the way makes the later death at 608 return him to the Forest's
            // checkpoint, not the Village's.
            StandAt(g, 160f);
            StandAt(g, 608f);
            RespawnsAt("ForestCheckPoint");
        }

        [Fact]
        public void Forms_AfterHeroToFoxToHeroTheColliderKeepsTheHerosSize()
        {
            using var g = new TestGame();
            var pm = g.Player;
            var box = pm.GetComponent<BoxCollider2D>();
            void FoxAgainstTheWall()
            {
                StandAt(g, 17f);
                g.Axis("Horizontal", 1f);
                g.Seconds(1f);
                g.Axis("Horizontal", 0f);
                // ChangeAnimal is private, so it is called through reflection with the Fox
                // component to switch forms directly.
                typeof(PlayerManager).GetMethod("ChangeAnimal", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(pm, new object[] { pm.GetComponent<Fox>() });
                // Ten frames are given for the change. He has first been run right against the
                // east wall.
                g.Step(10);
            }
            // Against the wall there is no room for the fox's collider yet: it waits until there is.
            FoxAgainstTheWall();
            // Next to the wall the collider keeps the hero's size, 0.541 by 0.963.
            Assert.Equal(new Vector2(0.541f, 0.963f), box.size);
            // Stepping left frees the space, and within a second the collider becomes the fox's
            // 0.898 by 0.547.
            g.Axis("Horizontal", -1f);
            g.Step(20);
            g.Axis("Horizontal", 0f);
            g.Seconds(1f);
            Assert.Equal(new Vector2(0.898f, 0.547f), box.size);

            // E switches back to the hero at once. After 1.5 s both the size and the offset are
            // the hero's again.
            g.Tap(KeyCode.E);
            Assert.Equal(KindOfAnimalType.Player, pm.currentAnimal.KindOfAnimal);
            g.Seconds(1.5f);
            Assert.Equal(new Vector2(0.541f, 0.963f), box.size);
            Assert.Equal(new Vector2(-0.033f, 0.018f), box.offset);

            // Back to the hero before there is room: the fox's waiting ends with its form.
            FoxAgainstTheWall();
            g.Tap(KeyCode.E);
            g.Axis("Horizontal", -1f);
            g.Step(20);
            g.Axis("Horizontal", 0f);
            // Every one of the next 90 frames must keep the hero's size, so a late fox resize
            // would fail the test.
            for (int i = 0; i < 90; i++)
            {
                g.Step();
                Assert.Equal(new Vector2(0.541f, 0.963f), box.size);
            }
        }

        [Fact]
        public void ExampleEnemy_HitsShowTheHitEffectAndItsDeathTheDeathEffect()
        {
            using var g = new TestGame();
            var brute = Enemy("Brute");
            // Damage is applied directly. One frame later exactly one hit effect exists, and a
            // second later it is gone.
            brute.GetDamage(1f, Vector2.right);
            g.Step();
            Assert.Equal(1, Count("BruteHitEffect(Clone)"));
            g.Seconds(1f);
            Assert.Equal(0, Count("BruteHitEffect(Clone)"));

            // Ten damage is more than the brute has left. It deactivates within a frame and spawns
            // exactly one death effect.
            brute.GetDamage(10f, Vector2.right);
            g.Step();
            Assert.False(brute.gameObject.activeSelf);
            Assert.Equal(1, Count("BruteDeathEffect(Clone)"));
        }
    }
}
