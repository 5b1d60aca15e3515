/*
 * Region picker panel: SetEnable highlights the stored preferred region and shows or hides the
 * panel. Each of the five region buttons passes its CloudRegionCode to the scene's Connector and
 * then hides the panel.
 */
using UnityEngine;

public class RegionHandler : MonoBehaviour 
{
	private static RegionHandler m_Instance;

	public GameObject m_Holder;
	public Button m_CloseButton;
	public Button m_USButton;
	public Button m_EUButton;
	public Button m_ASIAButton;
	public Button m_JPButton;
	public Button m_AUButton;

	public Color m_ActiveColor;
	public Color m_InactiveColor;

	public static RegionHandler Instance 
	{
		get 
		{
			if ( m_Instance == null ) 
			{
				m_Instance = FindObjectOfType< RegionHandler >();
			}
			return m_Instance;
		}
	}
	
	public void Start()
	{
		m_CloseButton.clickedDelegate = CloseButtonClicked;

		m_USButton.clickedDelegate = USButtonClicked;
		m_EUButton.clickedDelegate = EUButtonClicked;
		m_ASIAButton.clickedDelegate = ASIAButtonClicked;
		m_JPButton.clickedDelegate = JPButtonClicked;
		m_AUButton.clickedDelegate = AUButtonClicked;
	}

	public void SetEnable(bool p_State)
	{
		// Every button is reset to inactive first, so only the current region stays highlighted
		// across repeated opens.
		m_USButton.GetComponent<SpriteRenderer>().color = m_InactiveColor;
		m_EUButton.GetComponent<SpriteRenderer>().color = m_InactiveColor;
		m_ASIAButton.GetComponent<SpriteRenderer>().color = m_InactiveColor;
		m_JPButton.GetComponent<SpriteRenderer>().color = m_InactiveColor;
		m_AUButton.GetComponent<SpriteRenderer>().color = m_InactiveColor;
		
		// A preferred region outside these five leaves every button inactive.
		switch(PhotonHandler.BestRegionCodeInPreferences)
		{
		case CloudRegionCode.us:
			m_USButton.GetComponent<SpriteRenderer>().color = m_ActiveColor;
			break;
		case CloudRegionCode.eu:
			m_EUButton.GetComponent<SpriteRenderer>().color = m_ActiveColor;
			break;
		case CloudRegionCode.asia:
			m_ASIAButton.GetComponent<SpriteRenderer>().color = m_ActiveColor;
			break;
		case CloudRegionCode.jp:
			m_JPButton.GetComponent<SpriteRenderer>().color = m_ActiveColor;
			break;
		case CloudRegionCode.au:
			m_AUButton.GetComponent<SpriteRenderer>().color = m_ActiveColor;
			break;
		}

		m_Holder.SetActive(p_State);
	}

	private void CloseButtonClicked(Button b)
	{
		SetEnable(false);
	}

	private void USButtonClicked(Button b)
	{
		ConnectToRegion(CloudRegionCode.us);
	}
	
	private void EUButtonClicked(Button b)
	{
		ConnectToRegion(CloudRegionCode.eu);
	}	
	
	private void ASIAButtonClicked(Button b)
	{
		ConnectToRegion(CloudRegionCode.asia);
	}
	
	private void JPButtonClicked(Button b)
	{
		ConnectToRegion(CloudRegionCode.jp);
	}
	
	private void AUButtonClicked(Button b)
	{
		ConnectToRegion(CloudRegionCode.au);
	}

	/// <summary>
	/// No callback is passed, and the panel closes at once instead of waiting for the connection.
	/// </summary>
	private void ConnectToRegion(CloudRegionCode p_Region)
	{
		Connector.Instance.ConnectToRegion(p_Region);
		SetEnable(false);	
	}
}
