using System;
using System.Linq;
using Example.Scenes;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // Area 2 (x 400..600): the forms' teachers, the friendly animals and the enemy fox, squirrel and bird.
    public class ForestTests
    {
        const float X0 = 400f;

        static Transform Of(string name) => TestGame.Named(name).transform;

        // Stands the hero at x on the floor and lets him land.
        static void StandAt(TestGame g, float x)
        {
            g.Teleport(x, 1.5f);
            g.Step(20);
        }

        // Steps until the condition holds; false when it never did within the frames.
        static bool StepUntil(TestGame g, int frames, Func<bool> condition)
        {
            for (int i = 0; i < frames; i++)
            {
                if (condition()) return true;
                g.Step();
            }
            return condition();
        }

        // The enemies start far from the hero; these keep him out of their reach.
        static void Park(TestGame g) => StandAt(g, X0 + 10f);

        // What a teacher's talk gives (the teacher test goes through the talk itself).
        static void Learn<T>(TestGame g) where T : Animal => g.Player.animals.Add(g.Player.GetComponent<T>());

        // Learns the form, stands by the friendly animal and presses the switch button.
        static T SwitchInto<T>(TestGame g, string friendly) where T : Animal
        {
            Learn<T>(g);
            var animal = Of(friendly);
            StandAt(g, animal.position.x);
            g.Teleport(animal.position.x, animal.position.y);
            g.Step(2);
            g.Tap(KeyCode.E);
            Assert.IsType<T>(g.Player.currentAnimal);
            return (T)g.Player.currentAnimal;
        }

        static Vector2 Velocity(Animal form)
        {
            var velocity = Kit.Get(form, "velocity");
            return velocity is Vector3 v3 ? (Vector2)v3 : (Vector2)velocity;
        }

        [Fact]
        public void LearnAbility_TalkingToTheTeacherAddsTheFormAndShowsItsUI()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 4f);
            g.Mark();
            g.Tap(KeyCode.Joystick1Button3);

            Assert.Contains(g.Player.GetComponent<Fox>(), g.Player.animals);
            Assert.True(Example.Scenes.Game.UI.animalUI["Fox"].activeSelf);
            Assert.True(g.Saw("AddFox"));
            Assert.True(g.Saw("text DialogName: \"Old Fox\""));
        }

        [Fact]
        public void LearnAbility_TalkingAgainAddsNoSecondFormAndTheOwlTeachesTheBird()
        {
            using var g = new TestGame();
            Park(g);
            var owl = TestGame.Named("OwlTeacher").GetComponent<LearnAbility>();
            int before = g.Player.animals.Count;
            owl.OnInteract();
            owl.OnInteract();

            Assert.Equal(before + 1, g.Player.animals.Count);
            Assert.IsType<Bird>(g.Player.animals.Last());
            Assert.Equal(0.6f, owl.animalAnimator.speed);
            Assert.True(Example.Scenes.Game.UI.animalUI["Owl"].activeSelf);
        }

        [Fact]
        public void SwitchForm_ALearnedFriendlyAnimalIsHighlightedAndTheButtonSwitchesIntoItAndBack()
        {
            using var g = new TestGame();
            Park(g);
            var friendly = TestGame.Named("FriendlyFox").GetComponent<FriendlyFox>();
            var sprite = friendly.animalSprites[0];
            StandAt(g, friendly.transform.position.x);
            Assert.False(friendly.selected, "not highlighted before the fox form is learned");
            Assert.Same(friendly.normalMaterial, sprite.sharedMaterial);

            Learn<Fox>(g);
            g.Teleport(friendly.transform.position.x, 1f);
            g.Step(2);
            Assert.True(friendly.selected);
            Assert.Same(friendly.selectedMaterial, sprite.sharedMaterial);

            g.Tap(KeyCode.E);
            Assert.IsType<Fox>(g.Player.currentAnimal);
            Assert.True(g.Player.playerGraphics[1].activeSelf);
            Assert.False(friendly.selected);

            g.Step(5);
            g.Tap(KeyCode.E);
            Assert.IsType<Player>(g.Player.currentAnimal);
        }

        [Fact]
        public void Fox_RunsLongJumpsAndItsBiteLungeHurtsTheEnemyFox()
        {
            using var g = new TestGame();
            Park(g);
            // The hero's walk clip steps with his own sound, the fox's with the fox's.
            g.Mark();
            g.Axis("Horizontal", 0.5f);
            g.Step(20);
            g.Axis("Horizontal", 0f);
            Assert.True(g.Saw("post Play_Footsteps") && !g.Saw("Play_FoxFootsteps"));
            var fox = SwitchInto<Fox>(g, "FriendlyFox");

            // Running right and jumping: on the way down the boost carries it far.
            StandAt(g, X0 + 150f);
            g.Mark();
            g.Axis("Horizontal", 1f);
            g.Step(20);
            float start = g.Position.x;
            g.Hold(KeyCode.Space);
            var controller = fox.GetComponent<Controller2D>();
            Assert.True(StepUntil(g, 10, () => !controller.collisions.below));
            Assert.True(Velocity(fox).x > fox.moveSpeed + 1f, "boosted up");
            Assert.True(StepUntil(g, 60, () => Velocity(fox).y < 0f));
            g.Step();
            Assert.True(Velocity(fox).x > fox.moveSpeed + 0.5f, "boosted down");
            Assert.True(StepUntil(g, 60, () => controller.collisions.below));
            g.Release(KeyCode.Space);
            g.Axis("Horizontal", 0f);
            Assert.True(g.Position.x - start > 6f, "long jump of " + (g.Position.x - start));
            Assert.True(g.Saw("post Play_FoxFootsteps") && !g.Saw("post Play_Footsteps"));

            // The bite: the animation event lunges and the bite box hurts the enemy.
            var enemy = TestGame.Named("EnemyFox").GetComponent<EnemyFox>();
            StandAt(g, enemy.transform.position.x - 1.5f);
            g.Mark();
            g.Tap(KeyCode.Mouse0);
            Assert.True(StepUntil(g, 60, () => enemy.currentHealthPoints < enemy.maxHealthPoints));
            Assert.True(g.Saw("trigger BiteAttack"));
        }

        [Fact]
        public void FriendlyFox_JumpsThePitAndTurnsAtTheWallTheTurnTriggerAndTheLedgesDrop()
        {
            using var g = new TestGame();
            Park(g);
            var fox = Of("FriendlyFox");
            var ledgeFox = Of("LedgeFox");
            float top = 0f, right = 0f, ledgeRight = 0f, ledgeLow = 9f;
            // Out: over the pit (x 436..438) to the wall at 448. The ledge fox meanwhile turns at
            // its ledge's end (x 598), a drop too deep to jump, and never leaves the ledge.
            Assert.True(StepUntil(g, 600, () =>
            {
                if (fox.position.x > X0 + 35f && fox.position.x < X0 + 39f) top = Mathf.Max(top, fox.position.y);
                right = Mathf.Max(right, fox.position.x);
                ledgeRight = Mathf.Max(ledgeRight, ledgeFox.position.x);
                ledgeLow = Mathf.Min(ledgeLow, ledgeFox.position.y);
                return fox.position.x < right - 2f;
            }));
            Assert.InRange(ledgeRight, X0 + 197f, X0 + 197.6f);
            Assert.True(ledgeLow > 1.9f, "the ledge fox stayed on its ledge");
            Assert.True(top > 1f, "the fox jumped the pit");
            Assert.InRange(right, X0 + 46f, X0 + 47.6f);
            Assert.True(fox.position.y >= 0f, "it never fell into the pit");
            // Back over the pit to the trigger at 423, where it turns right again.
            float left = fox.position.x;
            Assert.True(StepUntil(g, 900, () =>
            {
                left = Mathf.Min(left, fox.position.x);
                return fox.position.x > left + 2f;
            }));
            Assert.InRange(left, X0 + 22f, X0 + 24f);
        }

        [Fact]
        public void FriendlySquirrel_ClimbsOverTheStumpThenFacesTheHeroNearByAndLeapsOffSpikes()
        {
            using var g = new TestGame();
            Park(g);
            var squirrel = Of("FriendlySquirrel");
            // Up the stump's side (x 515..517, 2.5 high) and onto its top.
            Assert.True(StepUntil(g, 400, () => squirrel.position.y > 2.5f && squirrel.position.x > X0 + 115f));
            // Down the far side and on to the turn trigger at 524.
            Assert.True(StepUntil(g, 400, () => squirrel.position.y < 0.5f && squirrel.position.x > X0 + 118f));

            // Walking right on to the turn trigger, it turns to the hero standing behind it.
            Assert.True(StepUntil(g, 200, () => squirrel.position.x > X0 + 120f));
            StandAt(g, squirrel.position.x - 1.5f);
            float x = squirrel.position.x;
            g.Step(30);
            Assert.True(Of("FriendlySquirrelGraphic").localScale.x < 0f, "it faces the hero on its left ");
            Assert.Equal(x, squirrel.position.x, 1);

            // The second squirrel climbs the tree shaft's outer side (x 500), meets the spikes on
            // it and leaps off, away from the trunk.
            var spiked = Of("SpikeSquirrel");
            g.Mark();
            Assert.True(StepUntil(g, 400, () => g.Saw("animator SpikeSquirrelGraphic: trigger WallLeap")));
            Assert.True(spiked.position.x > X0 + 99f && spiked.position.y > 0.5f, "on the trunk");
            Assert.True(StepUntil(g, 30, () => spiked.position.x < X0 + 98f && spiked.position.y > 1f));
        }

        [Fact]
        public void FriendlyBird_PatrolsAndFliesToThePointNearestTheHero()
        {
            using var g = new TestGame();
            Park(g);
            var bird = Of("FriendlyBird");
            Assert.True(StepUntil(g, 300, () => Vector2.Distance(bird.position, new Vector2(X0 + 165f, 4f)) < 2f));

            StandAt(g, X0 + 175f);
            Assert.True(StepUntil(g, 300, () => Vector2.Distance(bird.position, new Vector2(X0 + 175f, 1.5f)) < 2f));
            g.Step(120);
            Assert.True(Vector2.Distance(bird.position, new Vector2(X0 + 175f, 1.5f)) < 2f, "it stays at the hero's point");

            // The hero by the first point: the bird goes there and does not fly on.
            StandAt(g, X0 + 155f);
            Assert.True(StepUntil(g, 300, () => Vector2.Distance(bird.position, new Vector2(X0 + 155f, 1.5f)) < 2f));
            g.Mark();
            g.Step(120);
            Assert.False(g.Saw("animator FriendlyBirdGraphic: trigger Dash"));

            // Idle, with the default look direction of zero, it is still drawn.
            var idle = bird.GetComponent<FriendlyBird>();
            idle.patrol = false;
            idle.lookDirectionWhenIdleing = 0;
            idle.Start();
            Assert.NotEqual(0f, idle.friendlyAnimalGraphic.transform.localScale.x);
        }

        [Fact]
        public void EnemyFox_HuntsTheHeroOnTheFloorAndItsAttackEventsHurtHim()
        {
            using var g = new TestGame();
            // In its path, out of its sight until it comes near: it hunts him, not walks through him.
            StandAt(g, X0 + 62f);
            var pm = g.Player;
            float health = pm.currentHealthPoints;
            g.Mark();

            Assert.True(StepUntil(g, 400, () => pm.currentHealthPoints < health));
            Assert.True(g.Saw("animator EnemyFoxGraphic: Running = true"), "it hunted");
            Assert.True(g.Saw("animator EnemyFoxGraphic: trigger JumpAttack"));
        }

        [Theory]
        [InlineData(1.2f, "TripleAttack")]
        [InlineData(2.1f, "JumpAttack")]
        public void EnemyFox_AttacksCloseWithTheTripleAndFartherWithTheJump(float distance, string attack)
        {
            using var g = new TestGame();
            StandAt(g, X0 + 75f - distance);
            g.Mark();
            Assert.True(StepUntil(g, 120, () => g.Saw("trigger TripleAttack") || g.Saw("trigger JumpAttack")));
            Assert.True(g.Saw("animator EnemyFoxGraphic: trigger " + attack));
        }

        [Fact]
        public void EnemyFox_AtZeroHealthFallsAndStops()
        {
            using var g = new TestGame();
            Park(g);
            var fox = TestGame.Named("EnemyFox").GetComponent<EnemyFox>();
            fox.GetDamage(1f, new Vector2(0f, 5f));
            Assert.Equal(2f / 3f, fox.healthBar.fillAmount, 3);
            g.Step(30);
            Assert.True(fox.enabled, "one hit only stuns it");

            g.Mark();
            fox.GetDamage(2f, new Vector2(0f, 5f));
            Assert.True(StepUntil(g, 120, () => !fox.enabled));
            Assert.True(g.Saw("animator EnemyFoxGraphic: trigger Die"));
            Assert.False(fox.GetComponent<BoxCollider2D>().enabled);
            Assert.False(TestGame.Named("EnemyFoxHealthbarHolder").activeSelf);
            Assert.Equal(0.5f, fox.transform.position.y, 1);
        }

        [Fact]
        public void EnemySquirrel_ThrowsItsHomingProjectileThatHurtsTheHeroAgainAndAgain()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 128f);
            var pm = g.Player;
            var projectile = TestGame.Named("EnemySquirrelProjectile");
            // Two throws: the second flies as long as the first (its grace time is refilled).
            var flights = new int[2];
            for (int i = 0; i < 2; i++)
            {
                float health = pm.currentHealthPoints;
                Assert.True(StepUntil(g, 300, () => projectile.activeSelf));
                while (projectile.activeSelf && flights[i] < 300) { g.Step(); flights[i]++; }
                Assert.True(pm.currentHealthPoints < health, "throw " + (i + 1) + " hurt the hero");
                pm.currentHealthPoints = pm.maxHealthPoints;
                StandAt(g, X0 + 128f);
            }
            Assert.InRange(flights[1], flights[0] - 10, flights[0] + 10);
        }

        [Fact]
        public void EnemySquirrel_RunsAwayFromTheHeroClose()
        {
            using var g = new TestGame();
            g.Teleport(X0 + 133f, 1.5f);
            var squirrel = Of("EnemySquirrel");
            var enemy = squirrel.GetComponent<EnemySquirrel>();
            float x = squirrel.position.x, fastest = 0f;
            for (int i = 0; i < 90; i++)
            {
                g.Step();
                fastest = Mathf.Max(fastest, Mathf.Abs(((Vector3)Kit.Get(enemy, "velocity")).x));
            }
            Assert.True(squirrel.position.x > x + 1.5f);
            Assert.True(fastest > enemy.patrolSpeed + 1f, "it runs at its run-away speed");

            // Left alone it patrols on to a turn trigger and stands there while it turns.
            Park(g);
            Assert.True(StepUntil(g, 600, () => Kit.Get(enemy, "squirrelStates").ToString() == "TurnAround"));
            x = squirrel.position.x;
            g.Step(20);
            Assert.Equal(x, squirrel.position.x, 1);
        }

        [Fact]
        public void EnemyBird_DivesAtTheHeroAndReturnsToHunt()
        {
            using var g = new TestGame();
            StandAt(g, X0 + 186f);
            var pm = g.Player;
            var bird = Of("EnemyBird");
            float health = pm.currentHealthPoints;
            g.Mark();
            Assert.True(StepUntil(g, 200, () => pm.currentHealthPoints < health));
            Assert.True(g.Saw("animator EnemyBirdGraphic: Nosedive = true"));
            // After the dive it climbs back over the hero.
            Assert.True(StepUntil(g, 200, () => bird.position.y > 3f));
        }

        [Fact]
        public void Squirrel_WallSlidesHopsAndLeapsAndItsNutHitsTheNearestEnemy()
        {
            using var g = new TestGame();
            Park(g);
            var squirrel = SwitchInto<Squirrel>(g, "FriendlySquirrel");

            // In the tree shaft (x 501..504), pushing at the left trunk: a slow slide.
            g.Teleport(X0 + 101.5f, 6f);
            g.Axis("Horizontal", -1f);
            g.Mark();
            Assert.True(StepUntil(g, 60, () => g.Saw("animator PlayerGraphic: Wall = true")));
            g.Step(5);
            Assert.Equal(-squirrel.wallSlideStaticSpeed, Velocity(squirrel).y, 1);
            // Jumping towards the wall hops up it, with no stick input it drops off.
            g.Tap(KeyCode.Space);
            Assert.True(g.Saw("trigger Wallhop"));
            g.Step(5);
            Assert.True(StepUntil(g, 90, () => (bool)Kit.Get(squirrel, "wallSliding")));
            // Jumping away from the wall leaps.
            g.Axis("Horizontal", -(int)Kit.Get(squirrel, "wallDirX"));
            g.Tap(KeyCode.Space);
            Assert.True(g.Saw("Wallleap"));
            // On the right trunk too, with no stick input it drops off.
            g.Teleport(X0 + 103.5f, 6f);
            g.Axis("Horizontal", 1f);
            g.Step();
            Assert.True(StepUntil(g, 90, () => (bool)Kit.Get(squirrel, "wallSliding")));
            g.Axis("Horizontal", 0f);
            g.Step(2);
            g.Mark();
            g.Tap(KeyCode.Space);
            Assert.True(g.Saw("WallOff"));

            // The nut: thrown at the enemy squirrel in range, its event launches it and it hits.
            var enemy = TestGame.Named("EnemySquirrel").GetComponent<EnemySquirrel>();
            StandAt(g, enemy.transform.position.x - 5f);
            g.Mark();
            g.Tap(KeyCode.Mouse0);
            Assert.True(g.Saw("EnemySquirrel"), "aimed at the enemy");
            Assert.True(StepUntil(g, 60, () => enemy.currentHealthPoints < enemy.maxHealthPoints));

            // A second press just after a jump does not jump again in the air.
            StandAt(g, X0 + 112f);
            g.Tap(KeyCode.Space);
            g.Step();
            g.Hold(KeyCode.Space);
            g.Step(2);
            g.Release(KeyCode.Space);
            Assert.True(Velocity(squirrel).y < (float)Kit.Get(squirrel, "minJumpVelocity"));
        }

        [Fact]
        public void Bird_HopsTakesOffChargedFliesFlapsAndLands()
        {
            using var g = new TestGame();
            Park(g);
            // The friendly bird comes down to the hero's point; he switches on the ground.
            var friendly = Of("FriendlyBird");
            StandAt(g, X0 + 175f);
            Assert.True(StepUntil(g, 300, () => Vector2.Distance(friendly.position, g.Position) < 1.8f));
            Learn<Bird>(g);
            g.Step(2);
            g.Tap(KeyCode.E);
            var bird = Assert.IsType<Bird>(g.Player.currentAnimal);
            var controller = bird.GetComponent<Controller2D>();
            Assert.False((bool)Kit.Get(bird, "fly"));
            StandAt(g, X0 + 185f);

            // A short press hops.
            g.Mark();
            g.Tap(KeyCode.Joystick1Button0);
            g.Step(2);
            Assert.True(g.Saw("jump"));
            Assert.False((bool)Kit.Get(bird, "fly"));
            Assert.True(StepUntil(g, 60, () => controller.collisions.below));

            // A held press charges the take-off; up-left it flies.
            g.Axis("Horizontal", -1f);
            g.Axis("Vertical", 1f);
            g.Hold(KeyCode.Joystick1Button0);
            g.Seconds(0.6f);
            g.Release(KeyCode.Joystick1Button0);
            g.Step(3);
            Assert.True((bool)Kit.Get(bird, "fly"));
            Assert.Equal(bird.groundDashSpeedMax * 0.6f, bird.flySpeed, 0);
            g.Step(10);
            Assert.True(g.Position.y > 1.5f && Velocity(bird).x < 0f, "flying up-left");
            float climbing = bird.flySpeed;
            g.Step(10);
            Assert.True(bird.flySpeed < climbing, "climbing slows it");

            // A flap boosts it.
            float before = bird.flySpeed;
            g.Mark();
            g.Tap(KeyCode.Joystick1Button0);
            Assert.True(bird.flySpeed > before);
            Assert.True(g.Saw("trigger Dash"));

            // Steering down it speeds up and lands on the floor.
            g.Axis("Horizontal", 0f);
            g.Axis("Vertical", -1f);
            Assert.True(StepUntil(g, 240, () => !(bool)Kit.Get(bird, "fly")));
            g.Axis("Vertical", 0f);
            Assert.True(controller.collisions.below);

            // Held over the pit's edge and let go in the air, the press is gone: down there the
            // next press charges again.
            StandAt(g, X0 + 33f);
            g.Axis("Horizontal", 1f);
            Assert.True(StepUntil(g, 120, () => g.Position.x > X0 + 35.8f));
            g.Hold(KeyCode.Joystick1Button0);
            Assert.True(StepUntil(g, 30, () => !controller.collisions.below));
            g.Release(KeyCode.Joystick1Button0);
            g.Axis("Horizontal", 0f);
            Assert.True(StepUntil(g, 60, () => controller.collisions.below));
            g.Mark();
            g.Hold(KeyCode.Joystick1Button0);
            g.Step(5);
            Assert.False(g.Saw("jump"));
            g.Release(KeyCode.Joystick1Button0);
        }
    }
}
