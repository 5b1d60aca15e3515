// Stand-in for the Google Analytics v4 plugin: events are built, but there is no analytics service here, so none is sent (the builder keeps nothing).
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
    }
}

public class EventHitBuilder
{
    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        return this;
    }
}
