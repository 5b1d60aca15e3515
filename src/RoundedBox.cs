/*
 * Keeps a nine-sprite framed box in step with its background sprite. UpdateScale stretches each of
 * the four edge sprites to the background's local scale along that edge's long axis and leaves the
 * corners untouched. It runs once from Start when m_UpdateOnStart is set, and must be called again
 * after any later change to the background's scale. UpdateGUIPositioner calls UpdatePosition on
 * each direct child that has a GUIPositioner2. GetExtents and GetAllRenderers expose the box's
 * size and its sprites to callers.
 */
using UnityEngine;

public class RoundedBox : MonoBehaviour
{

    // OBJECTS
    public SpriteRenderer    m_BG;
    public SpriteRenderer    m_LeftSide;
    public SpriteRenderer    m_RightSide;
    public SpriteRenderer    m_TopSide;
    public SpriteRenderer    m_BottomSide;
    public SpriteRenderer    m_CornerNE;
    public SpriteRenderer    m_CornerSE;
    public SpriteRenderer    m_CornerSW;
    public SpriteRenderer    m_CornerNW;
    public bool m_UpdateOnStart;
    // Use this for initialization
    void Start()
    {
        if(m_UpdateOnStart)
        {
            UpdateScale();
        }
    }

    public void UpdateGUIPositioner() 
    {
        // Only direct children are visited, not deeper descendants.
        foreach(Transform child in transform)
        {
            GUIPositioner2 pos = child.GetComponent<GUIPositioner2>();

            if(pos != null)
            {
                pos.UpdatePosition();
            }
        }
    }

    public void UpdateScale()
    {
        UpdateLeftSide();
        UpdateRightSide();
        UpdateBottomSide();
        UpdateTopSide();
    }

    void UpdateLeftSide()
    {
        Vector3 size = m_LeftSide.transform.localScale;
        // Only y is copied, so the side keeps its own x and z; for example, a background scale of
        // (4,2,1) gives the side a y scale of 2.
        size.y = m_BG.transform.localScale.y;
        m_LeftSide.transform.localScale = size;
    }

    void UpdateRightSide()
    {
        Vector3 size = m_RightSide.transform.localScale;
        size.y = m_BG.transform.localScale.y;
        m_RightSide.transform.localScale = size;
    }

    void UpdateBottomSide()
    {
        Vector3 size = m_BottomSide.transform.localScale;

        size.x = m_BG.transform.localScale.x;
        m_BottomSide.transform.localScale = size;
    }

    void UpdateTopSide()
    {
        Vector3 size = m_TopSide.transform.localScale;

        size.x = m_BG.transform.localScale.x;
        m_TopSide.transform.localScale = size;
    }

    public Vector3 GetExtents()
    {
        // The result is the background's half-size plus a full corner size on each axis, because a
        // corner sits at both ends of each span.
        Vector3 temp = m_BG.bounds.extents;
        temp += m_CornerNE.bounds.extents*2;
        return temp;
    }

    public SpriteRenderer[] GetAllRenderers()
    {
        return new SpriteRenderer[] {m_BG, m_LeftSide, m_RightSide, m_TopSide, m_BottomSide, m_CornerNE, m_CornerSE, m_CornerSW, m_CornerNW};
    }
}
