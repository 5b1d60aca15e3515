/*
 * Sizes a background sprite around a text label and places the label relative to it. It works with
 * a TextMeshPro or, when that is not assigned, a legacy TextMesh. WrapText sets the text, measures
 * its bounds, scales the background to match, then repositions the text and refreshes the optional
 * RoundedBox frame and its child positioners. SetBGPosition moves the background and repeats the
 * same text and frame refresh. GetExtents and GetAllRenderers require m_RoundedBox to be assigned.
 */
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class TextWrapper : MonoBehaviour
{
    public TextMeshPro m_Text;
    public TextMesh m_TextAlt;
    public SpriteRenderer m_BG;
    public RoundedBox m_RoundedBox;
    Vector3 m_DefaultSize;
    public void WrapText(string p_Text, bool p_BreakLines = true)
    {
        // A zero vector marks the cache as unset, so the first call records the background's size
        // at that moment as the reference for every later ratio.
        if (m_DefaultSize == Vector3.zero)
        {
            m_DefaultSize = m_BG.bounds.size;
        }

        Bounds textBounds = new Bounds();

        // TextMeshPro takes priority when both components are assigned; ForceMeshUpdate makes its
        // bounds reflect the new text immediately.
        if (m_Text != null)
        {
            m_Text.text = p_Text;
            m_Text.ForceMeshUpdate();
            textBounds = m_Text.bounds;
        }
        else if (m_TextAlt != null)
        {
            m_TextAlt.text = p_Text;
            if(p_BreakLines)
            {
                // Line breaking needs a SmartTextMesh and a BoxCollider2D on the TextMesh object.
                // The collider's half-width caps the line's half-width.
                SmartTextMesh smart = m_TextAlt.GetComponent<SmartTextMesh>();
                smart.UnwrappedText = m_TextAlt.text;
                smart.MaxWidth = m_TextAlt.GetComponent<BoxCollider2D>().bounds.extents.x * Scale.RATIO;
                smart.FormatText();
            }
            textBounds = m_TextAlt.GetComponent<Renderer>().bounds;
        }

        Vector3 tempSize = m_BG.transform.localScale;
        // Scale is text size divided by reference size; for example, text 3 wide on a 1.5-wide
        // reference gives an x scale of 2, multiplied by Scale.RATIO only on the TextMeshPro path.
        tempSize.x = (textBounds.size.x / m_DefaultSize.x) * (m_Text != null ? Scale.RATIO : 1);
        tempSize.y = (textBounds.size.y / m_DefaultSize.y) * (m_Text != null ? Scale.RATIO : 1);
        m_BG.transform.localScale = tempSize;
        UpdateTextPosition();
        if (m_RoundedBox != null)
        {
            m_RoundedBox.UpdateScale();
            m_RoundedBox.UpdateGUIPositioner();
        }
    }

    public Vector3 GetExtents()
    {
        return m_RoundedBox.GetExtents();
    }

    public void UpdateTextPosition()
    {
        Bounds textBounds = new Bounds();
        Vector3 position = new Vector3();
        if (m_Text != null)
        {
            textBounds = m_Text.bounds;
            position = m_Text.transform.position;
        }
        else if (m_TextAlt != null)
        {
            textBounds = m_TextAlt.GetComponent<Renderer>().bounds;
            position = m_TextAlt.transform.position;
        }

        // The text takes the background's x and y but keeps its own z; on the TextMeshPro path it
        // is then shifted down and left by its size times Scale.RATIO.
        position.x = m_BG.transform.position.x;
        position.y = m_BG.transform.position.y;
        if (m_Text != null)
        {
            position.x -= textBounds.size.x * Scale.RATIO;
            position.y -= textBounds.size.y * Scale.RATIO;
        }
        if (m_Text != null)
        {
            m_Text.transform.position = position;
        }
        else if (m_TextAlt != null)
        {
            m_TextAlt.transform.position = position;
        }
    }

    public void SetBGPosition(Vector3 p_Pos)
    {
        // The current background z is kept, so only x and y move.
        p_Pos.z = m_BG.transform.position.z;
        m_BG.transform.position = p_Pos;
        UpdateTextPosition();
        if (m_RoundedBox != null)
        {
            m_RoundedBox.UpdateScale();
            m_RoundedBox.UpdateGUIPositioner();
        }
    }

    public SpriteRenderer[] GetAllRenderers()
    {
        return m_RoundedBox.GetAllRenderers();
    }

    public Color GetTextColor()
    {
        // A default Color is returned when neither text component is assigned.
        Color textColor = new Color();
        if (m_Text != null)
        {
            textColor = m_Text.color;
        }
        else if (m_TextAlt != null)
        {
            textColor = m_TextAlt.color;
        }

        return textColor;
    }

    public void SetTextColor(Color p_Color)
    {
        if (m_Text != null)
        {
            m_Text.color = p_Color;
        }
        else if (m_TextAlt != null)
        {
            m_TextAlt.color = p_Color;
        }
    }
}
