// Stand-in for the game engine's LayerMask (not the engine itself).
// Layer names: the engine's built-in ones plus the project layers that the program asks for by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        /// <summary>
        /// Layer numbers come from this fixed table, with the project layers filling slot 8 onward
        /// in listed order; Unity takes names and numbers from the project's layer settings, so a
        /// number here can differ from the real one.
        /// </summary>
        static readonly string[] s_Names = BuildNames();
        static string[] BuildNames()
        {
            string[] n = new string[32];
            for (int i = 0; i < 32; i++) n[i] = "";
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            string[] project =
            {
                "BuddyViewerBuddyCard", "BuddyViewerBuddyConfirm", "CameraCollision", "DenCollision", "EBook",
                "FadingObject", "InteractableCollision", "InteractivePhysObject", "Keyboard", "MiniGame",
                "MiniGameUI", "NamebadgeCollision", "Player", "PlayerInteract", "TouchCollision",
                "TouchCollisionLocal", "TouchCollisionPanZoom", "UI3D", "UIPopups", "WorldCollision"
            };
            for (int i = 0; i < project.Length; i++) n[8 + i] = project[i];
            return n;
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public static string LayerToName(int layer)
        {
            if (layer < 0 || layer >= 32) return "";
            return s_Names[layer];
        }
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
            return -1;
        }
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException("layerNames");
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public override string ToString() { return m_Mask.ToString(); }
    }
}
