// Stand-in for TextMesh Pro (TMPro): the 3D text component with its text, size, colour and a plain bounds estimate.
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        private static readonly Regex s_Tags = new Regex("<[^<>]*>");

        private string m_Text = string.Empty;
        private float m_FontSize = 36f;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }

        public float fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        // World-space box of the shown text (rich-text tags are not shown, so not counted),
        // centred on the object: each character is fontSize * 0.05 wide, the line fontSize * 0.1 high.
        public Bounds bounds
        {
            get
            {
                int length = s_Tags.Replace(m_Text, string.Empty).Length;
                Vector3 scale = transform.lossyScale;
                Vector3 size = new Vector3(length * m_FontSize * 0.05f * Mathf.Abs(scale.x), m_FontSize * 0.1f * Mathf.Abs(scale.y), 0f);
                return new Bounds(transform.position, size);
            }
        }

        // Bounds are worked out on each read, so there is no mesh to rebuild.
        public void ForceMeshUpdate()
        {
        }
    }

    public class TextMeshPro : TMP_Text
    {
    }
}
