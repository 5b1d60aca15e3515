using UnityEngine;

/// <summary>
/// Runs in edit mode, so Start and Update also position elements while editing the scene.
/// </summary>
[ExecuteInEditMode]
public class GUIPositioner : MonoBehaviour
{
    public PositionUpdated positionUpdatedDelegate;
    public Initiliazed initializedDelegate;

    //RELATIVITY
    #region RELATIVITY

    public Camera m_GUICamera;

    [Header("Relativity")]
    public BoxCollider2D m_Parent;
    public Renderer m_ParentRenderer;

    public BoxCollider2D m_BoundsBoxColl;
    public Renderer m_BoundsRenderer;

    #endregion
    //================================================

    //POSITIONING
    #region POSITIONING

    [Header("Positioning")]
    public Vector2 m_PositionPercent = new Vector2();

    /// <summary>
    /// Anchor shifts by half the element size per unit: 1 moves it half its width or height right
    /// or up, -1 left or down.
    /// </summary>
    public Vector2 m_Anchor = new Vector2();
    public Vector2 m_Margin = new Vector2();

    public bool m_AbsolutePosition = false;
    public bool m_KeepPosRatio = false;

    #endregion
    //================================================

    //SCALING
    #region SCALING

    [Header("Scaling")]
    public bool m_FillParent = false;

    public bool m_KeepAspectRatio = false;

    #endregion
    //================================================

    private Vector2 m_TargetScreenSize = new Vector2(17.8f, 10f);
    /// <summary>
    /// Never assigned or read in the shown code.
    /// </summary>
    private Vector3 m_OriginalScale;

    //------------------------------------------------------------

    private void Start()
    {
        GUIPositioner positioner = null;

        //IF PARENT IS PRESENT AND HAS A GUI POS SCRIPT ATTACHED, UPDATE POS WHEN PARENT IS DONE
        if (m_Parent != null)
        {
            positioner = m_Parent.GetComponent<GUIPositioner>();
            // The parent reports its new position through this delegate, so children follow it;
            // SetParent moves the subscription to a new parent.
            if (positioner != null)
                positioner.positionUpdatedDelegate += UpdatePosition;
        }

        //SAME AS ABOVE, BUT WITH A RENDERER
        if (m_ParentRenderer != null)
        {
            positioner = m_ParentRenderer.GetComponent<GUIPositioner>();
            if (positioner != null)
                positioner.positionUpdatedDelegate += UpdatePosition;
        }

        //POSITION SELF
        UpdatePosition();

        //FILL PARENT
        FillParent();

        if (initializedDelegate != null)
            initializedDelegate();
    }

    //REMOVE IN GAME (BUT LET THE ATTACHED ELEMENTS DO THIS MANUALY)
    private void Update()
    {
        // Runs per frame only in the Windows editor; elsewhere a caller must invoke UpdatePosition
        // after changes.
        if (Application.platform != RuntimePlatform.WindowsEditor)
            return;

        UpdatePosition();
    }

    private void CheckCamera()
    {
        //CHECK IF CAMERA IS STILL ASSIGNED
        if (m_GUICamera == null)
        m_GUICamera = GUICameraHandler.Instance.CAMERA;
    }

    public void UpdatePosition()
    {
        if (!m_AbsolutePosition)
            transform.localPosition = ScreenPercentToOrtoScreenPos(m_PositionPercent);
        else
            transform.position = ScreenPercentToOrtoScreenPos(m_PositionPercent);

        if (positionUpdatedDelegate != null)
            positionUpdatedDelegate();
    }

