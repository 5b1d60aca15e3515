/*
 * Scales a particle effect to a quality percentage by hiding some parts and cutting each system's
 * particle cap. Awake records the original maxParticles of the root system and every part, so
 * SetQuality always scales from those originals rather than compounding earlier cuts. SetQuality
 * therefore needs Awake to have run.
 */
using UnityEngine;
using System.Collections.Generic;

public class ParticleEffect : MonoBehaviour
{
    public GameObject[] m_Parts;

    Dictionary<ParticleSystem, int>    m_DefaultMaxParticles;

    //--------------------------------------------------------------------------------------
    public void Awake()
    {
        m_DefaultMaxParticles = new Dictionary<ParticleSystem, int>();

        // The root and every part need a ParticleSystem; a part on the root object would add a
        // duplicate key and throw.
        m_DefaultMaxParticles.Add(GetComponent<ParticleSystem>(), GetComponent<ParticleSystem>().maxParticles);

        for (int i = 0; i < m_Parts.Length; ++i)
        {
            m_DefaultMaxParticles.Add(m_Parts[i].GetComponent<ParticleSystem>(), m_Parts[i].GetComponent<ParticleSystem>().maxParticles);
        }
    }

    //--------------------------------------------------------------------------------------
    public void SetQuality(float p_Percent)
    {
        HideParts(p_Percent);

        SetMaxParticles(p_Percent);
    }

    //--------------------------------------------------------------------------------------
    void HideParts(float p_Percent)
    {
        // Part 0 is never hidden. Part i stays active when (i+1)/(n+1)*100 <= percent: with 4
        // parts at 50%, part 1 (40) stays, parts 2 (60) and 3 (80) are hidden.
        for (int i = 1; i < m_Parts.Length; ++i)
        {
            m_Parts[i].gameObject.SetActive((float)(i + 1) / (float)(m_Parts.Length + 1) * 100.0f <= p_Percent);
        }
    }

    //--------------------------------------------------------------------------------------
    void SetMaxParticles(float p_Percent)
    {
        foreach(KeyValuePair<ParticleSystem, int> element in m_DefaultMaxParticles)
        {
            // Rounding up then flooring at 1 keeps every system emitting: a default of 10 at 5%
            // gives ceil(0.5) = 1, and at 0% gives 0, raised to 1.
            element.Key.maxParticles = (int)Mathf.Ceil((float)element.Value * (p_Percent / 100.0f));
            if (element.Key.maxParticles < 1)
                element.Key.maxParticles = 1;
        }
    }
}
