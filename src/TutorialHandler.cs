/*
 * Shows the prop-team tutorial once per player. Initialize activates the two holders only for a
 * prop player who hasn't seen it, and starts a Timer on network time naming FadeTutorial, which
 * re-arms it for CloseTutorial. During the Fade state Update slides the bottom holder left and the
 * top holder right. The seen flag is stored in Preferences as soon as fading begins, and the
 * separate prop-transform hint is toggled by EnablePropTransformTutorial and stays off once marked
 * seen.
 */
using UnityEngine;
using System;

using Random = UnityEngine.Random;

public class TutorialHandler : MonoBehaviour
{

    private static TutorialHandler m_Instance;
    public static TutorialHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<TutorialHandler>();
            }
            return m_Instance;
        }
    }

    public Transform m_PropBottomTutorialHolder;
    public Transform m_PropTopTutorialHolder;
    public Transform m_PropPropTutorialHolder;

    private Timer m_Timer;

    private TutorialState m_State;

    public void Update()
    {
        if (m_Timer != null)
        {
            // The Timer only advances while this component updates; CloseTutorial nulls it to stop
            // the ticking.
            m_Timer.Update();
        }
        if (m_State == TutorialState.Fade)
        {
            Vector3 l_Position = m_PropBottomTutorialHolder.position;
            // Both holders move 30 units per second in opposite directions; at 60 frames per
            // second that is 0.5 units per frame each.
            l_Position.x -= Time.deltaTime * 30;
            m_PropBottomTutorialHolder.position = l_Position;
            l_Position = m_PropTopTutorialHolder.position;
            l_Position.x += Time.deltaTime * 30;
            m_PropTopTutorialHolder.position = l_Position;
        }
    }

    public void Initialize()
    {
        if (PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player) == Team.prop && !Preferences.Instance.SeenPropTutorial)
        {
            m_PropBottomTutorialHolder.gameObject.SetActive(true);
            m_PropTopTutorialHolder.gameObject.SetActive(true);
            m_Timer = new Timer();
            m_Timer.Initialize(PhotonNetwork.time, 5, gameObject, "FadeTutorial", false);
            m_State = TutorialState.Show;
        }
        else
        {
            m_PropBottomTutorialHolder.gameObject.SetActive(false);
            m_PropTopTutorialHolder.gameObject.SetActive(false);
        }

        // The transform hint always starts hidden, whatever branch ran above.
        EnablePropTransformTutorial(false);
    }

    public void FadeTutorial()
    {
        m_Timer.Initialize(PhotonNetwork.time, 5, gameObject, "CloseTutorial", false);
        // Marked seen when fading starts, so leaving during the fade still counts as seen.
        Preferences.Instance.SeenPropTutorial = true;
        m_State = TutorialState.Fade;
    }

    public void CloseTutorial()
    {
        m_PropBottomTutorialHolder.gameObject.SetActive(false);
        m_PropTopTutorialHolder.gameObject.SetActive(false);
        m_Timer = null;
        m_State = TutorialState.None;
    }

    public void EnablePropTransformTutorial(bool p_State)
    {
        // Shown only when requested and not yet seen.
        m_PropPropTutorialHolder.gameObject.SetActive(p_State && !Preferences.Instance.SeenPropTransformTutorial);
    }

    public void SaveSeenPropTransformTutorial()
    {
        Preferences.Instance.SeenPropTransformTutorial = true;
        EnablePropTransformTutorial(false);
    }

    private enum TutorialState
    {
        None, Show, Fade
    }

}
