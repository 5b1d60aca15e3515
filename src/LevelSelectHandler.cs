/*
 * Drives a level-select panel shown and hidden by activating m_Holder. Start wires the close
 * button and three level buttons. Choosing a level logs an analytics event, stores the level in
 * Preferences.Instance.WantedLevel, then loads the LoadingScreen scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;

public class LevelSelectHandler : MonoBehaviour
{
    /// <summary>
    /// Found lazily in the scene on first access and cached; stays null if no LevelSelectHandler
    /// exists.
    /// </summary>
    public static LevelSelectHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<LevelSelectHandler>();
            }

            return m_Instance;
        }
    }

    private static LevelSelectHandler m_Instance = null;

    public GameObject m_Holder = null;

    public Button m_CloseButton = null;
    public Button m_SmallTownLevelButton = null;
    public Button m_SummervilleLevelButton = null;
    public Button m_HellValleyLevelButton = null;
   

    void Start()
    {
        // Assignment replaces any clickedDelegate already set on these buttons; the Button
        // argument is ignored.
        m_CloseButton.clickedDelegate = delegate (Button a) { Close(); };
        m_SmallTownLevelButton.clickedDelegate = delegate (Button a) { SelectLevel(Level.Smalltown); };
        m_SummervilleLevelButton.clickedDelegate = delegate (Button a) { SelectLevel(Level.Summerville); };
        m_HellValleyLevelButton.clickedDelegate = delegate (Button a) { SelectLevel(Level.HellValley); };
    }

    public void Open()
    {
        m_Holder.SetActive(true);
    }

    public void Close()
    {
        m_Holder.SetActive(false);
    }

    private void SelectLevel(Level p_Level)
    {
        // The event action is the level name in upper case, so Level.Smalltown logs "SMALLTOWN".
        GoogleAnalyticsV4.instance.LogEvent(new EventHitBuilder().SetEventCategory("SELECT_MAP").SetEventAction(p_Level.ToString().ToUpper()));
        Preferences.Instance.WantedLevel = p_Level;
        SceneManager.LoadScene("LoadingScreen");

    }

    /// <summary>
    /// Draws enum values at random until one is not None; Random.Range with ints excludes its
    /// maximum, so indices span 0 to Length−1.
    /// </summary>
    Level GetRandomLevel()
    {
        Level randomLevel = Level.None;
        Array values = Enum.GetValues(typeof(Level));
        while(randomLevel == Level.None)
        {
            randomLevel = (Level) values.GetValue(UnityEngine.Random.Range(0, values.Length));
        }
        return randomLevel;
    }
}
