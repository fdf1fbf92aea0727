using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    // What the game scene's canvas holds, for the hero and the areas to wire to.
    public class GameUI
    {
        public Image healthBar;
        public TextMeshProUGUI potionText;
        public Animator healthBarAnimator;
        public Transform canvas;
        // The form UI that each teacher shows, by form name (Fox, Mole, Squirrel, Fish, Owl).
        public readonly Dictionary<string, GameObject> animalUI = new Dictionary<string, GameObject>();
        public Image[] dashFlaps;
    }

    public static class Game
    {
        public static GameUI UI { get; private set; }

        public static void Build()
        {
            var ui = UI = new GameUI();
            var canvas = Kit.Obj("Canvas", 0f, 0f);
            ui.canvas = canvas.transform;

            ui.healthBar = Kit.Add<Image>(Kit.Obj("HealthBar", 0f, 0f, canvas.transform));
            ui.healthBarAnimator = Kit.Animator(ui.healthBar.gameObject);
            ui.potionText = Kit.Add<TextMeshProUGUI>(Kit.Obj("PotionCount", 0f, 0f, canvas.transform));
            foreach (var form in new[] { "Fox", "Mole", "Squirrel", "Fish", "Owl" })
            {
                var formUI = Kit.Obj(form + "UI", 0f, 0f, canvas.transform);
                formUI.SetActive(false);
                ui.animalUI[form] = formUI;
            }
            ui.dashFlaps = new Image[3];
            for (int i = 0; i < 3; i++) ui.dashFlaps[i] = Kit.Add<Image>(Kit.Obj("DashFlap" + i, 0f, 0f, canvas.transform));

            // Dialog box.
            var dialogManager = Kit.Add<DialogManager>(Kit.Obj("DialogManager", 0f, 0f));
            var textBox = Kit.Obj("DialogBox", 0f, 0f, canvas.transform);
            dialogManager.textBox = textBox;
            dialogManager.nameText = Kit.Add<TextMeshProUGUI>(Kit.Obj("DialogName", 0f, 0f, textBox.transform));
            dialogManager.dialogTextBox = Kit.Add<TextMeshProUGUI>(Kit.Obj("DialogText", 0f, 0f, textBox.transform));
            textBox.SetActive(false);

            // Quest banner.
            var questInfo = Kit.Obj("QuestInfo", 0f, 0f, canvas.transform);
            questInfo.SetActive(false);
            var questManager = Kit.Add<QuestManager>(Kit.Obj("QuestManager", 0f, 0f));
            questManager.questInfo = questInfo;
            questManager.questUI = new QuestManager.QuestUI
            {
                questName = Kit.Add<TextMeshProUGUI>(Kit.Obj("QuestName", 0f, 0f, questInfo.transform)),
                questDescription = Kit.Add<TextMeshProUGUI>(Kit.Obj("QuestDescription", 0f, 0f, questInfo.transform)),
                questState = Kit.Add<TextMeshProUGUI>(Kit.Obj("QuestState", 0f, 0f, questInfo.transform)),
                questImage = Kit.Add<Image>(Kit.Obj("QuestImage", 0f, 0f, questInfo.transform)),
                questImageFrame = Kit.Add<Image>(Kit.Obj("QuestImageFrame", 0f, 0f, questInfo.transform)),
                questAnimator = Kit.Animator(Kit.Obj("QuestBanner", 0f, 0f, questInfo.transform))
            };

            // Rewards: a badge on the canvas for each that the quests give, and a popup their events play.
            var rewards = Kit.Add<RewardManager>(Kit.Obj("RewardManager", 0f, 0f));
            var rewardPopup = Kit.Animator(Kit.Obj("RewardPopup", 0f, 0f, canvas.transform));
            var herbBadge = Kit.Obj("HerbBadge", 0f, 0f, canvas.transform);
            herbBadge.SetActive(false);
            rewards.herbRewards = new[] { herbBadge };
            rewards.herbReward.AddListener(() => rewardPopup.SetTrigger("Show"));
            var ringBadge = Kit.Obj("RingBadge", 0f, 0f, canvas.transform);
            ringBadge.SetActive(false);
            rewards.lostRingRewards = new[] { ringBadge };
            rewards.ringReward.AddListener(() => rewardPopup.SetTrigger("Show"));
            var swiftBadge = Kit.Obj("SwiftBadge", 0f, 0f, canvas.transform);
            swiftBadge.SetActive(false);
            rewards.timeRewards = new[] { swiftBadge };
            rewards.timeReward.AddListener(() => rewardPopup.SetTrigger("Show"));
            rewards.timeInMinutes = 15f;

            var save = Kit.Add<SaveGameManager>(Kit.Obj("SaveGameManager", 0f, 0f));
            save.testVarText = Kit.Add<TextMeshProUGUI>(Kit.Obj("SaveText", 0f, 0f, canvas.transform));

            var scenes = Kit.Add<ManageScenes>(Kit.Obj("ManageScenes", 0f, 0f));
            Kit.Set(scenes, "currentScene", 0);
            Kit.Set(scenes, "currentNearbyScenes", new[] { 1 });
            Kit.Set(scenes, "atmo", new AK.Wwise.Bank("Ambience"));
            Kit.Set(scenes, "atmoEvent", new AK.Wwise.Event("Play_Ambience"));
            Kit.Set(scenes, "updateEvent", new AK.Wwise.Event("Update_Ambience"));
            Kit.Set(scenes, "currentAtmo", new AK.Wwise.Switch("Meadow"));

            Hero.Build(ui);
        }
    }
}
