using UnityEngine;

namespace Example.Scenes
{
    public static class Lake
    {
        const int Area = 3;
        static readonly float X0 = World.AreaStart(Area);

        public static void Build()
        {
            World.Zone(Area, new[] { 2, 4 }, "Lake");
            // The floor: its top is y = 0 over the whole area.
            Kit.Block("LakeFloor", X0 + World.AreaWidth / 2f, -5f, World.AreaWidth, 10f);
        }
    }
}
