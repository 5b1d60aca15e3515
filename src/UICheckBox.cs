/*
 * A toggle built on a Button: each click flips the value. SetValue swaps the sprite pair and
 * notifies changeDelegate. Awake applies m_InitValue unless SetValue has already run, so
 * SetStartValue only has an effect when it is called before Awake.
 */
using UnityEngine;

public class UICheckBox : MonoBehaviour
{
    public delegate void OnChange(bool v);
    public OnChange changeDelegate;

    #region Public

    public Sprite m_UncheckedSprite;
    public Sprite m_CheckedSprite;

    public bool m_InitValue;
    #endregion

    #region Private
    private bool m_Initialized;
    private Button m_Button;
    private bool m_Value;
    #endregion

    #region Unity
    private void Awake()
    {
        m_Button = GetComponent<Button>();
        m_Button.clickedDelegate += CheckboxButtonClicked;

        if (!m_Initialized)
        {
            SetValue(m_InitValue);
        }
    }

    #endregion


    #region Public

    public bool GetValue()
    {
        return m_Value;
    }

    public void SetStartValue(bool p_Value)
    {
        m_InitValue = p_Value;
    }
    #endregion

    #region Private
    private void CheckboxButtonClicked(Button b)
    {
        SetValue(!m_Value);
    }

    public void SetValue(bool p_Value)
    {
        m_Initialized = true;
        m_Value = p_Value;

        if (m_Value)
        {
            // The order of the sprite pair swaps with the value.
            m_Button.SetSprite(m_CheckedSprite, m_UncheckedSprite);
        }
        else
        {
            m_Button.SetSprite(m_UncheckedSprite, m_CheckedSprite);
        }

        // Fires on every call, including the initial one from Awake and calls that do not change
        // the value.
        if (changeDelegate != null)
        {
            changeDelegate(m_Value);
        }
    }
    #endregion
}
