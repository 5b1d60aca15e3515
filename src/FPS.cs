/*
 * Shows the frame rate on a TextMesh and its "shadow" child. Update counts frames and rewrites
 * both texts; Reset runs once a second, stores that count and zeroes it, and "?" is shown until
 * the first second has passed.
 */
using UnityEngine;

public class FPS : MonoBehaviour 
{
	private TextMesh m_TextMesh;
	private TextMesh m_ShadowTextMesh;

	private int m_CurrentFPS;	
	private int m_LastFPS;
	void Start () 
	{
		m_TextMesh 		= GetComponent<TextMesh>();
		m_ShadowTextMesh= transform.Find("shadow").GetComponent<TextMesh>();	
		m_LastFPS		= -1;
		
		InvokeRepeating("Reset", 1.0F, 1.0F);		
	}
	
	void Update () 
	{
		m_CurrentFPS++;
		string text = "FPS: " + (m_LastFPS==-1?"?":m_LastFPS.ToString()) + " (" + m_CurrentFPS + ")";
		m_TextMesh.text = text;
		m_ShadowTextMesh.text= text;	
	}
	
	private void Reset()
	{
		m_LastFPS		= m_CurrentFPS;
		m_CurrentFPS	= 0;
	}
}
