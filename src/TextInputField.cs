/*
 * Tapping the attached Button opens a touchscreen keyboard seeded with the current text. While the
 * keyboard is open, Update copies its trimmed text into the field every frame. When it closes,
 * Update reports through completedDelegate and restores the text from before the edit if the user
 * cancelled. SetText enforces the length limit and refreshes the display, placeholder, optional
 * ellipsis and character counter.
 */
using System;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class TextInputField : MonoBehaviour
{
    /// <summary>
    /// Receives true when the keyboard closed without being cancelled.
    /// </summary>
    public delegate void OnCompleted(bool p_Completed);
    public OnCompleted completedDelegate;

    #region Public

    public TouchScreenKeyboardType m_KeyboardType;
    public int m_MaxCharLength;

    public TextMesh m_TextMeshRenderer;
    public TextMeshPro m_TextCharCountRenderer;
    public TextMesh m_PlaceHolderRenderer;

    #endregion

    #region Private
    /// <summary>
    /// Non-null only while an edit session is open. It is cleared once the close has been handled,
    /// so completedDelegate fires once per session.
    /// </summary>
    private TouchScreenKeyboard m_Keyboard;
    /// <summary>
    /// Null until SetText has run, so GetText can return null.
    /// </summary>
    private string m_Text;
    private string m_TempText;
    #endregion

    #region Unity

    private void Start()
    {
        GetComponent<Button>().clickedDelegate = InputClicked;
    }

    private void Update()
    {
        if (m_Keyboard != null)
        {
            if (m_Keyboard.active)
            {
                // Runs every frame while the keyboard is open, so the display and counter follow
                // the typing. Leading and trailing whitespace are dropped.
                SetText(m_Keyboard.text.Trim());
            }
            else
            {
                if (completedDelegate != null)
                {
                    // The delegate runs before a cancel is undone, so a listener calling GetText
                    // at this point still sees the edited text.
                    completedDelegate(!m_Keyboard.wasCanceled);
                }

                if (m_Keyboard.wasCanceled)
                {
                    SetText(m_TempText);
                }

                m_Keyboard = null;
            }
        }
    }

    #endregion

    #region Private

    private void InputClicked(Button b)
    {
        m_TempText = m_Text;
        // Opens with autocorrection, multiline and secure input off, and the alert flag on.
        m_Keyboard = TouchScreenKeyboard.Open(m_Text, m_KeyboardType, false, false, false, true);
    }

    #endregion

    #region Public
    public void SetText(string p_Text)
    {
        if( p_Text == null )
        {
            p_Text = string.Empty;
        }

        m_Text = p_Text; 

        // For example, with a limit of 10, "hello world!" becomes "hello worl". A limit of 0 cuts
        // every text to empty.
        if (m_Text.Length > m_MaxCharLength)
        {
            m_Text = m_Text.Substring(0, m_MaxCharLength);
        }

        if (m_TextMeshRenderer != null)
        {
            m_TextMeshRenderer.text = m_Text;
            // The placeholder is visible only while the text is empty.
            SetPlaceHolder(m_Text.Length == 0);

            TextEllipsis te = m_TextMeshRenderer.GetComponent<TextEllipsis>();

            if (te != null)
            {
                te.Format();
            }
        }

        if (m_TextCharCountRenderer != null)
        {
            // Shows counts such as "3/20".
            m_TextCharCountRenderer.text = m_Text.Length + "/" + m_MaxCharLength;
        }
    }

    private void SetPlaceHolder(bool p_State)
    {
        if( m_PlaceHolderRenderer != null )
        {
            m_PlaceHolderRenderer.gameObject.SetActive(p_State);
        }
    }

    public string GetText()
    {
        return m_Text;
    }

    #endregion

}
