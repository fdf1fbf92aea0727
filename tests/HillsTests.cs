/*
 * Tests for the world pieces in area 4, each building its own TestGame that the using statement
 * disposes at the end of the test. Most tests place the hero at an offset from X0 with StandAt,
 * set player fields by hand, then move him into a piece and assert on those fields, on named scene
 * objects and on the log read through Saw or Logged. The Swing helper bundles the turn-then-attack
 * sequence that both wall tests need, and Count finds spawned effects by their clone names.
 */
using System.Linq;
using Cinemachine;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Area 4 (x 800..1000): the world pieces.
    public class HillsTests
    {
        /// <summary>
        /// Left edge of the area. Every position below is an offset from it, so X0 + 10f puts the
        /// hero at x 810.
        /// </summary>
        const float X0 = 800f;

        /// <summary>
        /// Scans every Transform in the scene for an exact name match and gives 0 when none is
        /// found; Instantiate appends "(Clone)", so spawned effects are looked up under that
        /// suffix.
        /// </summary>
        static int Count(string name) => UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == name);

        // Stands the hero at x on the floor and lets him land.
        static void StandAt(TestGame g, float x)
        {
            g.Teleport(x, 1.5f);
            g.Step(20);
        }

        [Fact]
        public void CheckPoint_EnteringRefillsHealthPotionsAndSpearsAndRecordsTheRespawn()
        {
            using var g = new TestGame();
            // The hero first stands at X0 + 4, outside the checkpoint. The drained values are set
            // there because a refill happens only on entering, so the move to X0 + 10 is what the
            // asserts measure.
            StandAt(g, X0 + 4f);
            var pm = g.Player;
            pm.currentHealthPoints = 1;
            pm.healthPotionAmount = 0;
            pm.currentSpearAmount = 0;
            g.Mark();

            StandAt(g, X0 + 10f);

            Assert.Equal(pm.maxHealthPoints, pm.currentHealthPoints);
            Assert.Equal(pm.maxHealthPotionAmount, pm.healthPotionAmount);
            Assert.Equal(pm.maxSpearAmount, pm.currentSpearAmount);
            // The respawn is checked through the name of the recorded checkpoint transform.
            Assert.Equal("HillsCheckPoint", pm.lastCheckpointTransform.name);
            Assert.True(g.Saw("animator HillsCheckPoint: Activated = true"));
        }

        [Fact]
        public void CheckPoint_RefillsOnlyOnEnteringAndGoesOffOnLeaving()
        {
            using var g = new TestGame();
            // Here the hero is already inside. Setting health to 1 and stepping 5 frames shows
            // that staying inside gives no refill.
            StandAt(g, X0 + 10f);
            var pm = g.Player;
            pm.currentHealthPoints = 1;
            g.Step(5);
            Assert.Equal(1, pm.currentHealthPoints);

            g.Mark();
            // Leaving logs Activated = false. Stepping back in must refill again, so each entry
            // counts separately.
            StandAt(g, X0 + 4f);
            Assert.True(g.Saw("animator HillsCheckPoint: Activated = false"));
            StandAt(g, X0 + 10f);
            Assert.Equal(pm.maxHealthPoints, pm.currentHealthPoints);
        }

        [Fact]
        public void HealPotion_AddsOnePotionSlotOnceAndRefills()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 16f);
            var pm = g.Player;
            // The maximum is captured before the pickup, so with a maximum of 3 both values must
            // end at 4.
            int max = pm.maxHealthPotionAmount;
            pm.healthPotionAmount = 0;

            StandAt(g, X0 + 20f);
            g.Step(10);

            Assert.Equal(max + 1, pm.maxHealthPotionAmount);
            Assert.Equal(max + 1, pm.healthPotionAmount);
            // The pickup object is gone afterwards, so it can add its slot only once.
            Assert.Null(TestGame.Named("HealPotion"));
        }

        [Fact]
        public void HealthContainer_AddsAHeartFillsHealthAndTriggersTheBar()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 22f);
            var pm = g.Player;
            // The expected trigger text is built from the float max + 1; a maximum of 5 gives
            // "trigger 6".
            float max = pm.maxHealthPoints;
            pm.currentHealthPoints = 1;
            g.Mark();

            StandAt(g, X0 + 26f);

            Assert.Equal(max + 1, pm.maxHealthPoints);
            Assert.Equal(max + 1, pm.currentHealthPoints);
            Assert.True(g.Saw("trigger " + (max + 1)));
            Assert.Null(TestGame.Named("HealthContainer"));
        }

        /// <summary>
        /// With the maximum forced to 2, starting at 1 potion gives 2, and starting at 2 stays at 2
        /// because the count is already at the cap.
        /// </summary>
        [Theory]
        [InlineData(1, 2)]
        [InlineData(2, 2)]
        public void HealthPickUp_FliesOffThenHomesInAndGivesAPotionBelowTheMaximum(int potions, int expected)
        {
            using var g = new TestGame();
            StandAt(g, X0 + 28f);
            var pm = g.Player;
            pm.maxHealthPotionAmount = 2;
            pm.healthPotionAmount = potions;
            pm.UpdateHealthbar();
            var pickUp = TestGame.Named("HealthPickUp").transform;
            // The distance at the start is kept to show that the pickup first moves away from the
            // hero.
            float start = Vector2.Distance(pickUp.position, g.Position);

            g.Step(20);
            Assert.True(Vector2.Distance(pickUp.position, g.Position) > start);

            // Within three seconds the pickup must have reached the hero and removed itself. The
            // potion count and the UI text must then both show the expected value.
            g.Seconds(3f);
            Assert.Null(TestGame.Named("HealthPickUp"));
            Assert.Equal(expected, pm.healthPotionAmount);
            Assert.Equal(expected.ToString(), Example.Scenes.Game.UI.potionText.text);
        }

        [Fact]
        public void Teleporter_InteractShowsThePromptAndTheAnimationEventMovesTheHero()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 45f);
            var text = TestGame.Named("TeleporterText");
            Assert.True(text.activeSelf);

            // Right after the interact tap the hero has not moved yet. The move comes only after
            // the 0.6 seconds the animation event needs.
            g.Tap(KeyCode.Joystick1Button3);
            Assert.True(g.Position.x < X0 + 46f);
            g.Seconds(0.6f);

            // Precision 1 compares to one decimal place. The hero ends 30 units to the right, at
            // X0 + 75, and the prompt is hidden.
            Assert.Equal(X0 + 75f, g.Position.x, 1);
            Assert.False(text.activeSelf);
        }

        [Fact]
        public void Teleporter_TriggerModeStartsOnEnteringAndIgnoresInteract()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 51f);
            // At X0 + 51 the interact tap must not move the hero. Only walking into the trigger at
            // X0 + 55 sends him 30 further, to X0 + 85.
            g.Tap(KeyCode.Joystick1Button3);
            g.Seconds(0.6f);
            Assert.Equal(X0 + 51f, g.Position.x, 1);

            g.Teleport(X0 + 55f, 1.5f);
            g.Seconds(0.6f);
            Assert.Equal(X0 + 85f, g.Position.x, 1);
        }

        [Fact]
        public void Bucket_RisesWithTheHeroAndItsPassengersAndFallsBackWithoutHim()
        {
            using var g = new TestGame();
            // The hero is dropped from height 2 straight onto the bucket with no settling steps,
            // so the bucket starts rising under him.
            g.Teleport(X0 + 100f, 2f);
            var bucket = TestGame.Named("Bucket").transform;
            var crate = TestGame.Named("BucketCrate").transform;
            g.Seconds(1f);
            // The height after one second is kept to compare with the slow-motion run at the end.
            float risen = bucket.position.y;

            Assert.True(bucket.position.y > 1f);
            Assert.Equal(bucket, crate.parent);
            // The crate rides as a child of the bucket, 0.5 above it to two decimals, and the hero
            // is parented to the bucket as well.
            Assert.Equal(bucket.position.y + 0.5f, crate.position.y, 2);
            Assert.True(g.Position.y > bucket.position.y);
            Assert.Equal(bucket, g.Player.transform.parent);

            // Stepping off to X0 + 95 must unparent the hero. Two seconds later the bucket is back
            // down between 0.2 and 0.3.
            StandAt(g, X0 + 95f);
            Assert.Null(g.Player.transform.parent);
            g.Seconds(2f);
            Assert.InRange(bucket.position.y, 0.2f, 0.3f);

            // It rises as far in a second at any frame time: here, in slow motion, in 120 frames.
            Time.timeScale = 0.5f;
            g.Teleport(X0 + 100f, 2f);
            g.Seconds(2f);
            // Allows 0.05 either side of the height reached at normal speed.
            Assert.InRange(bucket.position.y, risen - 0.05f, risen + 0.05f);
        }

        [Fact]
        public void GravityPlatform_SwingsBackAndForthAroundHangingDown()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 115f);
            var arm = TestGame.Named("SwingArm").transform;
            // The bounds start inverted, so the first sample replaces both. Unity reports the
            // local z angle in 0..360, and hanging down sits near 270.
            float min = 360f, max = 0f;
            for (int i = 0; i < 300; i++)
            {
                g.Step();
                min = Mathf.Min(min, arm.localEulerAngles.z);
                max = Mathf.Max(max, arm.localEulerAngles.z);
            }

            // The swing must reach between 230 and 255 on one side and between 285 and 310 on the
            // other, so both sides of 270 are visited.
            Assert.InRange(min, 230f, 255f);
            Assert.InRange(max, 285f, 310f);
            Assert.True(g.Saw("*-1"));
        }

        [Fact]
        public void GrapplingHook_MarksTheNearestHookPointInRangeAndKeepsItOutOfRange()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 142f);
            var marker = TestGame.Named("HookRangeMarker").transform;
            // At X0 + 142 the marker sits on the low hook point. At X0 + 145 it moves to the high
            // one, and at X0 + 160, out of range, it keeps that position.
            Assert.Equal(TestGame.Named("HookPoint").transform.position, marker.position);

            StandAt(g, X0 + 145f);
            Assert.Equal(TestGame.Named("HookPointHigh").transform.position, marker.position);

            StandAt(g, X0 + 160f);
            Assert.Equal(TestGame.Named("HookPointHigh").transform.position, marker.position);
        }

        [Fact]
        public void CameraManager_TheFixedCameraZoneTakesOverAndGivesBack()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 150f);
            var zoneCamera = TestGame.Find<FixedCamera>().GetComponentInChildren<CinemachineVirtualCamera>();
            var heroCamera = g.Player.currentAnimal.playerCamera;
            // Cinemachine shows the live virtual camera with the highest priority. The hero camera
            // starts at 1.
            Assert.Equal(1, heroCamera.m_Priority);

            StandAt(g, X0 + 160f);
            // Inside the zone its camera goes to 2 and the hero camera drops to 0. Leaving gives 0
            // and 1 back.
            Assert.Equal(2, zoneCamera.m_Priority);
            Assert.Equal(0, heroCamera.m_Priority);

            StandAt(g, X0 + 150f);
            Assert.Equal(0, zoneCamera.m_Priority);
            Assert.Equal(1, heroCamera.m_Priority);
        }

        [Fact]
        public void PerformAction_EnteringAndLeavingFireAction()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 171f);
            g.Mark();
            StandAt(g, X0 + 175f);
            // Entering fires exactly one trigger. Walking on through to X0 + 179 brings the count
            // to two, so leaving fires as well.
            Assert.Single(g.Logged, l => l == "animator ActionTrigger: trigger Action");
            StandAt(g, X0 + 179f);
            Assert.Equal(2, g.Logged.Count(l => l == "animator ActionTrigger: trigger Action"));
        }

        static void Swing(TestGame g, float direction)
        {
            // The axis is held for 20 steps to face the hero that way. It is released before the
            // attack tap, and 0.6 seconds lets the swing finish.
            g.Axis("Horizontal", direction);
            g.Step(20);
            g.Axis("Horizontal", 0f);
            g.Tap(KeyCode.Joystick1Button2);
            g.Seconds(0.6f);
        }

        [Fact]
        public void DestructableWalls_HitsFromTheFacingSideBreakItWithRockEffects()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 183f);
            var wall = TestGame.Find<DestructableWalls>();
            // Three swings facing right from X0 + 183 break the wall.
            for (int i = 0; i < 3; i++) Swing(g, 1f);

            // A destroyed Unity object converts to false, so this checks that the wall is gone.
            Assert.False(wall);
            Assert.Null(TestGame.Named("RockWallBlock"));
            Assert.True(Count("RockEffect(Clone)") > 0);
        }

        [Fact]
        public void DestructableWalls_HitsFromTheOtherSideDoNothing()
        {
            using var g = new TestGame();
            // From X0 + 187, facing left, the wall keeps its 3 health points and no rock effect is
            // spawned. The log must hold an entry that equals "1".
            StandAt(g, X0 + 187f);
            var wall = TestGame.Find<DestructableWalls>();
            g.Mark();
            Swing(g, -1f);

            Assert.Equal(3f, wall.healthPoints);
            Assert.Contains("1", g.Logged);
            Assert.Equal(0, Count("RockEffect(Clone)"));
        }

        [Fact]
        public void DestroySelf_EffectsRemoveThemselvesAfterTheirTime()
        {
            using var g = new TestGame();
            // The hero stands next to the health container before stepping onto it at X0 + 26,
            // which spawns exactly one health effect. That effect is gone after 1.1 seconds.
            StandAt(g, X0 + 24f);
            StandAt(g, X0 + 26f);
            Assert.Equal(1, Count("HealthEffect(Clone)"));
            g.Seconds(1.1f);
            Assert.Equal(0, Count("HealthEffect(Clone)"));
        }
    }
}
