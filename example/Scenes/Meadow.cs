using UnityEngine;

namespace Example.Scenes
{
    public static class Meadow
    {
        const int Area = 0;
        static readonly float X0 = World.AreaStart(Area);

        public static void Build()
        {
            World.Zone(Area, new[] { 1 }, "Meadow");
            // The floor: its top is y = 0 over the whole area.
            Kit.Block("MeadowFloor", X0 + World.AreaWidth / 2f, -5f, World.AreaWidth, 10f);
        }
    }
}
