/*
 * Turns a sprite-backed object into a touch button. An input layer calls Hover with an InputInfo
 * when input lands on it and UnHover when input lifts or moves off, and UnHover decides whether
 * that counts as a click. The active flag, the hover flag and the saved unhover sprite and colour
 * are shared by these calls, so Awake, or SetActive, which forces it, must run before any swap.
 * Listeners are told through the click, hover and unhover delegates.
 */
using UnityEngine;
using TMPro;
public class Button : MonoBehaviour
{
	public bool         m_Sound         = true;
	public bool         m_InitActive    = true;
	
	public Sprite       m_HoverSprite;
	public Sprite       m_InactiveSprite;

	public Color    	m_HoverColor;
	public bool         m_UseHoverColor;

    public Color        m_InactiveTextColor;
    public bool         m_UseInactiveTextColor;

    public bool         m_RayTransparent;  //if we want to push thru button

    /// <summary>
    /// Guards Awake so its setup runs once, even when SetActive calls it before the engine does.
    /// </summary>
    private bool        m_Initialized   = false;
	private bool        m_Active        = false;
	/// <summary>
	/// The sprite and colour the renderer had at Awake; UnHover and SetActive(true) restore them.
	/// </summary>
	private Sprite      m_UnhoverSprite;
	private Color       m_DefaultColor;
    /// <summary>
    /// Colour of the child text at Awake, used to undo the inactive text colour.
    /// </summary>
    private Color       m_DefaultTextColor;
    private SpriteRenderer m_Renderer;

    public OnClicked clickedDelegate;
    public OnHover hoverDelegate;
    public OnUnHover unHoverDelegate;

    public delegate void OnClicked(Button b = null);
    public delegate void OnHover(Button b);
    public delegate void OnUnHover(Button b);

    private int         m_ID;
    /// <summary>
    /// When non-null, GetCollider returns this instead of the object's own Collider2D.
    /// </summary>
    private Collider2D  mCollider;
    /// <summary>
    /// True from a Hover on an active button until the next UnHover; UnHover only clicks or raises
    /// unHoverDelegate while it is set.
    /// </summary>
    private bool        mHovering = false;

    /// <summary>
    /// Input that started the current hover; every UnHover clears it, so GetInfo returns null
    /// outside a hover.
    /// </summary>
    private InputInfo m_Info;
	// Use this for initialization
	public virtual void Awake () 
	{
		if (!m_Initialized)
		{
			m_Renderer = GetComponent<SpriteRenderer>();
			if (m_Renderer != null)
			{
				m_UnhoverSprite = m_Renderer.sprite;
				m_DefaultColor  = m_Renderer.color;
			}
            m_DefaultTextColor = GetTextColor();
            // Set before SetActive below, so the init check inside SetActive does not call Awake
            // again.
            m_Initialized = true;

            SetActive(m_InitActive);
		}
	}

    public virtual void Clicked()
    {
        if (!m_Active)
        {
            return;
        }

        if (clickedDelegate != null)
        {
            clickedDelegate(this);
        }
    }
    
        //called when player input this button
    public virtual void Hover(InputInfo p_Info)
    { 
        // An inactive button ignores the hover completely, so mHovering stays false and the later
        // UnHover will not click.
        if (!m_Active)
        {
            return;
        }

        //save current input sender
        m_Info = p_Info;

        if (hoverDelegate != null)
        {
            hoverDelegate(this);
        }

        // The sound plays on hover, when input first lands, not when Clicked fires.
        if (m_Sound)
        {
            SoundHandler.Instance.PlayButtonClicked();
        }

        mHovering = true;

        if (m_Renderer != null)
        {
            if (m_HoverSprite != null)
            {
                m_Renderer.sprite = m_HoverSprite;
            }
            if (m_UseHoverColor)
            {
                m_Renderer.color = m_HoverColor;
            }       
        }
    }

