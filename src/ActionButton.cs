/*
 * Switches one action button between a survivor look and a hunter look. It picks sprite pairs,
 * turns the Joystick on the same object and the gradient overlay on or off, and sets whether sound
 * plays. It also feeds a fill ratio to the gradient's material.
 */
using UnityEngine;

public class ActionButton : Button {
    [Header("Components")]
    public SpriteRenderer m_SubSprite;
    public SpriteRenderer m_GradientSprite;

    [Header("Survivor Sprites")]
    public Sprite[] m_ActionButtonSurvivorNoneSprite;
    public Sprite[] m_ActionButtonSurvivorAlienSprite;
    public Sprite[] m_ActionButtonSurvivorPropSprite;

    [Header("Hunter Sprites")]
    public Sprite[] m_ActionButtonHunterSprite;

    public enum SurvivorState {
        None = 0,
        Alien = 1,
        Prop = 2
    }

    /// <summary>
    /// Alien and Prop read elements 0 and 1 of their arrays, so each array needs at least two
    /// sprites. None reads one sprite and leaves the button inactive. Prop does not touch the sub
    /// sprite, so a sub sprite set earlier stays visible.
    /// </summary>
    public void SetForSurvivor(SurvivorState p_State = SurvivorState.None) {
        if(p_State == SurvivorState.None)
        {
            SetSubSprite(null);
            SetSprite(m_ActionButtonSurvivorNoneSprite[0]);
            SetActive(false);
        }
        else if(p_State == SurvivorState.Alien)
        {
            SetSubSprite(null);
            SetSprite(m_ActionButtonSurvivorAlienSprite[0], m_ActionButtonSurvivorAlienSprite[1]);
            SetActive(true);
        } 
        else if(p_State == SurvivorState.Prop)
        {
            SetSprite(m_ActionButtonSurvivorPropSprite[0], m_ActionButtonSurvivorPropSprite[1]);
            SetActive(true);
        }

        SetPlaySound(true);
        GetComponent<Joystick>().SetActive(false);

        m_GradientSprite.gameObject.SetActive(true);
    }

    public void SetForHunter() {
        SetSprite(m_ActionButtonHunterSprite[0], m_ActionButtonHunterSprite[1]);
        SetActive(true);
        GetComponent<Joystick>().SetActive(true);
        SetSubSprite(null);
        SetPlaySound(false);
        m_GradientSprite.gameObject.SetActive(false);
    }

    public void SetSubSprite(Sprite p_Sprite) {
        m_SubSprite.sprite = p_Sprite;
    }

    public void SetGradientRatio(float p_Ratio) {
        // Reading .material gives this renderer its own material instance, so the _Scale value
        // affects only this button's gradient.
        m_GradientSprite.material.SetFloat("_Scale", p_Ratio);
    }
}
