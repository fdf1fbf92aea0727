using UnityEngine;

namespace Example.Scenes
{
    // The first area, where the hero learns to move and fight: from left to right a wall, a slope he
    // can climb, one too steep to climb, a one-way platform, an enemy for the sword, hook points and
    // a hookable enemy, a target for the spear, someone to talk to, a checkpoint and a brute whose
    // touch hurts.
    public static class Meadow
    {
        const int Area = 0;
        static readonly float X0 = World.AreaStart(Area);

        public static void Build()
        {
            World.Zone(Area, new[] { 1 }, "Meadow");
            // The floor: its top is y = 0 over the whole area.
            Kit.Block("MeadowFloor", X0 + World.AreaWidth / 2f, -5f, World.AreaWidth, 10f);
            // The world begins with a wall.
            Kit.Block("MeadowEndWall", X0 + 0.5f, 5f, 1f, 10f);
            var prefabs = Kit.PrefabHolder();

            // Where the hero starts; he stands in it at once.
            Kit.CheckPoint("StartCheckPoint", X0 + 5f, 1f);

            // Run and jump: a wall to jump over (its face at x = 19.5).
            Kit.Block("MeadowWall", X0 + 20f, 1.25f, 1f, 2.5f, Layers.Wall);

            // A 30 degree slope from x = 30.1 up to a stone plateau 3 high, whose edge at x = 35.3 it meets;
            // the plateau ends in a drop at x = 40.
            Slope("GentleSlope", X0 + 30.1f, 30f, 3f, "Stone");
            Kit.Block("Plateau", X0 + 37.65f, 1.5f, 4.7f, 3f, Layers.Ground, 0f, "Stone");

            // A 70 degree slope from x = 48, too steep to climb, onto a ledge 2.5 high.
            Slope("SteepSlope", X0 + 48f, 70f, 2.8f, "Stone");
            Kit.Block("Ledge", X0 + 50.3f, 1.25f, 2.8f, 2.5f, Layers.Ground, 0f, "Stone");

            // A one-way platform: jumped through from below, dropped through holding down.
            Kit.Block("OneWayPlatform", X0 + 60f, 2f, 6f, 0.3f, Layers.Through, 0f, "Wood");

            // Sword.
            Enemy("SwordEnemy", X0 + 75f, 0.6f, prefabs);

            // Grappling hook: a point that holds the hero, one he is pulled through, an enemy.
            HookPoint("HookToPoint", X0 + 92f, 5f, Layers.HookTo);
            HookPoint("HookThroughPoint", X0 + 105f, 5f, Layers.HookThrough);
            Enemy("HookEnemy", X0 + 118f, 4f, prefabs, true);

            // Spear.
            Enemy("SpearTarget", X0 + 135f, 0.6f, prefabs);

            // Interact.
            var npc = Kit.Obj("Signpost", X0 + 150f, 0.5f, null, Layers.Interactable);
            Kit.Box(npc, 1f, 1f, true);
            Kit.Add<NPC>(npc);

            // Damage, death and respawn: a checkpoint, then a brute that hurts on touch.
            Kit.CheckPoint("MeadowCheckPoint", X0 + 160f, 1f);
            var brute = Enemy("Brute", X0 + 170f, 0.6f, prefabs);
            brute.maxHealthPoints = 5f;
        }

        // A slope of the given angle rising to the right from (x, 0) up to the given height; its
        // lower end is sunk into the floor.
        static void Slope(string name, float x, float angle, float height, string tag)
        {
            float a = angle * Mathf.Deg2Rad;
            float length = height / Mathf.Sin(a);
            var up = new Vector2(-Mathf.Sin(a), Mathf.Cos(a));
            var middle = new Vector2(x, 0f) + new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * (length / 2f);
            var centre = middle - up * 0.5f;
            Kit.Block(name, centre.x, centre.y, length, 1f, Layers.Ground, angle, tag);
        }

        static void HookPoint(string name, float x, float y, int layer)
        {
            var go = Kit.Obj(name, x, y, null, layer);
            Kit.Circle(go, 0.3f, true);
        }

        static ExampleEnemy Enemy(string name, float x, float y, Transform prefabs, bool flying = false)
        {
            var go = Kit.Obj(name, x, y, null, Layers.Enemy);
            Kit.Box(go, 1f, 1f);
            var controller = Kit.Add<Controller2D>(go);
            controller.collisionMask = Layers.Mask(Layers.Ground, Layers.Wall);
            var enemy = Kit.Add<ExampleEnemy>(go);
            enemy.maxHealthPoints = 3f;
            enemy.flying = flying;
            enemy.gravity = 30f;
            enemy.whatIsPlayer = Layers.Mask(Layers.Player);
            enemy.getDamage = Kit.Effect(prefabs, name + "HitEffect", 0.5f);
            enemy.die = Kit.Effect(prefabs, name + "DeathEffect", 1f);
            enemy.accelerationTimeGrounded = 0.2f;
            enemy.damageAmount = 1f;
            enemy.knockBackAmount = 10f;
            return enemy;
        }
    }
}