    private Vector3 ScreenPercentToOrtoScreenPos(Vector2 p_Perc)
    {
        CheckCamera();
        // Half heights are divided by Scale.RATIO so positions stay the same after Scale shrinks
        // or grows the root.
        float height = (m_GUICamera.orthographicSize / Scale.RATIO);
        float width = m_GUICamera.aspect * height;

        // Maps 0..1 to -height..+height: 0.5 gives 0, 1 gives the top edge, 0 the bottom edge.
        float ypos = height * p_Perc.y - height * (1 - p_Perc.y);
        float xpos = width * p_Perc.x - width * (1 - p_Perc.x);
        
        //IF HAS PARENT, OVERRIDE HEIGHT AND WIDTH TO BE THAT OF THE PARENT
        if (m_Parent != null || m_ParentRenderer != null)
        {
            //RETRIEVE PARENT AND MAKE DEF SURE THE RENDERER AND PARENT ARE SAME
            Transform tempPar = null;
            Bounds bounds = new Bounds();
            if(m_ParentRenderer != null)
            {
                tempPar = m_ParentRenderer.transform;
                // The renderer wins when both parents are set.
                bounds = m_ParentRenderer.bounds;
            }
            else if(m_Parent != null)
            {
                tempPar = m_Parent.transform;
                bounds = m_Parent.bounds;
            }
            

            //OVERRIDE WIDTH WITH HALF OF THE PARENT
            width = bounds.size.x * 0.5f / Scale.RATIO;
            // Half the parent size; for example a parent 4 wide at ratio 1 gives width 2, so x
            // percent 1 lands 2 units right of the parent centre.
            height = bounds.size.y * 0.5f / Scale.RATIO;

            //RESET POSITION WITH CALCULATION BASED ON NEW WIDTH AND HEIGHT
            ypos = height * p_Perc.y - height * (1 - p_Perc.y);
            xpos = width * p_Perc.x - width * (1 - p_Perc.x);


            //THE ABOVE MATH GIVES A POSITION, RELATED TO THE PARENT, BUT NOT RELATIVE TO IT
            //HENCE WE HAVE TO ADD THE POSITION OF THE PARENT
            if(!m_AbsolutePosition)
            {
                ypos = tempPar.localPosition.y + ypos;
                xpos = tempPar.localPosition.x + xpos;
            }
            else
            {
                ypos = tempPar.position.y + ypos;
                xpos = tempPar.position.x + xpos;
            }
        }
        
        //GET SELF
        BoxCollider2D ownColl = GetComponent<BoxCollider2D>();
        Renderer ownRen = GetComponent<Renderer>();

        //IF WE SHOULD USE ANOTHERS BOUNDS
        if(m_BoundsBoxColl != null)
        {
            ownColl = m_BoundsBoxColl;
            // A bounds override replaces the element's own collider and renderer entirely.
            ownRen = null;
        }
        else if(m_BoundsRenderer != null)
        {
            ownRen = m_BoundsRenderer;
            ownColl = null;
        }


        //ANCHOR
        if (ownRen != null)
        {
            ypos += ownRen.bounds.size.y / Scale.RATIO * 0.5f * m_Anchor.y;
            xpos += ownRen.bounds.size.x / Scale.RATIO * 0.5f * m_Anchor.x;
        }
        else if (ownColl != null)
        {
            // The collider offset is subtracted so the collider centre, not the transform origin,
            // lands on the anchor point.
            ypos += ownColl.bounds.size.y / Scale.RATIO * 0.5f * m_Anchor.y - ownColl.offset.y * transform.localScale.y;
            xpos += ownColl.bounds.size.x / Scale.RATIO * 0.5f * m_Anchor.x - ownColl.offset.x * transform.localScale.x;
        }

        //MARGIN
        Vector2 margin = new Vector2(m_Margin.x * 2 * width, m_Margin.y * 2 * height);
        // With m_KeepPosRatio both margins scale by height, so a margin of 0.1 moves the same
        // distance on both axes on any aspect.
        if (m_KeepPosRatio)
            margin = new Vector2(m_Margin.x * 2 * height, m_Margin.y * 2 * height);

        ypos += margin.y;
        xpos += margin.x;
        
        //RETURN
        if (!m_AbsolutePosition)
            return new Vector3(xpos, ypos, transform.localPosition.z);
        else
            return new Vector3(xpos, ypos, transform.position.z);
    }

