/*
 * Shows a loading panel with a description and a bar filled through the bar material's _CutOff
 * value. Initialize and Deinitialize return early when the panel is already in that state, so a
 * second Initialize keeps the first description. UpdateProgress is ignored while the panel is
 * hidden.
 */
using UnityEngine;
using TMPro;

public class LoadingBarHandler : MonoBehaviour
{
	private static LoadingBarHandler m_Instance;

	public Transform  m_Holder;
	public Transform  m_Bar;
	public TextMeshPro  m_Desc;

	private SpriteRenderer m_BarRenderer;

	public static LoadingBarHandler Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<LoadingBarHandler>();
			}

			return m_Instance;
		}
	}

	public bool IsVisible
	{
		get { return m_Holder.gameObject.activeSelf; }
	}

	private void Start()
	{
		m_BarRenderer = m_Bar.GetComponent< SpriteRenderer >();
	}

	public void Initialize(string p_Desc)
	{
		if (m_Holder.gameObject.activeSelf)
			return;

		m_Holder.gameObject.SetActive(true);

		m_Desc.text = p_Desc;

		UpdateProgress(0f);
	}

	public void Deinitialize()
	{
		if (!m_Holder.gameObject.activeSelf)
			return;

		m_Holder.gameObject.SetActive(false);
	}

	public void UpdateProgress(float p_Progress)
	{
		if (!m_Holder.gameObject.activeSelf)
			return;

		Color col = Color.white;
		col.g = p_Progress;

		// Progress goes straight to the shader cutoff, e.g. 0.4 sets _CutOff to 0.4; reading
		// material gives the renderer its own material instance.
		m_BarRenderer.material.SetFloat("_CutOff", p_Progress);
	}
}
