/*
 * Shows incoming chat messages as a chain of text meshes inside a scrollable area, and sends typed
 * input to ChatHandler. Messages that arrive while the window is closed wait in a pending list.
 * SetEnabled lays them out when it opens the window in Full state. The content transform moves
 * along y between limits derived from the summed message heights. Dragging moves it, releasing
 * clamps it, and MoveScrollBar maps the position onto the scrollbar sprite. An at-bottom flag
 * decides whether new messages pull the view down.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChatUIHandler : MonoBehaviour, TouchAction {
    private static ChatUIHandler m_Instance;
    [Header("Input")]
    public TextInputField m_Input;
    public TextInputFieldPC m_InputPC;
    public GameObject m_InputMarker;
    [Header("Buttons")]
    public Button m_MessageContentButton;
    [Header("Scrollbar")]
    public Transform m_ScrollBar;
    [Header("Holders")]
    public Transform m_MessagesContent;
    [Header("Content")]
    public GameObject m_WindowContent;
    public GameObject m_FlashContent;
    [Header("Prefabs")]
    public TextMesh m_ChatTextPrefab;

    /// <summary>
    /// Only Full lets SetEnabled open the window; in every other state SetEnabled only turns PC
    /// input off.
    /// </summary>
    private WindowState m_WindowState;
    /// <summary>
    /// Messages received while the window object is inactive; they are published and cleared on the
    /// next open.
    /// </summary>
    private List<ChatMessage> m_PendingMessages;
    /// <summary>
    /// Published message transforms in order. An empty list marks the next message as the first,
    /// and the last entry is the layout parent for the next one.
    /// </summary>
    private List<Transform> m_MsgObjects;
    private Vector3 m_MsgContentStartPos;
    private bool m_IsTyping;
    private bool m_MsgScrollIsScrolling;
    private Vector3 m_MsgScrollStartTouch;
    private Vector3 m_MsgScrollStartPos;
    private float m_MsgScrollHeight;
    private float m_MsgScrollMargin;
    /// <summary>
    /// True while new messages should scroll the view to the end. Starting a drag clears it; a
    /// release past the bottom limit or ScrollToBottom sets it again.
    /// </summary>
    private bool m_MsgScrollAtBottom;

    public static ChatUIHandler Instance {
        get {
            if(m_Instance == null) {
                m_Instance = FindObjectOfType<ChatUIHandler>();
            }

            return m_Instance;
        }
    }

    // Use this for initialization
    protected virtual void Start() {
        m_MsgObjects = new List<Transform>();
        m_PendingMessages = new List<ChatMessage>();

        m_Input.completedDelegate += new TextInputField.OnCompleted(this.InputComplete);
        m_InputPC.completedDelegate += new TextInputFieldPC.OnCompleted(this.InputComplete);

        m_MessageContentButton.hoverDelegate += this.StartScroll;
        m_MessageContentButton.unHoverDelegate += this.StopScroll;

        TouchHandler.Instance.SubscribeTouchMove(this);
        ChatHandler.Instance.Subscribe((ChatMessage p_Message) => {
            this.MessageRecieved(p_Message);
        });

        // Set msg content start position after everything is done
        m_MsgContentStartPos = m_MessagesContent.localPosition;
    }

    public virtual void SetEnabled(bool p_State) {
        if(m_WindowState == WindowState.Full) {
            // The first message is placed against the visible area when the window activates, so
            // the list starts from the top and ScrollToBottom below scrolls it again.
            if(p_State) {
                m_MessagesContent.localPosition = m_MsgContentStartPos;
            }

            m_WindowContent.SetActive(p_State);
            m_InputPC.SetEnabled(p_State);

            m_FlashContent.SetActive(!p_State);

            if(p_State) {
                // Pending messages are published in arrival order before the scroll, so the view
                // lands on the newest one.
                foreach(ChatMessage pendingMessage in m_PendingMessages) {
                    PublishMessage(pendingMessage);
                }

                ScrollToBottom();
                m_PendingMessages.Clear();
            }
        } else {
            m_InputPC.SetEnabled(false);
        }
    }

    public void Toggle() {
        // Decides by the window object's current active state; outside Full state the call can
        // only turn PC input off.
        SetEnabled(!m_WindowContent.activeSelf);
    }

    /// <summary>
    /// Full and FlashOnly look the same here: window hidden, flash shown. They differ only in
    /// whether SetEnabled can open the window later. None leaves both objects as they are.
    /// </summary>
    public void SetWindowState(WindowState p_State) {
        m_WindowState = p_State;

        if(m_WindowState == WindowState.Full) {
            m_WindowContent.SetActive(false);
            m_FlashContent.SetActive(true);
        } else if(m_WindowState == WindowState.FlashOnly) {
            m_WindowContent.SetActive(false);
            m_FlashContent.SetActive(true);
        } else if(m_WindowState == WindowState.Hidden) {
            m_WindowContent.SetActive(false);
            m_FlashContent.SetActive(false);
        }
    }

    /// <summary>
    /// The null checks cover a call made before Start has created the lists. Clearing m_MsgObjects
    /// makes the next PublishMessage treat its message as the first and reset the scroll values.
    /// </summary>
    public virtual void Reset() {
        // Clear all messages in message handler
        ChatHandler.Instance.ClearMessages();

        // Remove all game objects
        foreach(Transform msgTransform in m_MessagesContent) {
            // Unity defers Destroy to the end of the frame, so the children stay in the hierarchy
            // until then.
            Destroy(msgTransform.gameObject);
        }

        if(m_MsgObjects != null) {
            m_MsgObjects.Clear();
        }

        if(m_PendingMessages != null) {
            m_PendingMessages.Clear();
        }

        m_ScrollBar.GetComponent<SpriteRenderer>().enabled = false;
    }

    private void MessageRecieved(ChatMessage p_Message) {
        // Whether a message is published now depends on the window object's active state, not on
        // m_WindowState.
        if(m_WindowContent.activeSelf) {
            PublishMessage(p_Message);
        } else {
            m_PendingMessages.Add(p_Message);
        }
    }

    public void PublishMessage(ChatMessage p_Message) {
        // If this is the first message, reset values
        if(m_MsgObjects.Count == 0) {
            m_MsgScrollHeight = 0;
            m_MsgScrollAtBottom = true;
            m_MessagesContent.localPosition = m_MsgContentStartPos;
        }

        // Instantiate message object
        TextMesh p_MessageTextMesh = Instantiate<TextMesh>(m_ChatTextPrefab);
        p_MessageTextMesh.transform.SetParent(m_MessagesContent.transform);
        // The scale is set again after parenting because SetParent keeps the world transform,
        // which can change the local scale.
        p_MessageTextMesh.transform.localScale = m_ChatTextPrefab.transform.localScale;
        p_MessageTextMesh.gameObject.SetActive(true);

        p_MessageTextMesh.text = p_Message.ToString();
        p_MessageTextMesh.color = DefaultSettings.ChatColors[p_Message.colorType];

        SmartTextMesh p_ChatSMTXT = p_MessageTextMesh.GetComponent<SmartTextMesh>();
        p_ChatSMTXT.UnwrappedText = p_MessageTextMesh.text;
        // MaxWidth is the message area's half-width; SmartTextMesh compares it with the text's.
        p_ChatSMTXT.MaxWidth = m_MessageContentButton.GetComponent<Renderer>().bounds.extents.x;
        p_ChatSMTXT.FormatText();

        BoxCollider2D p_MessageBoxCollider2D = p_MessageTextMesh.gameObject.AddComponent<BoxCollider2D>();
        // Every collider grows 0.2 in height. The first message adds 0.1 more and shifts its
        // collider up 0.05, while later ones shift theirs down 0.1. These paddings count toward
        // the scroll height.
        p_MessageBoxCollider2D.size = new Vector2(p_MessageBoxCollider2D.size.x, p_MessageBoxCollider2D.size.y + 0.2f);

        GUIPositioner2 p_PositionWidget = p_MessageTextMesh.GetComponent<GUIPositioner2>();
        // The first message anchors its top-left corner to the top-left of the content button.
        // Each later message is placed relative to the previous message through its positioner.
        if(m_MsgObjects.Count == 0) {
            p_MessageBoxCollider2D.size = new Vector2(p_MessageBoxCollider2D.size.x, p_MessageBoxCollider2D.size.y + 0.1f);
            p_MessageBoxCollider2D.offset = new Vector2(p_MessageBoxCollider2D.offset.x, p_MessageBoxCollider2D.offset.y + 0.05f);

            p_PositionWidget.Reset();
            p_PositionWidget.SetParent(m_MessageContentButton.gameObject);
            p_PositionWidget.SetPositionPercent(new Vector2(0, 1), false);
            p_PositionWidget.SetAnchor(new Vector2(0, 1));
        } else {
            p_MessageBoxCollider2D.offset = new Vector2(p_MessageBoxCollider2D.offset.x, p_MessageBoxCollider2D.offset.y - 0.1f);
            p_PositionWidget.SetParent(m_MsgObjects[m_MsgObjects.Count - 1].gameObject, true);
        }

        // Add height and start auto scrolling if object is at bottom
        m_MsgScrollHeight += p_MessageBoxCollider2D.bounds.size.y / Scale.RATIO;

        if(m_MsgScrollAtBottom && CanShowScrollbar()) {
            ScrollToBottom();
        }

        // The transform is added only after layout, so the parent lookup above still found the
        // previous last message.
        m_MsgObjects.Add(p_MessageTextMesh.transform);

        CheckScrollbar();
    }

    /// <summary>
    /// Both input fields fire this. Text is sent only when input completed with at least one
    /// character, and the field is cleared on every call, including cancelled ones.
    /// </summary>
    private void InputComplete(bool p_Completed) {
        string p_Text = m_Input.GetText();

        if(p_Completed && p_Text.Length > 0) {
            ChatHandler.Instance.SendChatMessage(p_Text);
        }

        m_Input.SetText(string.Empty);
    }

    public bool IsTyping() {
        return m_IsTyping;
    }

    /// <summary>
    /// x is the top limit, the start y. y is the bottom limit: start y plus total message height
    /// minus the visible height. Example: start 0, height 5 and visible 3 give (0, 2); raising the
    /// content to y 2 shows the last messages.
    /// </summary>
    private Vector2 GetMessageContentBounds() {
        return new Vector2(m_MsgContentStartPos.y, (m_MsgContentStartPos.y + m_MsgScrollHeight) - (m_MessageContentButton.GetComponent<Renderer>().bounds.size.y / Scale.RATIO));
    }

    public void ScrollToBottom() {
        // When the messages fit, the content stays where it is, but the scrollbar and the flag
        // still update.
        if(CanShowScrollbar()) {
            // Keeps the local position, with only y replaced by the bottom limit.
            Vector3 p_StartPosition = m_MessagesContent.localPosition;
            p_StartPosition.y = GetMessageContentBounds().y;
            m_MessagesContent.localPosition = p_StartPosition;
        }

        MoveScrollBar();
        m_MsgScrollAtBottom = true;
    }

    private void StartScroll(Button b) {
        // Dragging is ignored while the messages fit. This check uses the collider height, whereas
        // CanShowScrollbar uses the renderer height.
        if((m_MessageContentButton.GetComponent<BoxCollider2D>().bounds.size.y / Scale.RATIO) > m_MsgScrollHeight)
            return;

        m_MsgScrollIsScrolling = true;
        m_MsgScrollStartPos = m_MessagesContent.position;
        m_MsgScrollStartTouch = b.GetInfo().pos;
        m_MsgScrollAtBottom = false;
    }

    private void StopScroll(Button b) {
        if((m_MessageContentButton.GetComponent<BoxCollider2D>().bounds.size.y / Scale.RATIO) > m_MsgScrollHeight)
            return;

        m_MsgScrollIsScrolling = false;
        
        Vector3 p_Content = m_MessagesContent.localPosition;
        Vector2 p_Bounds = GetMessageContentBounds();

        // Example with bounds (0, 2): y -0.5 is pulled back to 0, and y 2.4 is set to 2 and
        // re-enables auto-scrolling. A value exactly at 2 stays where it is and leaves the flag
        // cleared.
        if(p_Content.y < p_Bounds.x) {
            p_Content.y = p_Bounds.x;
        } else if(p_Content.y > p_Bounds.y) {
            p_Content.y = p_Bounds.y;
            m_MsgScrollAtBottom = true;
        }

        m_MessagesContent.localPosition = p_Content;
        MoveScrollBar();
    }

    private void DoScroll(InputInfo t) {
        if((m_MessageContentButton.GetComponent<BoxCollider2D>().bounds.size.y / Scale.RATIO) > m_MsgScrollHeight)
            return;

        Vector3 p_Start = m_MsgScrollStartPos;
        // The finger's vertical movement in GUI-camera world space is added to the world start
        // position. The result is not clamped until StopScroll.
        p_Start.y += (GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint(t.pos).y - GUICameraHandler.Instance.CAMERA.ScreenToWorldPoint(m_MsgScrollStartTouch).y);

        m_MessagesContent.position = p_Start;
        MoveScrollBar();
    }

    private bool CanShowScrollbar() {
        float p_Height = m_MessageContentButton.GetComponent<Renderer>().bounds.size.y / Scale.RATIO;
        return m_MsgScrollHeight > p_Height;
    }

    private void CheckScrollbar() {
        m_ScrollBar.GetComponent<SpriteRenderer>().enabled = CanShowScrollbar();
    }

    private void MoveScrollBar() {
        float p_ContentStart = m_MessageContentButton.transform.localPosition.y;
        float p_ContentHeight = m_MessageContentButton.GetComponent<Renderer>().bounds.size.y / Scale.RATIO;
        float p_Max = GetMessageContentBounds().y;
        float p_Min = GetMessageContentBounds().x;
        // Progress is 0 at the top limit and 1 at the bottom limit. It is clamped so that an
        // overscroll during a drag keeps the bar at one end.
        float p_Progress = Mathf.Clamp01(((m_MessagesContent.localPosition.y - p_Min) / (p_Max - p_Min)));

        // Max height of scrollbar is equal to the content size minus scrollbar size
        float p_MaxHeight = (p_ContentHeight - m_ScrollBar.GetComponent<Renderer>().bounds.size.y / Scale.RATIO) * 0.5f;

        Vector3 p_Position = m_ScrollBar.localPosition;
        // Both branches compute y = start + (1 - 2 × progress) × maxHeight. Example: with
        // maxHeight 1, progress 0 gives start + 1, 0.5 gives start, and 1 gives start - 1.
        if(p_Progress > 0.5f) {
            p_Position.y = p_ContentStart + ((p_Progress - 0.5f) * 2 * p_MaxHeight * -1);
        } else {
            p_Position.y = p_ContentStart + ((1 - p_Progress * 2) * p_MaxHeight);
        }
        
        m_ScrollBar.localPosition = p_Position;
    }

    public bool OnTouchBegin(InputInfo t) {
        return false;
    }

    public bool OnTouchEnd(InputInfo t) {
        return false;
    }

    public bool OnTouchMove(InputInfo t) {
        // Reports true only while a drag begun by StartScroll is active; the other touch queries
        // always report false.
        return m_MsgScrollIsScrolling;
    }

    public bool OnTouchDoubleTap(InputInfo t) {
        return false;
    }

    // ------------------------------------------------------------
    // -- TouchAction
    // ------------------------------------------------------------
    public void DoTouchBegin(InputInfo t) {
    }

    public void DoTouchEnd(InputInfo t) {
    }

    public void DoTouchMove(InputInfo t) {
        DoScroll(t);
    }

    public void DoTouchDoubleTap(InputInfo t) {
    }
    // ------------------------------------------------------------

    public enum WindowState {
        /// <summary>
        /// None is the field's value until SetWindowState is first called.
        /// </summary>
        None = 0,
        Hidden = 1,
        FlashOnly = 2,
        Full = 3
    }
}
