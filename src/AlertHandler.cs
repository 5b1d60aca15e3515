/*
 * Shows one alert panel with a message and up to two buttons. Open writes the message into a
 * two-line and a three-line text object at a font size scaled from the one recorded in Start. It
 * then shows each button only when its label is non-null, keeps the text object that fits, and
 * re-anchors the green button. Close hides the panel and clears both buttons' click delegates, so
 * the next Open starts with no handlers from before.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// This class helps you to display alert windows within your game
/// </summary>
public class AlertHandler : MonoBehaviour
{
    public GameObject m_Holder;
    public TextMeshPro m_TextPart; //Text over two lines, to make room for the buttons
    public TextMeshPro m_TextFull; //Text over three lines, with no buttons displayed
    public Button m_GreenButton;
    public TextMeshPro m_GreenButtonText;
    public Button m_GreyButton;
    public TextMeshPro m_GreyButtonText;

    /// <summary>
    /// Font size of m_TextPart, recorded in Start. Open multiplies it by p_Scale, so Open has to
    /// run after Start: a size of 6 with p_Scale 1.5 gives 9 on both text objects.
    /// </summary>
    private float m_DefaultTextSize;

    private static AlertHandler m_Instance;
    public static AlertHandler Instance
    {
        get
        {
            // Found once with FindObjectOfType and cached; while no AlertHandler exists it stays
            // null and the search repeats on the next call.
            if (m_Instance == null)
            {
                m_Instance = Object.FindObjectOfType<AlertHandler>();
            }
            return m_Instance;
        }
    }

    void Start()
    {
        m_DefaultTextSize = m_TextPart.fontSize;
    }

    public void Open(string p_Text, string p_GreenButtonText = null, string p_GreyButtonText = null, float p_Scale = 1f)
    {
        m_TextPart.fontSize = m_DefaultTextSize * p_Scale;
        m_TextPart.text = p_Text;

        m_TextFull.fontSize = m_DefaultTextSize * p_Scale;
        m_TextFull.text = p_Text;

        m_Holder.SetActive(true);

        // With the grey button shown, the green button's anchor x is 0; alone it is 0.5. The y
        // value stays -1 in both cases.
        if (p_GreyButtonText != null)
        {
            m_GreyButtonText.text = p_GreyButtonText;
            m_GreyButton.gameObject.SetActive(true);
            m_GreenButton.GetComponent<GUIPositioner2>().SetAnchor(new Vector2(0f, -1f), false);
        }
        else
        {
            m_GreyButton.gameObject.SetActive(false);
            m_GreenButton.GetComponent<GUIPositioner2>().SetAnchor(new Vector2(0.5f, -1f), false);
        }

        if (p_GreenButtonText != null)
        {
            m_GreenButtonText.text = p_GreenButtonText;
            m_GreenButton.gameObject.SetActive(true);
        }
        else
        {
            m_GreenButton.gameObject.SetActive(false);
        }

        //Displaying three lines of text
        if (p_GreenButtonText == null && p_GreyButtonText == null)
        {
            m_TextPart.gameObject.SetActive(false);
            m_TextFull.gameObject.SetActive(true);
        }
        else //Displaying two lines of text
        {
            m_TextPart.gameObject.SetActive(true);
            m_TextFull.gameObject.SetActive(false);
        }

        // Called last, once the anchor and the active state of every button and text object are
        // set.
        m_GreenButton.GetComponent<GUIPositioner2>().UpdatePosition();
    }

    public void Close()
    {
        m_Holder.SetActive(false);
        m_GreenButton.clickedDelegate = null;
        m_GreyButton.clickedDelegate = null;
    }

    /// <summary>
    /// The button argument is unused, so any button wired here just closes the alert.
    /// </summary>
    public void ButtonClose(Button b)
    {
        Close();
    }
}
