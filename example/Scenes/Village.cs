/*
 * Lays out area 1: floor, shed, checkpoint, two quests chained through their reward events, the
 * elder who holds them, the items that advance them, and a test corner far above. The quests are
 * made before the elder and the items because both take references to them. The quest and reward
 * managers are looked up once and captured by the listeners. The Item helper serves the quest
 * items and the corner's stone, and the corner stays inactive until that stone is touched.
 */
using TMPro;
using UnityEngine;

namespace Example.Scenes
{
    // The village: the elder who talks and hands out two quests, their items, and a test corner up in
    // the air with the animation rig and the teeest probe, switched on by touching its stone.
    public static class Village
    {
        /// <summary>
        /// Area index; it gives X0 through World.AreaStart, and World.Zone gets 0 and 2, the
        /// indices beside it.
        /// </summary>
        const int Area = 1;
        static readonly float X0 = World.AreaStart(Area);

        public static void Build()
        {
            World.Zone(Area, new[] { 0, 2 }, "Village");
            // The floor: its top is y = 0 over the whole area.
            Kit.Block("VillageFloor", X0 + World.AreaWidth / 2f, -5f, World.AreaWidth, 10f);
            // The shed is centred 1 up and 2 high, so it spans y 0 to 2 and x X0 + 116 to X0 +
            // 124; the ring placed later at y 2.5 sits on its roof above its centre.
            Kit.Block("Shed", X0 + 120f, 1f, 8f, 2f);
            // In the middle, where the hero passes on his way through: he respawns in the loaded world.
            Kit.CheckPoint("VillageCheckPoint", X0 + 100f, 1f);

            // The sparkle is made once under the prefab holder and handed to every quest item; the
            // test stone gets null.
            var prefabs = Kit.PrefabHolder();
            var sparkle = Kit.Effect(prefabs, "Sparkle", 0.5f);
            // Both managers are looked up here at build time, and the lambdas below hold these
            // instances.
            var questManager = Kit.Find<QuestManager>();
            var rewards = Kit.Find<RewardManager>();

            // Quests: the herb quest starts when the hero walks up to the healer's hut (the zone's
            // "Action" clip calls StartQuest); its reward starts the ring quest, whose reward is the
            // ring badge, and the swift badge when it is done in time.
            var herbQuestGo = Kit.Obj("HerbQuest", X0 + 60f, 2f, null, Layers.Trigger);
            // A 4 by 4 box around (X0 + 60, 2) on the Trigger layer, with the animator and
            // PerformAction alongside the quest on the same object.
            Kit.Box(herbQuestGo, 4f, 4f, true);
            Kit.Animator(herbQuestGo, ("Action", 0f, "StartQuest"));
            Kit.Add<PerformAction>(herbQuestGo);
            var herbQuest = Kit.Add<Quest>(herbQuestGo);
            herbQuest.title = "Medical Herb";
            herbQuest.questIcon = new Sprite("HerbIcon");
            herbQuest.addDescription = "Bring the medical herb from behind the well to Rowan.";
            herbQuest.updateDescription = "You found the herb. Take it to Rowan.";
            herbQuest.completedDescription = "The healer will soon be well again.";
            // Each Lines call takes the spoken lines first and the ending lines second.
            herbQuest.getQuestDialog = Lines(Dialog.DialogType.Quest,
                new[] { "Our healer is sick with fever.", "Bring me the medical herb from behind the well." },
                new[] { "The herb grows behind the old well." });
            herbQuest.fullfillQuestDialog = Lines(Dialog.DialogType.Quest,
                new[] { "You found the herb!", "The healer will be well soon." }, new[] { "Thank you, friend." });
            // Once the quest is fulfilled, the dialog type is NoneStackable instead of Quest.
            herbQuest.dialogAfterQuestFullFilled = Lines(Dialog.DialogType.NoneStackable,
                new[] { "The healer sends her thanks." }, new[] { "She is brewing tea again." });

            // Has no trigger box or animator of its own; it sits above the shed at y = 4, and the
            // herb quest's reward listener starts it.
            var ringQuest = Kit.Add<Quest>(Kit.Obj("RingQuest", X0 + 120f, 4f));
            ringQuest.title = "Lost Ring";
            ringQuest.questIcon = new Sprite("RingIcon");
            ringQuest.addDescription = "Find Rowan's ring on the shed roof before sunset.";
            ringQuest.updateDescription = "You found the ring. Hurry back to Rowan.";
            ringQuest.completedDescription = "Rowan has his ring back.";
            ringQuest.getQuestDialog = Lines(Dialog.DialogType.Quest,
                new[] { "I lost my ring up on the shed roof.", "Bring it back soon and you will be rewarded." },
                new[] { "Look up on the shed roof." });
            ringQuest.fullfillQuestDialog = Lines(Dialog.DialogType.Quest,
                new[] { "My ring! And so quickly." }, new[] { "Take this as thanks." });
            ringQuest.dialogAfterQuestFullFilled = Lines(Dialog.DialogType.NoneStackable,
                new[] { "I will never take it off again." }, new[] { "Safe travels." });

            // The herb reward gives the herb reward and starts the ring quest; the ring reward
            // adds both the ring reward and TimeReward.
            herbQuest.questReward.AddListener(rewards.MedicalHerbReward);
            herbQuest.questReward.AddListener(ringQuest.StartQuest);
            ringQuest.questReward.AddListener(rewards.LostRingReward);
            ringQuest.questReward.AddListener(rewards.TimeReward);

            // The elder.
            var elder = Kit.Obj("Rowan", X0 + 30f, 1.5f, null, Layers.Interactable);
            Kit.Box(elder, 2f, 3f, true);
            var npc = Kit.Add<TalkingNPC>(elder);
            npc.npcName = "Rowan";
            // Two dialog states: a Stackable greeting and a HighPriority reply about the wolf fur.
            npc.dialogStates = new[]
            {
                Lines(Dialog.DialogType.Stackable,
                    new[] { "Welcome to Oakvale, traveller.", "I am Rowan, the elder here." },
                    new[] { "Mind the wolves in the forest." }),
                Lines(Dialog.DialogType.HighPriority,
                    new[] { "Wolf fur, this close to the village?", "I will tell the hunters at once." },
                    new[] { "Keep your sword close." })
            };
            // He stands at his house, or at the well when the hero is there.
            npc.npcPositions = new[]
            {
                Kit.Obj("RowanHome", X0 + 30f, 1.5f).transform,
                Kit.Obj("RowanWell", X0 + 90f, 1.5f).transform
            };
            // RowanHome and RowanWell are 60 apart, against a teleportationRange of 5.
            npc.teleportationRange = 5f;
            npc.whatIsPlayer = Layers.Mask(Layers.Player);
            // The prompt is a child 2.5 above the elder, reading Talk at alpha 0, so it starts
            // invisible.
            npc.interactText = Kit.Add<TextMeshProUGUI>(Kit.Obj("TalkPrompt", 0f, 2.5f, elder.transform));
            npc.interactText.text = "Talk";
            npc.interactText.color = new Color(1f, 1f, 1f, 0f);
            // Both quests go into the elder's questList, herb first.
            npc.questList.Add(herbQuest);
            npc.questList.Add(ringQuest);
            npc.speakSound = new AK.Wwise.Event("Play_Speak");

            // The quest items, and wolf fur that gives the elder news.
            var herb = Item("MedicalHerb", X0 + 100f, 0.5f, sparkle);
            herb.quest = herbQuest;
            herb.interaction.AddListener(() => questManager.UpdateQuest(herbQuest));
            var ring = Item("Ring", X0 + 120f, 2.5f, sparkle);
            ring.quest = ringQuest;
            ring.interaction.AddListener(() => questManager.UpdateQuest(ringQuest));
            // The fur has no quest set; its listener calls AddDialog on the elder with 2.
            var fur = Item("WolfFur", X0 + 180f, 0.5f, sparkle);
            fur.interaction.AddListener(() => npc.AddDialog(2));

            BuildTestCorner(prefabs);
        }

