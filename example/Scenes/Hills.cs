using Cinemachine;
using TMPro;
using UnityEngine;

namespace Example.Scenes
{
    // Area 4, the world pieces, west to east: checkpoint, pickups, two teleporters, the bucket lift,
    // the swinging platform, hook points, a fixed-camera zone, an action trigger and a breakable wall.
    public static class Hills
    {
        const int Area = 4;
        static readonly float X0 = World.AreaStart(Area);

        public static void Build()
        {
            World.Zone(Area, new[] { 3 }, "Hills");
            // The floor: its top is y = 0 over the whole area; the world ends with a wall.
            Kit.Block("HillsFloor", X0 + World.AreaWidth / 2f, -5f, World.AreaWidth, 10f);
            Kit.Block("HillsEndWall", X0 + World.AreaWidth - 0.5f, 5f, 1f, 10f);

            var prefabs = Kit.PrefabHolder();
            var healthEffect = Kit.Effect(prefabs, "HealthEffect", 1f);
            var rockEffect = Kit.Effect(prefabs, "RockEffect", 1.5f);

            Kit.CheckPoint("HillsCheckPoint", X0 + 10f, 1.5f);
            Pickups(X0 + 20f, healthEffect);
            Teleporters(X0 + 45f);
            Bucket(X0 + 100f);
            Swing(X0 + 120f);
            HookPoints(X0 + 140f);
            CameraZone(X0 + 160f);
            ActionTrigger(X0 + 175f);
            Wall(X0 + 185f, rockEffect);
        }

        static void Pickups(float x, ParticleSystem healthEffect)
        {
            var potion = Kit.Add<HealPotion>(Kit.Obj("HealPotion", x, 0f));
            potion.whatIsPlayer = Layers.Mask(Layers.Player);
            potion.ineractionRange = 0.5f;
            potion.healthEffect = healthEffect;
            potion.graphicTransform = Kit.Obj("HealPotionGraphic", 0f, 1f, potion.transform).transform;

            var container = Kit.Add<HealthContainer>(Kit.Obj("HealthContainer", x + 6f, 0f));
            container.whatIsPlayer = Layers.Mask(Layers.Player);
            container.ineractionRange = 0.5f;
            container.healthEffect = healthEffect;
            container.graphicTransform = Kit.Obj("HealthContainerGraphic", 0f, 1f, container.transform).transform;

            var pickUp = Kit.Add<HealthPickUp>(Kit.Obj("HealthPickUp", x + 12f, 1.5f));
            pickUp.whatIsPlayer = Layers.Mask(Layers.Player);
            pickUp.knockBackForce = 4f;
            pickUp.flySpeed = 12f;
            pickUp.flyTorwardsPlayerTimer = 0.5f;
            pickUp.timeUntilFlying = 0.5f;
        }

        // One teleporter is used with the interact button, the other starts when the hero walks in;
        // the "Teleport" clip's event reaches TeleportationManager on the graphic.
        static void Teleporters(float x)
        {
            Teleporter(x, false, x + 30f);
            Teleporter(x + 10f, true, x + 40f);
        }

        static void Teleporter(float x, bool isTrigger, float destinationX)
        {
            string name = isTrigger ? "TriggerTeleporter" : "Teleporter";
            var go = Kit.Obj(name, x, 1f, null, Layers.Interactable);
            Kit.Box(go, 1.5f, 2f, true);
            var teleporter = Kit.Add<Teleporter>(go);
            teleporter.isTrigger = isTrigger;
            teleporter.triggerRange = 1f;
            teleporter.whatIsPlayer = Layers.Mask(Layers.Player);
            teleporter.destination = Kit.Obj(name + "Destination", destinationX, 1f).transform;
            var text = Kit.Obj(name + "Text", 0f, 2f, go.transform);
            Kit.Add<TextMeshProUGUI>(text).text = "Teleport";
            teleporter.text = text;

            var graphic = Kit.Obj(name + "Graphic", 0f, 0f, go.transform);
            teleporter.teleportAnimator = Kit.Animator(graphic, ("Teleport", 0.5f, "Teleport"));
            Kit.Add<TeleportationManager>(graphic).tp = teleporter;
        }

