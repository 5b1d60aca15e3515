// Stand-in for UnityEngine.UI: Graphic (base of TextMesh Pro's text), Text, InputField.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class InputField : MonoBehaviour
    {
        public class SubmitEvent : UnityEvent<string>
        {
        }

        private string m_Text = "";

        public int characterLimit;
        public SubmitEvent onEndEdit = new SubmitEvent();

        public bool isFocused { get; private set; }

        // Cut to characterLimit when one is set, as the engine does.
        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? "";
                if (characterLimit > 0 && m_Text.Length > characterLimit)
                {
                    m_Text = m_Text.Substring(0, characterLimit);
                }
            }
        }

        // Focus comes from the player (the host); leaving the field ends the edit.
        public void ActivateInputField()
        {
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            if (isFocused)
            {
                isFocused = false;
                onEndEdit.Invoke(m_Text);
            }
        }
    }
}
