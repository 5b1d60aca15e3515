/*
 * Wraps the InputField on the same object and turns its events into two delegates. Ending an edit
 * fires completedDelegate, always with true, only when Return or keypad Enter went down that
 * frame, so clicking away does not count as completion. Update compares isFocused with the last
 * seen value and calls focusedChanged only when the two differ. OnInputValueChanged refreshes an
 * optional counter that shows the text length against the character limit.
 */
using TMPro;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;


public class TextInputFieldPC : MonoBehaviour
{
    public delegate void OnCompleted(bool p_Completed);
    public delegate void OnFocusChanged(bool p_Focused);

    public TextMeshPro m_Counter;
    InputField m_InputField;
    bool m_Focused = false;
    public OnCompleted completedDelegate;
    public OnFocusChanged focusedChanged;

    void Awake()
    {
        m_InputField = GetComponent<InputField>();

        m_InputField.onEndEdit.AddListener(val =>
        {
            if ((Input.GetKeyDown(KeyCode.Return)) || (Input.GetKeyDown(KeyCode.KeypadEnter)))
            {
                if(completedDelegate != null)
                {
                    completedDelegate(true);
                }
            }
        });
    }

    void Update()
    {
        if (m_InputField.isFocused == true && m_Focused == false)
        {
            m_Focused = true;
            if (focusedChanged != null)
            {
                focusedChanged(m_Focused);
            }
        }
        else if (m_InputField.isFocused == false && m_Focused == true)
        {
            m_Focused = false;
            if (focusedChanged != null)
            {
                focusedChanged(m_Focused);
            }
        }
    }

    public void SetText(string p_Value)
    {
        // Null becomes an empty string, so the field never holds null.
        m_InputField.text = p_Value != null ? p_Value : string.Empty;
    }

    public string GetText()
    {
        return m_InputField.text;
    }

    public void OnInputValueChanged(string p_Value)
    {
        if(m_Counter != null)
        {
           // For example, 12 characters with a limit of 50 shows "12/50".
           m_Counter.text = p_Value.Length + "/" + m_InputField.characterLimit;
        }
    }

    public void SetEnabled(bool p_State)
    {
        gameObject.SetActive(p_State);
    }
}
