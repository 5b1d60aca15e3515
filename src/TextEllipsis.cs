/*
 * Shortens a TextMesh that renders wider than a limit by cutting its text and appending "...".
 * Widths are measured by assigning text and reading the renderer's bounds. A negative width means
 * the width of the attached BoxCollider2D is used.
 */
using UnityEngine;

public class TextEllipsis : MonoBehaviour
{
    #region Public
		
    public void Format(float p_Width = -1)
    {
        Renderer m_Renderer = GetComponent<Renderer>();
        TextMesh m_TextMesh = GetComponent<TextMesh>();

        if (p_Width < 0)
        {
            p_Width = GetComponent<BoxCollider2D>().size.x;
        }

        if (m_Renderer.bounds.size.x > p_Width)
        {
            string m_Text = m_TextMesh.text;
            string m_TextBuffer = string.Empty;
            string m_ValidText = string.Empty;

            // Finds the shortest prefix that overflows on its own.
            for (int i = 0; i < m_Text.Length; i++)
            {
                m_TextBuffer += m_Text[i];
                m_TextMesh.text = m_TextBuffer;

                if (m_Renderer.bounds.size.x > p_Width) break;
            }

            // Finds the shortest prefix that overflows with "..." appended, searching no further
            // than the first prefix's length. Dropping its last character gives the result: if
            // "abcd..." is the first to overflow, the text becomes "abc...".
            for (int i = 0; i < m_TextBuffer.Length; i++)
            {
                m_ValidText += m_Text[i];
                m_TextMesh.text = m_ValidText + "...";

                if (m_Renderer.bounds.size.x > p_Width) break;
            }
				
            m_ValidText = m_TextBuffer.Remove(m_ValidText.Length - 1);
            m_ValidText += "...";

            m_TextMesh.text = m_ValidText;
        }
    }
    #endregion
}