        /// <summary>
        /// Packs one dialog record: its type, its spoken lines and its ending lines.
        /// </summary>
        static Dialog Lines(Dialog.DialogType type, string[] dialog, string[] ending) =>
            new Dialog { dialogType = type, dialog = dialog, dialogEnding = ending };

        /// <summary>
        /// Builds an Interactables on a root made without a layer argument, with a child graphic
        /// transform, a 1.5 ineractionRange against the Player mask, and the given effect, which
        /// may be null.
        /// </summary>
        static Interactables Item(string name, float x, float y, ParticleSystem effect)
        {
            var go = Kit.Obj(name, x, y);
            var item = Kit.Add<Interactables>(go);
            item.whatIsPlayer = Layers.Mask(Layers.Player);
            item.ineractionRange = 1.5f;
            item.graphicTransform = Kit.Obj(name + "Graphic", 0f, 0f, go.transform).transform;
            item.interactableEffect = effect;
            return item;
        }

        // High above the village: a platform whose stone switches on the animation rig (AnimationTesting
        // with its spear prop and nuts) and the teeest probe on it, with a training dummy to probe.
        static void BuildTestCorner(Transform prefabs)
        {
            // The corner's origin is (X0 + 150, 30); the floor is 30 wide centred at x + 10, so it
            // runs from x - 5 to x + 25 with its top at y = 30.
            float x = X0 + 150f, y = 30f;
            Kit.Block("TestCornerFloor", x + 10f, y - 0.5f, 30f, 1f);
            // Everything parented to the corner is inactive along with it until the stone's
            // listener activates it.
            var corner = Kit.Obj("TestCorner", x, y);
            corner.SetActive(false);
            // The stone is not under the corner and stands on the floor 4 left of its origin, so
            // it stays usable while the corner is off.
            var stone = Item("TestCornerStone", x - 4f, y + 0.5f, null);
            stone.interaction.AddListener(() => corner.SetActive(true));

            // The nut template lives under the prefab holder, falls with gravityScale 3 and has a
            // 2-second timeUntilSelfDestruction.
            var nut = Kit.Obj("Nut", 0f, 0f, prefabs);
            nut.AddComponent<Rigidbody2D>().gravityScale = 3f;
            Kit.Add<DestroySelf>(nut).timeUntilSelfDestruction = 2f;

            // The rig sits at (10, 1) under the corner; its animator carries the Flip event, and
            // its Rigidbody2D is kinematic.
            var rig = Kit.Obj("AnimationRig", 10f, 1f, corner.transform);
            var rigAnimator = Kit.Animator(rig, ("Flip", 0f, "Flip"));
            rig.AddComponent<Rigidbody2D>().isKinematic = true;
            // mainChar is set, and only mainCharRoot stays active; the five animal roots are
            // switched off after they are made.
            var testing = Kit.Add<AnimationTesting>(rig);
            testing.mainChar = true;
            testing.mainCharRoot = Kit.Obj("MainCharRoot", 0f, 0f, rig.transform);
            testing.mainCharSpeed = 10f;
            testing.mainCharAnimationBuffer = 0.1f;
            testing.mainCharTimeInMidAir = 0.2f;
            testing.mainCharJumpForce = 15f;
            testing.timeBeforeJump = 0.1f;
            testing.HealingBurst = Kit.Obj("HealingBurst", 0f, 0f, rig.transform).AddComponent<ParticleSystem>();
            testing.HealingCharacter = Kit.Obj("HealingCharacter", 0f, 0f, rig.transform).AddComponent<ParticleSystem>();
            // The spear is a child of the corner, not the rig, with speed 30, and starts inactive.
            var spear = Kit.Obj("Spear", 0f, 0f, corner.transform);
            Kit.Add<Spear>(spear).speed = 30f;
            spear.SetActive(false);
            testing.spear = spear;
            testing.moleRoot = Kit.Obj("MoleRoot", 0f, 0f, rig.transform);
            testing.moleTurn = Kit.Obj("MoleTurn", 0f, 0f, testing.moleRoot.transform);
            testing.fishRoot = Kit.Obj("FishRoot", 0f, 0f, rig.transform);
            testing.fishTurn = Kit.Obj("FishTurn", 0f, 0f, testing.fishRoot.transform);
            testing.foxRoot = Kit.Obj("FoxRoot", 0f, 0f, rig.transform);
            testing.foxTimeInMidAir = 0.2f;
            testing.foxAnimationBuffer = 0.1f;
            testing.squirrelRoot = Kit.Obj("SquirrelRoot", 0f, 0f, rig.transform);
            testing.squirrelJumpForce = 20f;
            testing.squirrelTimeInMidAir = 0.2f;
            testing.squirrelAnimationBuffer = 0.1f;
            testing.wallSlidingSpeed = 2f;
            testing.Nut = nut;
            testing.owlRoot = Kit.Obj("OwlRoot", 0f, 0f, rig.transform);
            testing.whatIsGround = Layers.Mask(Layers.Ground);
            testing.timeBeforIdleInterrupt = 3f;
            foreach (var root in new[] { testing.moleRoot, testing.fishRoot, testing.foxRoot, testing.squirrelRoot, testing.owlRoot })
                root.SetActive(false);
            // The squirrel's attack clips throw its nuts.
            EngineHost.AddAnimationEvent(rigAnimator, "Attack", 0.2f, "ThrowNut", testing.squirrelRoot);
            // Uses the same 0.2 time on the Attack_Down clip, calling ThrowNutBack with
            // squirrelRoot again as the receiver.
            EngineHost.AddAnimationEvent(rigAnimator, "Attack_Down", 0.2f, "ThrowNutBack", testing.squirrelRoot);

            // The teeest component goes on the same rig with a 4 by 4 damage box at the rig's
            // transform; whatIsDamage and enemyMask are both the Enemy layer.
            var probe = Kit.Add<teeest>(rig);
            probe.checkDamagePosition = rig.transform;
            probe.checkDamageBoxSize = new Vector2(4f, 4f);
            probe.whatIsDamage = Layers.Mask(Layers.Enemy);
            probe.slowMo = true;
            probe.atmo = new AK.Wwise.Bank("TestAmbience");
            probe.atmoEvent = new AK.Wwise.Event("Play_TestAmbience");
            probe.currentAtmo = new AK.Wwise.Switch("Village");
            probe.enemyMask = Layers.Mask(Layers.Enemy);
            probe.attackSize = new Vector2(4f, 4f);

            // The dummy is on the Enemy layer, which the probe's masks select, and is parented to
            // the corner, so it appears only with it.
            Kit.Block("TrainingDummy", 17f, 1f, 1f, 2f, Layers.Enemy, parent: corner.transform);
        }
    }
}
