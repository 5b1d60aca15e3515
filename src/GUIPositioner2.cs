/*
 * Places this object relative to a parent object's bounds, and runs in the editor too. The
 * parent's bounds come from its BoxCollider2D or else its Renderer; this object's own bounds come
 * from its BoxCollider2D unless m_UseRendererForPositioning is set, or else its Renderer. Awake
 * subscribes UpdatePosition to a parent GUIPositioner2 and to a parent FillScreen, so moving a
 * parent moves its children in turn. Each finished UpdatePosition fires positionUpdatedDelegate in
 * turn.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GUIPositioner2 : MonoBehaviour
{
    public delegate void PositionUpdated();
    [Header("Parent")]
    public GameObject m_Parent;

    [Header("Positioning")]
    public bool m_UseRendererForPositioning;
    public Vector2 m_PositionPercent = Vector2.zero;
    public Vector2 m_Anchor = Vector2.zero;
    public Vector2 m_Margin = Vector2.zero;
    public bool m_KeepMarginRatio = false;

    /// <summary>
    /// Called at the end of each completed UpdatePosition, so subscribed children reposition after
    /// this object has moved.
    /// </summary>
    public PositionUpdated positionUpdatedDelegate;

    /// <summary>
    /// Set once UpdatePosition has run with a parent; Awake in children reads it through
    /// IsInitialized.
    /// </summary>
    bool m_Initialized = false;

    private void Awake()
    {
        if (m_Parent != null)
        {
            var parentGUIPositioner2 = m_Parent.GetComponent<GUIPositioner2>();

            if (parentGUIPositioner2 != null)
            {
                // A parent that has already positioned itself will not fire again on its own, so
                // the child places itself now.
                if (parentGUIPositioner2.IsInitialized())
                {
                    UpdatePosition();
                }

                parentGUIPositioner2.positionUpdatedDelegate += UpdatePosition;
            }

            var parentFillScreen = m_Parent.GetComponent<FillScreen>();

            if (parentFillScreen != null)
            {
                if (parentFillScreen.IsInitialized())
                {
                    UpdatePosition();
                }

                // The lambda is a new delegate, so LeaveParent cannot remove it.
                parentFillScreen.onFilledDelegate += () => { UpdatePosition(); };
            }
        }
    }

    void OnEnable()
    {
        UpdatePosition();
    }

    /// <summary>
    /// A destroyed child is taken off its parent's updates, so the parent no longer calls it.
    /// </summary>
    void OnDestroy()
    {
        LeaveParent();
    }

    private void LeaveParent()
    {
        if (m_Parent != null && m_Parent.GetComponent<GUIPositioner2>() != null)
        {
            m_Parent.GetComponent<GUIPositioner2>().positionUpdatedDelegate -= UpdatePosition;
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Without a parent the position is left unchanged and no children are notified.
    /// </summary>
    public void UpdatePosition()
    {
        if(m_Parent == null)
        {
            return;
        }

        Vector3 pos = transform.position;
        // If the parent has neither component, these stay zero-sized at the origin and the
        // position is measured from world origin.
        Bounds parentBounds = new Bounds();
        Bounds selfBounds = new Bounds();

        if (m_Parent.GetComponent<BoxCollider2D>())
        {
            parentBounds = m_Parent.GetComponent<BoxCollider2D>().bounds;
        }
        else if (m_Parent.GetComponent<Renderer>())
        {
            parentBounds = m_Parent.GetComponent<Renderer>().bounds;
        }

        if (transform.GetComponent<BoxCollider2D>() && !m_UseRendererForPositioning)
        {
            selfBounds = transform.GetComponent<BoxCollider2D>().bounds;
        }
        else if (transform.GetComponent<Renderer>())
        {
            selfBounds = transform.GetComponent<Renderer>().bounds;
        }

        // Start at the parent's bottom-left corner, then add m_PositionPercent of its size.
        // Example: center (0,0), size (10,4), percent (0.5,1) gives (0,2).
        pos.x = parentBounds.center.x - parentBounds.size.x * 0.5f;
        pos.y = parentBounds.center.y - parentBounds.size.y * 0.5f;

        pos.x += parentBounds.size.x * m_PositionPercent.x;
        pos.y += parentBounds.size.y * m_PositionPercent.y;

        // Anchor is a fraction of this object's own size: (0,0) puts its bottom-left at the point
        // and (0.5,0.5) centers it. With size (2,2) and anchor (0.5,0), x moves by 0 and y by 1. A
        // collider offset is also subtracted, scaled by localScale and Scale.RATIO.
        pos.x += (selfBounds.size.x * 0.5f - m_Anchor.x * selfBounds.size.x - (transform.GetComponent<BoxCollider2D>() != null && !m_UseRendererForPositioning ? transform.GetComponent<BoxCollider2D>().offset.x * transform.localScale.x * Scale.RATIO : 0.0f));
        pos.y += (selfBounds.size.y * 0.5f - m_Anchor.y * selfBounds.size.y - (transform.GetComponent<BoxCollider2D>() != null && !m_UseRendererForPositioning ? transform.GetComponent<BoxCollider2D>().offset.y * transform.localScale.y * Scale.RATIO : 0.0f));

        Transform t = transform;
        Vector3 marginScale = t.localScale;

        while (t.parent != null)
        {
            t = t.parent;
            marginScale.Scale(t.localScale);
        }

        // With the ratio kept, both margins scale by twice the parent's height. With height 4 and
        // m_Margin.x 0.1, x moves 0.8 instead of 10 × 0.1 = 1.0 on a width of 10.
        if (m_KeepMarginRatio)
        {
            pos.x += parentBounds.size.y * 2.0f * m_Margin.x;
            pos.y += parentBounds.size.y * 2.0f * m_Margin.y;
        }
        else
        {
            pos.x += parentBounds.size.x * m_Margin.x;
            pos.y += parentBounds.size.y * m_Margin.y;
        }

        // The z coordinate is kept from the current position.
        transform.position = pos;

        m_Initialized = true;

        // Children that subscribed in Awake or SetParent reposition here, in chain.
        if (positionUpdatedDelegate != null)
        {
            positionUpdatedDelegate();
        }
    }

    public bool IsInitialized()
    {
        return m_Initialized;
    }

    /// <summary>
    /// m_Parent is cleared before the optional update, so UpdatePosition returns at once and the
    /// object stays where it was.
    /// </summary>
    public void Reset(bool p_UpdatePos = true)
    {
        LeaveParent();

        m_Parent = null;
        m_PositionPercent = Vector2.zero;
        m_Anchor = Vector2.zero;
        m_Margin = Vector2.zero;
        m_KeepMarginRatio = false;

        if (p_UpdatePos)
        {
            UpdatePosition();
        }
    }

    public void SetParent(GameObject p_Parent, bool p_UpdatePos = true)
    {
        // The old parent's updates no longer move this object; the new parent's do, as in Awake.
        LeaveParent();

        m_Parent = p_Parent;

        // Only a GUIPositioner2 on the new parent is subscribed here; a FillScreen parent is not,
        // unlike in Awake.
        if (m_Parent != null && m_Parent.GetComponent<GUIPositioner2>() != null)
        {
            m_Parent.GetComponent<GUIPositioner2>().positionUpdatedDelegate += UpdatePosition;
        }

        if (p_UpdatePos)
        {
            UpdatePosition();
        }
    }

    public void SetPositionPercent(Vector2 p_Pos, bool p_UpdatePos = true)
    {
        m_PositionPercent = p_Pos;

        if (p_UpdatePos)
        {
            UpdatePosition();
        }
    }

    public void SetAnchor(Vector2 p_Anchor, bool p_UpdatePos = true)
    {
        m_Anchor = p_Anchor;

        if (p_UpdatePos)
        {
            UpdatePosition();
        }
    }
}
