// Stand-in for Anima2D: a sprite mesh that keeps its material.
using UnityEngine;

namespace Anima2D
{
    public class SpriteMeshInstance : Component
    {
        public Material sharedMaterial;
    }
}
