using Core.Input;
using UnityEngine;

namespace TowerDefense.UI.HUD
{
    /// <summary>
    /// A pointer with the ray it casts into the scene and what that ray hit: a placement area
    /// (raycast), a lane or the battle area (wavelineHit).
    /// </summary>
    public struct UIPointer
    {
        public PointerInfo pointer;

        public Ray ray;

        public RaycastHit? raycast;

        public bool overUI;

        public bool overWaveLine;

        public RaycastHit? wavelineHit;
    }
}