        // A bucket on a rope: it rises while the hero is in it and takes what stands in it along.
        static void Bucket(float x)
        {
            var go = Kit.Obj("Bucket", x, 0.25f, null, Layers.Through);
            go.transform.localScale = new Vector3(2f, 0.5f, 1f);
            Kit.Box(go, 1f, 1f);
            var controller = Kit.Add<Controller2D>(go);
            controller.collisionMask = Layers.Mask(Layers.Ground);
            var bucket = Kit.Add<Bucket>(go);
            bucket.upwardsSpeed = 3f;
            bucket.downwardsSpeed = 20f;
            bucket.whatIsPlayer = Layers.Mask(Layers.Player);
            bucket.goUpRange = new Vector2(2f, 3f);
            bucket.passengerMask = Layers.Mask(Layers.Player, Layers.Passenger);
            bucket.lineStart = Kit.Obj("BucketRopeTop", x, 12f).transform;
            bucket.lineEnd = Kit.Obj("BucketRopeEnd", 0f, 0.5f, go.transform).transform;
            bucket.lineRenderer = Kit.Add<LineRenderer>(go);
            bucket.lineRenderer.positionCount = 2;

            Kit.Block("BucketCrate", x + 0.6f, 0.75f, 0.5f, 0.5f, Layers.Passenger);
            Kit.Block("BucketLedge", x + 3.5f, 5.75f, 4f, 0.5f);
        }

        // The arm hangs down at z = 270 and starts 30 degrees out.
        static void Swing(float x)
        {
            var pivot = Kit.Obj("SwingPivot", x, 10f);
            var arm = Kit.Obj("SwingArm", 0f, 0f, pivot.transform);
            arm.transform.localRotation = Quaternion.Euler(0f, 0f, 300f);
            Kit.Block("SwingSeat", 6f, 0f, 0.5f, 3f, parent: arm.transform);
            var swing = Kit.Add<GravityPlatform>(pivot);
            swing.objectToRotate = arm;
            swing.rotationGravityUp = 1f;
            swing.rotationGravityDown = 1f;
        }

        static void HookPoints(float x)
        {
            Kit.Circle(Kit.Obj("HookPoint", x, 6f, null, Layers.HookTo), 0.3f);
            Kit.Circle(Kit.Obj("HookPointHigh", x + 6f, 7f, null, Layers.HookTo), 0.3f);
        }

        static void CameraZone(float x)
        {
            var go = Kit.Obj("FixedCameraZone", x, 5f, null, Layers.CameraZone);
            Kit.Box(go, 10f, 12f, true);
            var fixedCamera = Kit.Add<FixedCamera>(go);
            fixedCamera.orthographicSize = 8f;
            fixedCamera.lerpSpeed = 2f;
            Kit.Add<CinemachineVirtualCamera>(Kit.Obj("FixedCameraZoneCamera", 0f, 0f, go.transform));
        }

        static void ActionTrigger(float x)
        {
            var go = Kit.Obj("ActionTrigger", x, 1.5f, null, Layers.Trigger);
            Kit.Box(go, 2f, 3f, true);
            Kit.Animator(go);
            var action = Kit.Add<PerformAction>(go);
            action.activateOnEnter = true;
            action.activateOnExit = true;
        }

        // Breaks only from the west side; its solid part is a child, so it goes with the wall.
        static void Wall(float x, ParticleSystem rockEffect)
        {
            var go = Kit.Obj("RockWall", x, 2f, null, Layers.Hitable);
            Kit.Box(go, 1f, 4f);
            var wall = Kit.Add<DestructableWalls>(go);
            wall.lookDirection = -1;
            wall.healthPoints = 3f;
            wall.rockEffect = rockEffect;
            wall.rockTransform = Kit.Obj("RockWallEffectPoint", -0.5f, 0f, go.transform).transform;
            Kit.Block("RockWallBlock", 0f, 0f, 1f, 4f, parent: go.transform);
        }
    }
}
