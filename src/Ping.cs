/*
 * Shows the value from PhotonNetwork.GetPing on a TextMesh and its "shadow" child, updating at
 * once and then every second.
 */
using UnityEngine;

public class Ping : MonoBehaviour 
{
	private TextMesh m_TextMesh;
	private TextMesh m_ShadowTextMesh;
	
	void Start () 
	{
		m_TextMesh 		= GetComponent<TextMesh>();
		m_ShadowTextMesh= transform.Find("shadow").GetComponent<TextMesh>();

		InvokeRepeating("Reset", 0.0F, 1.0F);		
	}
	
	private void Reset()
	{
		string text = "Ping: " + PhotonNetwork.GetPing();
		m_TextMesh.text = text;
		m_ShadowTextMesh.text= text;	
	}
}
