/*
 * Checks the menu, the save slots, scene streaming, audio logging and the second area's dialog,
 * quests and test corner through TestGame, mostly by clicking handlers with Host.Click, reading UI
 * text and scene load flags, and matching log lines after Mark. Positions are offsets from X0, the
 * area's west end, and Elder is where the hero stands to talk to the elder. Talk plays a whole
 * conversation by waiting for each line to finish typing before advancing, so a conversation
 * compares as a list of strings. Quest and dialog tests depend on the order of their talks, since
 * each talk moves that state on.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using Example.Scenes;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class VillageTests
    {
        const float X0 = 200f;
        const float Elder = X0 + 29f;

        static string SlotText(int slot) => Named("Slot" + slot + "Text").GetComponent<TextMeshProUGUI>().text;
        static string SaveText => Named("SaveText").GetComponent<TextMeshProUGUI>().text;
        static DialogManager Dialogs => Find<DialogManager>();
        static string QuestState => Find<QuestManager>().questUI.questState.text;
        static Quest Quest(string name) => Named(name).GetComponent<Quest>();

        // Stands the hero at x on the village floor.
        static void Stand(TestGame g, float x)
        {
            g.Teleport(x, 1f);
            g.Step(20);
        }

        // Talks to whoever is near and advances through the whole conversation; returns its lines.
        static List<string> Talk(TestGame g)
        {
            var lines = new List<string>();
            g.Tap(KeyCode.Joystick1Button3);
            // The guard stops the loop after 20 lines, so a conversation that never closes still
            // ends.
            for (int guard = 0; Dialogs.textBox.activeSelf && guard < 20; guard++)
            {
                // Waits up to 120 frames for the dialog's canTypeText flag to turn true, which the
                // test treats as the line being fully typed.
                for (int i = 0; i < 120 && !(bool)Kit.Get(Dialogs, "canTypeText"); i++) g.Step();
                lines.Add(Dialogs.dialogTextBox.text);
                // JoystickButton2 advances to the next line. The loop ends once the text box
                // closes.
                g.Tap(KeyCode.JoystickButton2);
            }
            return lines;
        }

        // Job 1.
        [Fact]
        public void MenuSlotsReadTheSaveFilesPlayLoadsTheGameAndClearDeletes()
        {
            using var g = new TestGame(play: false);
            // The file is written before the first frame, so the menu reads slot 2 as an existing
            // game.
            File.WriteAllText(Path.Combine(g.DataPath, "SaveGame2.sav"), "{\"TestVar\": 3}");
            g.Step();
            Assert.Equal(new[] { "New Game", "Game exists", "New Game" }, new[] { SlotText(1), SlotText(2), SlotText(3) });

            // Clearing slot 2 must delete its file and reset the label.
            Host.Click("MainMenuManager.OnClearWorld", 2);
            g.Step();
            Assert.False(File.Exists(Path.Combine(g.DataPath, "SaveGame2.sav")));
            Assert.Equal("New Game", SlotText(2));

            Host.Click("MainMenuManager.OnPlayWorld", 3);
            g.Step(2);
            // Playing slot 3 loads scene 8, leaves scene 9 unloaded, and records 3 as the current
            // slot.
            Assert.True(Loaded(8));
            Assert.False(Loaded(9));
            Assert.Equal(3, SaveGameManager.saveGameIndex);
        }

        // Job 2.
        [Fact]
        public void SavedValueComesBackInItsSlotOnly()
        {
            using var g = new TestGame();
            // Two clicks add 5 and 2, giving 7.
            Host.Click("SaveGameManager.TestVar", 5);
            Host.Click("SaveGameManager.TestVar", 2);
            g.Step();
            Assert.Equal("7", SaveText);

            Host.Click("SaveGameManager.GoToMainMenu", null);
            g.Step(2);
            Assert.True(Loaded(9));
            // Going to the menu writes 7 into slot 1's file. Slot 2 still shows as new.
            Assert.Equal(7, (int)JObject.Parse(File.ReadAllText(Path.Combine(g.DataPath, "SaveGame1.sav")))["TestVar"]);
            Assert.Equal("Game exists", SlotText(1));
            Assert.Equal("New Game", SlotText(2));

            Host.Click("MainMenuManager.OnPlayWorld", 1);
            g.Step(3);
            Assert.Equal("7", SaveText);

            Host.Click("SaveGameManager.GoToMainMenu", null);
            g.Step(2);
            Host.Click("MainMenuManager.OnPlayWorld", 2);
            g.Step(3);
            // Slot 2 starts fresh at 0, so the value stays in slot 1 only.
            Assert.Equal("0", SaveText);
        }

        // Job 3.
        [Fact]
        public void EnteringTheVillageStreamsItsNeighboursAndSwitchesTheAmbience()
        {
            using var g = new TestGame();
            Assert.True(Loaded(0) && Loaded(1) && !Loaded(2));
            g.Mark();
            g.Teleport(X0 + 50f, 1f);
            g.Step(2);
            // Entering the village loads scene 2. The filtered log must match the expected
            // sequence exactly and in order.
            Assert.True(Loaded(0) && Loaded(1) && Loaded(2));
            Assert.Equal(new[] { "load 2", "wwise: switch Village on ManageScenes", "wwise: post Update_Ambience on ManageScenes",
                "wwise: post Play_Ambience on ManageScenes", "Village" },
                g.Logged.Where(l => l.StartsWith("load") || l.StartsWith("unload") || l.EndsWith("on ManageScenes") || l == "Village"));

            // Staying in the zone calls again every frame, which changes nothing.
            g.Mark();
            g.Step(30);
            // Lines starting with "scene" are also excluded, along with the ambience calls.
            Assert.DoesNotContain(g.Logged, l => l.StartsWith("scene") || l.EndsWith("on ManageScenes"));
        }

        [Fact]
        public void LeavingForTheForestUnloadsTheMeadowAndComingBackSwapsAgain()
        {
            using var g = new TestGame();
            g.Teleport(X0 + 50f, 1f);
            g.Step(2);
            g.Teleport(X0 + 250f, 1f);
            g.Step(2);
            // Deep in the Forest, the first area (scene 0) is unloaded and its Level0 object is
            // gone.
            Assert.True(!Loaded(0) && Loaded(1) && Loaded(2) && Loaded(3));
            Assert.Null(Named("Level0"));

            g.Mark();
            g.Teleport(X0 + 50f, 1f);
            g.Step(2);
            Assert.True(Loaded(0) && Loaded(1) && Loaded(2) && !Loaded(3));
            // Coming back unloads scene 3 and reloads scene 0, but not scene 2, which stayed
            // loaded. Exactly one elder object exists afterwards.
            Assert.Contains("unload 3", g.Logged);
            Assert.Contains("load 0", g.Logged);
            Assert.DoesNotContain("load 2", g.Logged);
            Assert.Single(EngineHost.Objects, o => o.name == "Rowan");

            // To the Forest and at once back, while the Meadow still unloads: it loads again.
            g.Teleport(X0 + 250f, 1f);
            g.Step();
            g.Teleport(X0 + 50f, 1f);
            g.Step(3);
            Assert.True(Loaded(0) && Loaded(1) && Loaded(2) && !Loaded(3));
            // After the quick return, exactly one Level0 exists, so the reload does not duplicate
            // it.
            Assert.Single(EngineHost.Objects, o => o.name == "Level0");
        }

        // Job 4.
        [Fact]
        public void SceneTransitionsPlayAmbienceDarkenSwitchAndQuit()
        {
            using var g = new TestGame(play: false);
            g.Mark();
            g.Step();
            // On the first menu frame, the ambience bank loads and the menu ambience switch and
            // post follow, in this order.
            Assert.Equal(new[] { "wwise: load bank Ambience", "wwise: switch Menu on SceneTransitions", "wwise: post Play_MenuAmbience on SceneTransitions" },
                g.Logged.Where(l => l.Contains("on SceneTransitions") || l.Contains("bank Ambience")));

            Host.Click("SceneTransitions.ActivateBlackScreen", null);
            // ActivateBlackScreen sets the animator's On flag at once, with no frame stepped.
            Assert.True(Named("SceneTransitions").GetComponent<Animator>().GetBool("On"));

            Host.Click("SceneTransitions.SwitchScene", 8);
            g.Step(2);
            Assert.True(Loaded(8) && !Loaded(9));

            // Scene 9 is loaded again before quitting. ExitGame must request the quit and log
            // exactly the quit line and the ambience stop.
            Host.Execute("load 9", _ => { });
            g.Step();
            g.Mark();
            Host.Click("SceneTransitions.ExitGame", null);
            Assert.True(EngineHost.QuitRequested);
            Assert.Equal(new[] { "Application.Quit", "wwise: stop Play_MenuAmbience on SceneTransitions" }, g.Logged);
        }

        // Job 5.
        [Fact]
        public void AudioTestLoadsItsBankAndTheMouseButtonPostsTheTestEvent()
        {
            using var g = new TestGame(play: false);
            // The SFX bank is already loaded by the end of the constructor.
            Assert.Contains(EngineHost.Log, l => l.text == "wwise: load bank SFX");
            g.Mark();
            g.Step(3);
            Assert.False(g.Saw("Play_Test"));
            g.Tap(KeyCode.Mouse0);
            // Only a press of the left mouse button posts Play_Test, and exactly once.
            Assert.Equal(new[] { "wwise: post Play_Test on AudioManager" }, g.Logged.Where(l => l.Contains("Play_Test")));
        }

        // Job 34.
        [Fact]
        public void TheElderTalksLineByLineWhileTheHeroIsFrozen()
        {
            using var g = new TestGame();
            Stand(g, Elder);
            g.Tap(KeyCode.Joystick1Button3);
            Assert.True(Dialogs.textBox.activeSelf);
            Assert.Equal("Rowan", Dialogs.nameText.text);
            // During the talk the hero cannot move. Sixty frames of right input must leave x
            // unchanged to two places.
            Assert.False(Find<Player>().canMove);
            float x = g.Position.x;
            g.Axis("Horizontal", 1f);
            g.Step(60);
            g.Axis("Horizontal", 0f);
            Assert.Equal(x, g.Position.x, 2);
            Assert.Equal("Welcome to Oakvale, traveller.", Dialogs.dialogTextBox.text);

            // The rest of this conversation: the second line, then the ending.
            g.Tap(KeyCode.JoystickButton0);
            g.Step(60);
            Assert.Equal("I am Rowan, the elder here.", Dialogs.dialogTextBox.text);
            g.Tap(KeyCode.JoystickButton2);
            g.Step(60);
            Assert.Equal("Mind the wolves in the forest.", Dialogs.dialogTextBox.text);
            g.Tap(KeyCode.JoystickButton2);
            // The tap after the last line closes the box and frees the hero.
            Assert.False(Dialogs.textBox.activeSelf);
            Assert.True(Find<Player>().canMove);

            // A second visit gives only the ending.
            Assert.Equal(new[] { "Mind the wolves in the forest." }, Talk(g));

            // Empty lines are typed at once, and the talk still goes on and closes.
            Named("Rowan").GetComponent<TalkingNPC>().dialogStates[0].dialogEnding = new[] { "", "Mind the wolves in the forest.", "" };
            Assert.Equal(new[] { "", "Mind the wolves in the forest.", "" }, Talk(g));
            Assert.True(Find<Player>().canMove);
        }

        [Fact]
        public void APressBeforeTheLineIsTypedDoesNotSkipIt()
        {
            using var g = new TestGame();
            Stand(g, Elder);
            g.Tap(KeyCode.Joystick1Button3);
            // The press comes 3 frames after the talk opens, while the first line is still typing.
            g.Step(3);
            g.Tap(KeyCode.JoystickButton2);
            g.Step(60);
            // Sixty frames later the first line is still shown, so the early press was ignored.
            Assert.Equal("Welcome to Oakvale, traveller.", Dialogs.dialogTextBox.text);
        }

        [Fact]
        public void WolfFurQueuesAHighPriorityDialogThatComesBeforeTheGreeting()
        {
            using var g = new TestGame();
            // Standing at X0+180 picks up the fur, and its object is then gone.
            Stand(g, X0 + 180f);
            Assert.Null(Named("WolfFur"));
            Stand(g, Elder);
            // The fur dialog comes first, then the full greeting, and after that only the ending
            // line.
            Assert.Equal(new[] { "Wolf fur, this close to the village?", "I will tell the hunters at once.", "Keep your sword close." }, Talk(g));
            Assert.Equal(new[] { "Welcome to Oakvale, traveller.", "I am Rowan, the elder here.", "Mind the wolves in the forest." }, Talk(g));
            Assert.Equal(new[] { "Mind the wolves in the forest." }, Talk(g));
        }

        [Fact]
        public void TheElderStandsAtTheAnchorTheHeroIsNear()
        {
            using var g = new TestGame();
            // Near X0+92 the elder stands at X0+90, and he stays there at X0+70. Only at the Elder
            // spot does he stand at X0+30.
            Stand(g, X0 + 92f);
            Assert.Equal(X0 + 90f, Named("Rowan").transform.position.x, 2);
            Stand(g, X0 + 70f);
            Assert.Equal(X0 + 90f, Named("Rowan").transform.position.x, 2);
            Stand(g, Elder);
            Assert.Equal(X0 + 30f, Named("Rowan").transform.position.x, 2);
        }

        // Job 35.
        [Fact]
        public void TheHerbQuestIsHandedOutCollectedCompletedAndRewarded()
        {
            using var g = new TestGame();
            var herbQuest = Quest("HerbQuest");
            Stand(g, X0 + 60f);
            // Passing X0+60 starts the herb quest before any talk.
            Assert.True(herbQuest.questStarted);

            Stand(g, Elder);
            // This talk hands out the quest: the UI shows New Quest, the quest is active, and the
            // host state lists it.
            Assert.Equal(new[] { "Our healer is sick with fever.", "Bring me the medical herb from behind the well.", "The herb grows behind the old well." }, Talk(g));
            Assert.Equal("New Quest", QuestState);
            Assert.Contains(herbQuest, Find<QuestManager>().activeQuests);
            Assert.Contains("quest: New Quest: Medical Herb", Host.State());

            // The herb behind the well at X0+100 is picked up, and the quest UI updates.
            Stand(g, X0 + 100f);
            Assert.Equal("Update Quest", QuestState);
            Assert.Null(Named("MedicalHerb"));

            Stand(g, Elder);
            g.Mark();
            // Handing it in completes the quest, shows the badge and reward popup, and starts the
            // ring quest.
            Assert.Equal(new[] { "You found the herb!", "The healer will be well soon.", "Thank you, friend." }, Talk(g));
            Assert.Equal("Completed Quest", QuestState);
            Assert.True(Named("HerbBadge").activeSelf);
            Assert.True(g.Saw("animator RewardPopup: trigger Show"));
            Assert.True(Quest("RingQuest").questStarted);

            Assert.Equal(new[] { "I lost my ring up on the shed roof.", "Bring it back soon and you will be rewarded.", "Look up on the shed roof." }, Talk(g));
            Assert.Equal("New Quest", QuestState);
            Assert.Contains("Lost Ring", Find<QuestManager>().questUI.questName.text);

            // The ring, from the shed roof, brought back in time: both its rewards.
            g.Teleport(X0 + 120f, 3f);
            g.Step(20);
            Assert.Equal("Update Quest", QuestState);
            Stand(g, Elder);
            // Returned well within the limit, the ring earns both the ring badge and the swift
            // badge.
            Assert.Equal(new[] { "My ring! And so quickly.", "Take this as thanks." }, Talk(g));
            Assert.True(Named("RingBadge").activeSelf && Named("SwiftBadge").activeSelf);
        }

        [Fact]
        public void AQuestItemWaitsUntilTheQuestIsHandedOutAndRepeatTalksOnlyRemind()
        {
            using var g = new TestGame();
            Stand(g, X0 + 100f);
            // Before the quest is handed out, the herb stays in the world and the quest is not
            // fulfilled.
            Assert.NotNull(Named("MedicalHerb"));
            Assert.False(Quest("HerbQuest").questFullfilled);

            Stand(g, Elder);
            Talk(g);
            Stand(g, X0 + 60f);
            // Returning to X0+60 and talking again must not add a second copy of the quest. A
            // further talk repeats only the reminder.
            Stand(g, Elder);
            Talk(g);
            Assert.Equal(new[] { "The herb grows behind the old well." }, Talk(g));
            Assert.Single(Find<QuestManager>().activeQuests);
        }

        [Theory]
        [InlineData(15 * 60f, true)]
        [InlineData(15 * 60f + 1f, false)]
        public void TheRingRewardNeedsTheTimeLimit(float seconds, bool rewarded)
        {
            using var g = new TestGame();
            // The limit is 900 s and inclusive. 900 s earns the swift badge, and 901 s does not.
            g.Player.time = seconds;
            g.Mark();
            Find<QuestManager>().CompleteQuest(Quest("RingQuest"));
            Assert.True(Named("RingBadge").activeSelf);
            Assert.Equal(rewarded, Named("SwiftBadge").activeSelf);
            // Each badge awarded triggers one reward popup, so the count is 2 or 1.
            Assert.Equal(rewarded ? 2 : 1, g.Logged.Count(l => l == "animator RewardPopup: trigger Show"));
            Assert.Equal("Completed Quest", QuestState);
        }

        static AnimationTesting Rig(TestGame g)
        {
            // x X0+146 is 346, the stone spot, so the corner's rig is switched on here.
            g.Teleport(X0 + 146f, 31f);
            g.Step(5);
            return Named("AnimationRig").GetComponent<AnimationTesting>();
        }

        // Job 45.
        [Fact]
        public void TheAnimationRigSwitchesFormsAnimatesThrowsTheSpearAndNuts()
        {
            using var g = new TestGame();
            var rig = Rig(g);
            var animator = rig.GetComponent<Animator>();
            var spear = Named("Spear");

            g.Mark();
            // Keypad9 held shows the spear 10 units above the rig. After release it rises past 20.
            g.Hold(KeyCode.Keypad9);
            g.Step(2);
            Assert.True(spear.activeSelf && animator.GetBool("HoldingSpear"));
            Assert.Equal(rig.transform.position.y + 10f, spear.transform.position.y, 2);
            g.Release(KeyCode.Keypad9);
            g.Step(30);
            Assert.True(spear.transform.position.y > rig.transform.position.y + 20f);

            // An attack's trigger is used up, so looking up works again after it; only the
            // squirrel's attack clips throw nuts.
            g.Button("Fire3");
            Assert.False(animator.GetBool("Attack"));
            g.Hold(KeyCode.W);
            g.Step();
            Assert.True(animator.GetBool("LookUp"));
            g.Release(KeyCode.W);
            g.Step(20);
            Assert.Null(Named("Nut(Clone)"));

            // Alpha5 switches to the squirrel. Its attack spawns a nut to the left of the rig.
            g.Tap(KeyCode.Alpha5);
            Assert.True(Named("SquirrelRoot").activeSelf);
            Assert.False(Named("MainCharRoot").activeSelf);
            g.Button("Fire3");
            g.Step(20);
            Assert.True(g.Saw("animator AnimationRig: trigger Squirrel"));
            Assert.True(g.Saw("animator AnimationRig: trigger Attack"));
            var nut = Named("Nut(Clone)");
            Assert.NotNull(nut);
            Assert.True(nut.transform.position.x < rig.transform.position.x);

            // Alpha4 shows the fox root. Its Fire2 attack, after 2.5 s, spawns no nut.
            g.Tap(KeyCode.Alpha4);
            Assert.True(g.Saw("animator AnimationRig: trigger Wolve"));
            Assert.True(Named("FoxRoot").activeSelf && !Named("SquirrelRoot").activeSelf);
            g.Seconds(2.5f);
            g.Button("Fire2");
            g.Step(20);
            Assert.Null(Named("Nut(Clone)"));

            // The squirrel runs as far per second of game time in slow motion as at full speed.
            g.Tap(KeyCode.Alpha5);
            // Speed divides the distance moved in 6 frames by the game time that passed, so it
            // does not depend on the time scale.
            float Speed()
            {
                float x = rig.transform.position.x, t = Time.time;
                g.Step(6);
                return (rig.transform.position.x - x) / (Time.time - t);
            }
            g.Axis("Horizontal", 1f);
            g.Step(2);
            float full = Speed();
            g.Tap(KeyCode.JoystickButton3);
            float slow = Speed();
            g.Tap(KeyCode.JoystickButton3);
            g.Axis("Horizontal", 0f);
            // Full and slow-motion speeds must agree when rounded to whole units per second.
            Assert.Equal(full, slow, 0);
        }

        // Job 46.
        [Fact]
        public void TheProbeLoadsAmbienceLogsEnemiesAndTogglesSlowMotion()
        {
            using var g = new TestGame();
            g.Mark();
            // Arriving at the rig loads and plays the test ambience. The last enemy-probe line
            // reports no enemy.
            Rig(g);
            Assert.True(g.Saw("wwise: load bank TestAmbience"));
            Assert.True(g.Saw("wwise: post Play_TestAmbience on AnimationRig"));
            Assert.Equal("ThereIsNoEnemy -- Die", g.Logged.Last(l => l.StartsWith("ThereIs")));

            g.Axis("Horizontal", 1f);
            g.Step(50);
            g.Axis("Horizontal", 0f);
            g.Mark();
            g.Step();
            // After walking right for 50 frames, the very next frame reports an enemy.
            Assert.Contains("ThereIsAnEnemy -- Surprise", g.Logged);

            // JoystickButton3 toggles the time scale between 0.2 and 1.
            g.Tap(KeyCode.JoystickButton3);
            Assert.Equal(0.2f, Time.timeScale);
            g.Tap(KeyCode.JoystickButton3);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheTestCornerStaysOffUntilItsStoneIsTouched()
        {
            using var g = new TestGame();
            g.Mark();
            // Standing at X0+100 never reaches the stone at x 346, so the rig stays inactive and
            // the probe logs nothing.
            Stand(g, X0 + 100f);
            Assert.False(Named("AnimationRig").activeInHierarchy);
            Assert.False(g.Saw("ThereIs"));
        }
    }
}