    //AUTO SCALE OBJECT TO PARENT >> DEPENDS ON THE SETTING "m_KeepAspectRatio" WHETHER OR NOT THE ASSET WILL KEEP ITS SCALE RATIO
    private void FillParent()
    {
        if (!m_FillParent)
            return;

        if (m_Parent != null || m_ParentRenderer != null)
            print("CAN ONLY FILL SCREEN PARENT ATM, PLEASE IMPLEMENT");

        // Sizes against Camera.main, not the GUI camera, and requires a Renderer on this object.
        float height = (Camera.main.orthographicSize * 2);
        float width = height * Camera.main.aspect;

        Vector2 targetSize = new Vector2(width, height);
        Vector2 parentSize = GetComponent<Renderer>().bounds.size;

        Vector3 targetScale = transform.localScale;

        if (!m_KeepAspectRatio)
        {        
            targetScale.x *= targetSize.x / parentSize.x;
            targetScale.y *= targetSize.y / parentSize.y;
        }
        else
        {
            // Keep aspect takes the ratio of the shorter screen side, so on a wide screen height
            // is filled and width follows.
            float resizeRatio = (targetSize.x > targetSize.y) ? targetSize.y / parentSize.y : targetSize.x / parentSize.x;
            targetScale.x *= resizeRatio;
            targetScale.y *= resizeRatio;
        }

        transform.localScale = targetScale;
    }

    private Vector2 GetScreenSize()
    {
        Vector2 ret = new Vector2();
        // Returns zero when the GUI camera is not orthographic.
        if (m_GUICamera.orthographic)
        {
            float height = (Camera.main.orthographicSize * 2);
            float width = height * Camera.main.aspect;
            ret = new Vector2(width, height);
        }
        return ret;
    }

    private Vector2 GetScreenDifference()
    {
        Vector2 screenSize = GetScreenSize();
        return new Vector2(screenSize.x / m_TargetScreenSize.x, screenSize.y / m_TargetScreenSize.y);
    }

    //UPDATE RESPECTIVE VAR
    public void SetParent(BoxCollider2D p_Parent)
    {
        // The old parent's updates no longer move this element; the new parent's do, as in Start.
        if (m_Parent != null && m_Parent.GetComponent<GUIPositioner>() != null)
            m_Parent.GetComponent<GUIPositioner>().positionUpdatedDelegate -= UpdatePosition;
        m_Parent = p_Parent;
        if (m_Parent != null && m_Parent.GetComponent<GUIPositioner>() != null)
            m_Parent.GetComponent<GUIPositioner>().positionUpdatedDelegate += UpdatePosition;
        UpdatePosition();
    }

    public void SetParent(Renderer p_Parent)
    {
        if (m_ParentRenderer != null && m_ParentRenderer.GetComponent<GUIPositioner>() != null)
            m_ParentRenderer.GetComponent<GUIPositioner>().positionUpdatedDelegate -= UpdatePosition;
        m_ParentRenderer = p_Parent;
        if (m_ParentRenderer != null && m_ParentRenderer.GetComponent<GUIPositioner>() != null)
            m_ParentRenderer.GetComponent<GUIPositioner>().positionUpdatedDelegate += UpdatePosition;
        UpdatePosition();
    }

    public void SetPositionPercent(Vector2 p_PositionPercent)
    {
        m_PositionPercent = p_PositionPercent;
        UpdatePosition();
    }

    public void SetAnchor(Vector2 p_Anchor)
    {
        m_Anchor = p_Anchor;
        UpdatePosition();
    }

    public void SetMargin(Vector2 p_Margin)
    {
        m_Margin = p_Margin;
        UpdatePosition();
    }

    public void SetAbsolutePosition(bool p_AbsolutePos)
    {
        m_AbsolutePosition = p_AbsolutePos;
        UpdatePosition();
    }

    //------------------------------------------------------------

    public delegate void PositionUpdated();
    public delegate void Initiliazed();
}
