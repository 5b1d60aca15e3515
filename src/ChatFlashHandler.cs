/*
 * Shows incoming chat messages as a stack of text lines that stay for two seconds, fade out over
 * half a second and are then removed. Start subscribes PublishMessage to the chat handler. Each
 * new text is placed under the newest message and linked to it as parent, and the shared holder is
 * shifted up when the stack runs too low. Every frame, Update advances each message's state and
 * slide, and removes faded messages or ones above the wrapper's top. Removing a message unlinks
 * its child so the chain re-stacks from the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChatFlashHandler : MonoBehaviour {
    static ChatFlashHandler m_Instance;
    public static ChatFlashHandler Instance {
        get {
            // Searched for in the scene only while the cached value is null.
            if (m_Instance == null)
                m_Instance = FindObjectOfType<ChatFlashHandler>();

            return m_Instance;
        }
    }
    public class ChatFlashMessage {
        public enum State {
            Active,
            Fading,
            Inactive
        }
        const float DURATION = 2f;
        const float FADE_DURATION = 0.5f;

        public TextWrapper text;
        public float startTime;
        public State state;
        /// <summary>
        /// parent is the message published just before this one and child the one after;
        /// TakeParentPos and Destroy walk this chain.
        /// </summary>
        public ChatFlashMessage parent;
        public ChatFlashMessage child;
        /// <summary>
        /// Local Y the text slides toward; it starts at the position the text was placed at.
        /// </summary>
        float m_WantedPosY;

        public ChatFlashMessage(TextWrapper p_Text, float p_StartTime, ChatFlashMessage p_Parent) {
            text = p_Text;
            startTime = p_StartTime;
            parent = p_Parent;
            if (parent != null)
                parent.child = this;

            m_WantedPosY = p_Text.transform.localPosition.y;
        }

        public void Update() {
            switch (state) {
                case State.Active:
                    Check();
                    break;
                case State.Fading:
                    Fade();
                    break;
            }

            // Text only moves up, at 10 units per second in local space, and is clamped so it
            // stops exactly on the wanted Y; a wanted Y below the current one leaves it in place.
            if (text.transform.localPosition.y < m_WantedPosY) {
                Vector3 t_PublishedPos = text.transform.localPosition;
                t_PublishedPos.y += Time.deltaTime * 10.0f;
                if (t_PublishedPos.y > m_WantedPosY)
                    t_PublishedPos.y = m_WantedPosY;
                text.transform.localPosition = t_PublishedPos;
            }
        }

        void Check() {
            // startTime is reset here so Fade measures its half second from the end of the active
            // period.
            if (Time.time - startTime >= DURATION) {
                state = State.Fading;
                startTime = Time.time;
            }
        }

        void Fade() {
            // Alpha drops linearly: 0.25 s into the fade it is 1 - 0.25/0.5 = 0.5; at 0 or below
            // the message becomes Inactive and the handler's Update removes it.
            float t_Mult = 1f - (Time.time - startTime) / FADE_DURATION;
            SpriteRenderer[] t_Renderers = text.GetAllRenderers();
            Color t_TextColor = text.GetTextColor();
            t_TextColor.a = t_Mult;
            text.SetTextColor(t_TextColor);
            foreach (var renderer in t_Renderers) {
                var t_Color = renderer.color;
                t_Color.a = t_Mult;
                renderer.color = t_Color;
            }
            if (t_Mult <= 0f)
                state = State.Inactive;
        }

        public void TakeParentPos() {
            if (parent != null && parent.text != null) {
                /// Override Y if parent was in top
                float t_TextPosYInTop = ChatFlashHandler.Instance.GetTextStartPositionY(text);
                float t_TextPosYInBetween = ChatFlashHandler.Instance.GetTextRelPositionY(text, parent);


                // The parent's bottom edge is its local Y minus its scaled Y extents; if that is
                // still above the wrapper's top, this text goes to the top start slot instead of
                // below the parent.
                if (parent.text.transform.localPosition.y - parent.text.GetExtents().y / Scale.RATIO > ChatFlashHandler.Instance.GetWrapperTop())
                    m_WantedPosY = t_TextPosYInTop;
                else
                    m_WantedPosY = t_TextPosYInBetween;
            }
            else
                m_WantedPosY = ChatFlashHandler.Instance.GetTextStartPositionY(text);

            // Recurses down the chain so every later message recomputes its target.
            if (child != null && child.text != null)
                child.TakeParentPos();
        }

        public void Destroy() {
            if (child != null) {
                // With the link cut, the child takes the top start slot and its followers restack
                // under it.
                child.parent = null;
                child.TakeParentPos();
            }
            GameObject.Destroy(text.gameObject);
        }

        public float GetWantedPosY() {
            return m_WantedPosY;
        }
    }

    public Transform m_MessagesHolder;
    public TextWrapper m_TextPrefab;
    public SpriteRenderer m_ScreenWrapper;
    public TextWrapper test;

    List<ChatFlashMessage> m_TextObjects;
    float m_Margin;

	void Start () {
        m_TextObjects = new List<ChatFlashMessage>();

        ChatHandler.Instance.Subscribe(p_Message => PublishMessage(p_Message));
        // Spacing between texts is 1% of the wrapper height, e.g. 0.1 for a height of 10.
        m_Margin = m_ScreenWrapper.bounds.size.y * 0.01f;
    }

    void Update() {
        if (m_TextObjects != null) {
            for (int i = 0; i < m_TextObjects.Count; i++) {
                m_TextObjects[i].Update();
                // Also removes texts whose world Y is above the wrapper's top edge, which can
                // happen after CheckOverflow lifts the holder; i-- keeps the element that shifts
                // into index i from being skipped.
                if (m_TextObjects[i].state == ChatFlashHandler.ChatFlashMessage.State.Inactive ||
                    m_TextObjects[i].text.transform.position.y > (m_ScreenWrapper.transform.position.y + m_ScreenWrapper.bounds.extents.y / Scale.RATIO)) {
                    m_TextObjects[i].Destroy();
                    m_TextObjects.Remove(m_TextObjects[i]);
                    i--;
                }
            }
        }
    }

    void PublishMessage(ChatMessage p_Message) {
        // Messages arriving while the flash content is hidden are dropped, not queued.
        if (ChatUIHandler.Instance.m_FlashContent.activeSelf) {
            TextWrapper t_Text = Instantiate(m_TextPrefab);
            t_Text.transform.SetParent(m_MessagesHolder.transform);
            t_Text.transform.localScale = m_TextPrefab.transform.localScale;
            t_Text.WrapText(p_Message.ToString(), true);
            t_Text.SetTextColor(DefaultSettings.ChatColors[p_Message.colorType]);

            Vector3 t_NewTextPos = t_Text.transform.position;
            t_NewTextPos.x = m_ScreenWrapper.transform.localPosition.x;
            // Uses the newest message's wanted Y, not its current Y, so the text lands where the
            // stack will settle; that message also becomes its parent.
            if (m_TextObjects.Count > 0)
                t_NewTextPos.y = GetTextRelPositionY(t_Text, m_TextObjects[m_TextObjects.Count - 1]);
            else
                t_NewTextPos.y = GetTextStartPositionY(t_Text);

            t_Text.transform.localPosition = t_NewTextPos;
            m_TextObjects.Add(new ChatFlashMessage(t_Text, Time.time, m_TextObjects.Count > 0 ? m_TextObjects[m_TextObjects.Count - 1] : null));
            CheckOverflow();
        }
    }

    void CheckOverflow() {
        // The threshold is the wrapper's top minus 40% of its height: with top 5 and height 10 it
        // is 1, so a newest text whose bottom is at 0.5 lifts the whole holder by 0.5.
        float t_WrapperBot = m_ScreenWrapper.transform.position.y + m_ScreenWrapper.bounds.extents.y / Scale.RATIO - m_ScreenWrapper.bounds.size.y * 0.4f;
        float t_TextPos = m_TextObjects[m_TextObjects.Count - 1].text.transform.position.y - m_TextObjects[m_TextObjects.Count - 1].text.GetExtents().y / Scale.RATIO;
        float t_Difference = t_WrapperBot - t_TextPos;
        if (t_Difference > 0) {
            Vector3 t_MessagesHolderPos = m_MessagesHolder.position;
            t_MessagesHolderPos.y += t_Difference;
            m_MessagesHolder.position = t_MessagesHolderPos;
        }
    }

    public float GetWrapperTop() {
        // In the holder's own space: subtracting the holder's world Y keeps the top fixed on
        // screen after CheckOverflow shifts the holder.
        return m_ScreenWrapper.transform.position.y - m_MessagesHolder.transform.position.y + m_ScreenWrapper.bounds.extents.y / Scale.RATIO;
    }

    public float GetTextStartPositionY(TextWrapper p_Text) {
        return GetWrapperTop() - (p_Text.GetExtents().y / Scale.RATIO) - m_Margin;
    }

    public float GetTextRelPositionY(TextWrapper p_Text, ChatFlashMessage p_RelText) {
        // With parent wanted Y 3, parent scaled extents 0.5, own scaled extents 0.3 and margin
        // 0.1, the result is 3 - 0.5 - 0.3 - 0.1 = 2.1.
        return p_RelText.GetWantedPosY() - (p_RelText.text.GetExtents().y / Scale.RATIO) - (p_Text.GetExtents().y / Scale.RATIO) - m_Margin;
    }
}
