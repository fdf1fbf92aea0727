using UnityEngine;

namespace Example.Scenes
{
    // The build settings: every scene by build index, with the builder that lays it out.
    public static class World
    {
        public static void Register()
        {
            EngineHost.RegisterScene(9, "MainMenu", Menu.Build);
            EngineHost.RegisterScene(8, "Game", Game.Build);
            EngineHost.RegisterScene(0, "Meadow", Meadow.Build);
            EngineHost.RegisterScene(1, "Village", Village.Build);
            EngineHost.RegisterScene(2, "Forest", Forest.Build);
            EngineHost.RegisterScene(3, "Lake", Lake.Build);
            EngineHost.RegisterScene(4, "Hills", Hills.Build);
        }

        // Each area is a strip of the world, side by side along x, with a Level zone over it.
        public const float AreaWidth = 200f;
        public static float AreaStart(int area) => area * AreaWidth;

        public static Level Zone(int area, int[] nearby, string atmo)
        {
            var go = Kit.Obj("Level" + area, 0f, 0f);
            var level = Kit.Add<Level>(go);
            var box = Kit.Obj("LevelBox" + area, AreaStart(area) + AreaWidth / 2f, 0f, go.transform);
            // A gap wider than the hero between two zones, so that he is never in both at once.
            box.transform.localScale = new Vector3(AreaWidth - 1f, 200f, 1f);
            Kit.Set(level, "myScene", area);
            Kit.Set(level, "nearbyScenes", nearby);
            Kit.Set(level, "whatIsPlayer", Layers.Mask(Layers.Player));
            Kit.Set(level, "colliderTransforms", new[] { box.transform });
            level.levelAtmo = new AK.Wwise.Switch(atmo);
            return level;
        }
    }
}
