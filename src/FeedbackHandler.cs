/*
 * Shows a rating popup once, after enough time and games played. Stars set a zero-based rating.
 * Confirming shows a toast for two seconds, then closes the popup and sends high ratings to the
 * store and the rest to the feedback page.
 */
using UnityEngine;
using System.Collections;
using TMPro;

public class FeedbackHandler : MonoBehaviour
{
	private static FeedbackHandler m_Instance;

	public GameObject m_Holder;
	public Button m_CloseButton;
	public Button[] m_StarButtons;
	public Button m_YesButton;
	public Button m_NoButton;
	
	public TextMeshPro m_OutputText;
	public Sprite m_EmptyStar;
	public Sprite m_FilledStar;

	private int m_Rating;

    public static FeedbackHandler Instance
	{
		get
		{
			if ( m_Instance == null )
			{
				m_Instance = FindObjectOfType< FeedbackHandler >();
			}
			return m_Instance;
		}
	}

	private void Start()
	{
		for (int i = 0; i < m_StarButtons.Length; i++)
		{
			// Copied per pass so each star's handler keeps its own index, not the loop variable
			// shared by all of them.
			int starIndex = i;
            m_StarButtons[i].clickedDelegate = (b) => 
            {
                    StarButtonClicked(starIndex);
            };
		}
        m_CloseButton.clickedDelegate = m_NoButton.clickedDelegate = (b) => 
        {
                Close();
        };
        m_YesButton.clickedDelegate = (b) => 
        {
                CheckFeedback();
        };

        Open();
	}

	public void Open()
	{
		if(!Preferences.Instance.FeedbackShown 
			&& Preferences.Instance.SecondsPlayed >= DefaultSettings.MenuFeedbackMinSecondsPlayed 
			&& Preferences.Instance.GamesPlayed >= DefaultSettings.MenuFeedbackMinGamesPlayed)
		{
			m_Holder.gameObject.SetActive(true);
			// Preselects the last star, the top rating, and marks the popup shown so it does not
			// open again.
			StarButtonClicked(m_StarButtons.Length-1);
			Preferences.Instance.FeedbackShown = true;
		}
	}

	private void Close()
	{
		m_Holder.gameObject.SetActive(false);
	}

	private void CheckFeedback()
	{
		string output = DefaultSettings.MenuFeedbackToastBad;
		bool showMarket = false;
		// Rating is a zero-based star index, so 3 means the fourth star; four and five stars go to
		// the store.
		if (m_Rating >= 3) 
		{
			output = DefaultSettings.MenuFeedbackToastGood;
			showMarket = true;
		}

		OpenFeedack(output, showMarket);
	}

	private void OpenFeedack(string p_Msg, bool p_Market)
	{
		AlertHandler.Instance.Open(p_Msg);
		StartCoroutine(CloseFeedback(p_Market));
	}

	/// <summary>
	/// Runs two seconds after confirming, closing both the toast and the popup before leaving for
	/// the store or feedback page.
	/// </summary>
	private IEnumerator CloseFeedback(bool p_Market)
	{
		yield return new WaitForSeconds(2);
		AlertHandler.Instance.Close();
		Close();
		if(p_Market)
		{
			SystemHandeler.Instance.OpenMarket();
		}
		else
		{
			SystemHandeler.Instance.OpenFeedback();
		}
	}

	private void StarButtonClicked(int n)
	{
		m_Rating = n;
		for (int i = 0; i < m_StarButtons.Length; i++)
		{
			// Fills each star up to and including n, so n = 2 fills the first three. The text
			// table needs an entry for every star index.
			m_StarButtons[i].SetSprite(n >= i ? m_FilledStar : m_EmptyStar);
		}
		m_OutputText.text = DefaultSettings.MenuFeedbackTexts[n];
	}
}
