using UnityEngine;

namespace Example.Scenes
{
    public static class Village
    {
        const int Area = 1;
        static readonly float X0 = World.AreaStart(Area);

        public static void Build()
        {
            World.Zone(Area, new[] { 0,2 }, "Village");
            // The floor: its top is y = 0 over the whole area.
            Kit.Block("VillageFloor", X0 + World.AreaWidth / 2f, -5f, World.AreaWidth, 10f);
        }
    }
}
