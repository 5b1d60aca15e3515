// Stand-in for the Google Analytics v4 plugin: there is no analytics service here, so each event logged is printed.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;

    private void Awake()
    {
        instance = this;
    }

    public void LogEvent(EventHitBuilder builder)
    {
        Engine.Output("[analytics] event " + builder.m_Category + "/" + builder.m_Action);
    }
}

public class EventHitBuilder
{
    internal string m_Category;
    internal string m_Action;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        m_Category = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        m_Action = eventAction;
        return this;
    }
}
