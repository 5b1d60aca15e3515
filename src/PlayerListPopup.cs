/*
 * Shows a wrapped text box placed relative to an anchor point, with an arrow set to a requested x,
 * and hides it again on Close.
 */
using UnityEngine;

public class PlayerListPopup : MonoBehaviour
{
    public TextWrapper m_TextWrapper;
    public SpriteRenderer m_ArrowRenderer;

    public void Initialize(string p_Text, Vector3 p_Pos, Vector3 p_WantedArrowPos)
    {
        gameObject.SetActive(true);

        m_TextWrapper.WrapText(p_Text, false);

        Vector3 extents = m_TextWrapper.GetExtents();

        p_Pos.x += extents.x;
        // Moves the background right by the text's x extent and down by its y extent plus the
        // arrow's full height.
        p_Pos.y -= extents.y + m_ArrowRenderer.bounds.size.y;
        m_TextWrapper.SetBGPosition(p_Pos);

        Vector3 arrowTrans = m_ArrowRenderer.transform.position;
        arrowTrans.x = p_WantedArrowPos.x;
        // The arrow's y is the background's y plus the text's y extent and half the arrow's
        // height, which stacks the arrow above the box.
        arrowTrans.y = m_TextWrapper.m_BG.transform.position.y + extents.y + m_ArrowRenderer.bounds.extents.y;
        m_ArrowRenderer.transform.position = arrowTrans;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
