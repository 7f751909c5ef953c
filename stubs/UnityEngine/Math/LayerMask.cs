// Stands in for Unity's LayerMask and the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        int m_Mask;
        // Unity's builtin layers, then the names the scripts use (8..13 as in the game's Layers class).
        static readonly string[] names = BuildNames();
        /// <summary>
        /// Layer names come from this fixed table in this stub, whereas Unity reads them from the
        /// project's tag and layer settings, so a layer renamed in the project does not change what
        /// LayerToName or NameToLayer give here.
        /// </summary>
        static string[] BuildNames()
        {
            var n = new string[32];
            for (int i = 0; i < 32; i++) n[i] = "";
            n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
            string[] own = { "Ground", "Obstacles", "Kid", "KidInteraction", "NarrowGround", "NoClimb",
                "Player", "DestinationMarker", "Grabby Objects", "Grabby Released Objects" };
            for (int i = 0; i < own.Length; i++) n[8 + i] = own[i];
            return n;
        }

        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? names[layer] : "";
        public static int NameToLayer(string name) => string.IsNullOrEmpty(name) ? -1 : Array.IndexOf(names, name);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var s in layerNames) { int l = NameToLayer(s); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