    public virtual void UnHover(bool p_Moved)
    {
        //clear out unhover signal sender
        m_Info = null;

        // m_Info is cleared before this check, so even an inactive button drops its input sender.
        if (!m_Active)
        {
            return;
        }

        if (mHovering && unHoverDelegate != null)
        {
            unHoverDelegate(this);
        }

        // Example: with p_Moved true, a ray-transparent button does not click but an opaque one
        // does; with p_Moved false, a hovered button always clicks.
        if (!p_Moved || !m_RayTransparent)
        {
            if (mHovering == true) //input lifted while hovering on this button
            {
                // Cleared before Clicked, so a listener that re-enters UnHover cannot click a
                // second time.
                mHovering = false;
                Clicked();
            }
        }   
        
        mHovering = false;

        // Checked again because a click listener may call SetActive(false); returning here keeps
        // the inactive sprite instead of restoring the unhover sprite.
        if (!m_Active)
        {
            return;
        }

        if (m_Renderer != null)
        {
            if (m_UnhoverSprite != null)
            {
                m_Renderer.sprite = m_UnhoverSprite;
            }
            if (m_UseHoverColor)
            {
                m_Renderer.color = m_DefaultColor;
            }       
        }
    }

    public virtual Collider2D GetCollider()
    {
        Collider2D collider = GetComponent<Collider2D>();
        if (mCollider != null)
        {
            collider = mCollider;
        }
        return collider;
    }

    public void SetCollider(Collider2D pCollider)
    {
        mCollider = pCollider;
    }

    //Returns the input sender
    public InputInfo GetInfo()
    {
        return m_Info;
    }

    public void SetID(int p_ID)
    {
        m_ID = p_ID;
    }

    public int GetID()
    {
        return m_ID;
    }

    public void SetActive(bool p_State)
    {
		// Lets SetActive run before the engine's Awake, so the defaults are captured before
		// sprites change.
		if (!m_Initialized)
		{
			Awake(); //force init before change the color and the sprite.
		}

        m_Active = p_State;

        // Without a renderer only the flag changes, and the text colour is left as it is.
        if (m_Renderer == null)
        {
            return;
        }

        if (p_State) //Active
        {
            m_Renderer.sprite = m_UnhoverSprite;
            if (m_UseInactiveTextColor)
            {
                SetTextColor(m_DefaultTextColor);
            }
        }
        else 
        {
            // Uses the inactive sprite first and the hover sprite second; with neither set, the
            // current sprite stays.
            if (m_InactiveSprite != null)
            {
                m_Renderer.sprite = m_InactiveSprite;
            }else if (m_HoverSprite != null)
            {
                m_Renderer.sprite = m_HoverSprite;
            }
            if (m_UseInactiveTextColor)
            {
                SetTextColor(m_InactiveTextColor);
            }
        }
    }

    public void SetSprite(Sprite p_UnHover, Sprite p_Hover = null)
    {
        if (m_Renderer == null)
        {
            // Fetched here so SetSprite works before Awake; the new unhover sprite is what later
            // restores show, and a null hover sprite turns off the hover swap.
            m_Renderer = GetComponent<SpriteRenderer>();
        }
        m_UnhoverSprite     = p_UnHover;
        m_HoverSprite       = p_Hover;
        m_Renderer.sprite   = m_UnhoverSprite;
    }

    /// <summary>
    /// Passes p_Moved false, so an active button disabled while hovered goes through UnHover's
    /// click path and fires its click.
    /// </summary>
    public void OnDisable()
    {
        //force clear sprite animation
       UnHover(false);
    }

    public void SetPlaySound(bool p_State)
    {
        m_Sound = p_State;
    }

    public bool IsActive()
    {
        return m_Active;
    }

    Color GetTextColor()
    {
        Color c = Color.clear;
        // All three text helpers prefer TextMesh over TextMeshPro; with neither child this returns
        // Color.clear and the setters do nothing.
        if ( transform.GetComponentInChildren<TextMesh>() ) {
            c = transform.GetComponentInChildren<TextMesh> ().color;
        } else if (transform.GetComponentInChildren<TextMeshPro>()){
            c = transform.GetComponentInChildren<TextMeshPro> ().color;
        }
        return c;
    }

    void SetTextColor(Color c)
    {
        if ( transform.GetComponentInChildren<TextMesh>() ) {
            transform.GetComponentInChildren<TextMesh>().color = c;
        } else if (transform.GetComponentInChildren<TextMeshPro>()){
            transform.GetComponentInChildren<TextMeshPro>().color = c;
        }
    }

    public void SetText(string text)
    {
		if (transform.GetComponentInChildren<TextMesh>()) {
            transform.GetComponentInChildren<TextMesh>().text = text;
        } else if (transform.GetComponentInChildren<TextMeshPro>()){
            transform.GetComponentInChildren<TextMeshPro>().text = text;
        }
    }

    public bool IsRayTransparent()
    {
        return m_RayTransparent;
    }
}
