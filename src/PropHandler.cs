/*
 * Keeps a list of registered props and puts all of them back in place and visible again on reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class PropHandler : Photon.MonoBehaviour {

	private static PropHandler m_Instance;
	public static PropHandler Instance {
		get {
			if (m_Instance == null)
				m_Instance = FindObjectOfType<PropHandler> ();
			return m_Instance;
		}
	}

	/// <summary>
	/// Created on the first register or reset call. Duplicates are kept, so a prop registered twice
	/// is reset twice.
	/// </summary>
	private List<Prop> m_Props;

	public void RegisterProp (Prop p_Prop) {
		if (m_Props == null)
			m_Props = new List<Prop> ();
		m_Props.Add (p_Prop);
	}

	public void ResetProps () {
		if (m_Props == null)
			m_Props = new List<Prop> ();
		for (int i=0;i<m_Props.Count;i++) {
			m_Props[i].ResetPosition();
			m_Props[i].Hide(false);
		}
	}
}
