// Stand-in for UnityEngine (maths): LayerMask with the game's layer names, and the Space enum.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] m_Names =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Prop", "Survivor", "Hunter"
        };

        private int m_Mask;

        public int value => m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { m_Mask = mask };

        // -1 for a name no layer has.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            return System.Array.IndexOf(m_Names, layerName);
        }

        // "" for an unnamed layer.
        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < m_Names.Length ? m_Names[layer] : "";
        }
    }

    public enum Space
    {
        World = 0,
        Self = 1
    }
}
