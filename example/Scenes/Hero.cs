using UnityEngine;

namespace Example.Scenes
{
    public static class Hero
    {
        public static GameObject Build(GameUI ui)
        {
            return null;
        }
    }
}
