/*
 * Label wrapper that sets an exSpriteFont's text and an optional alert effect. ALERT runs a
 * looping iTween value tween that pulses the text between near-white and red through
 * UpdateFontColor, and NONE stops it and leaves the text white.
 */
using UnityEngine;

public class EffectableLabel : MonoBehaviour 
{
    public enum Effect
    {
        NONE,
        ALERT
    }

    public GameObject m_labelObj;
    
    private exSpriteFont m_spriteFont;

    public void SetText (string text, Effect effect = Effect.NONE)
    {
        if (m_spriteFont == null)
        {
            // Looked up in m_labelObj's children on the first call, then cached.
            m_spriteFont = m_labelObj.GetComponentInChildren<exSpriteFont>();
        }
    
        m_spriteFont.text = text;
        SetColorAnimation(effect);
    }
    
    private void SetColorAnimation (Effect effect)
    {
        // The colour is reset to white before each effect, so a stopped alert does not leave the
        // text red.
        m_spriteFont.topColor = Color.white;
        m_spriteFont.botColor = Color.white;
        m_spriteFont.Commit();
    
        switch (effect)
        {
            case Effect.NONE:
                // Stopping tweens on this object first prevents alert loops from stacking across
                // repeated SetText calls.
                iTween.Stop(gameObject);
                break;
            case Effect.ALERT:
                iTween.Stop(gameObject);
                // Sends 0.9 to 0 over 0.5 seconds and back, forever; iTween calls UpdateFontColor
                // by name with each value.
                iTween.ValueTo(gameObject, iTween.Hash("from", 0.9f, "to", 0f, "time", 0.5f, "onupdate", "UpdateFontColor", "looptype", iTween.LoopType.pingPong));
                break;
        }
    }
    
    private void UpdateFontColor (float param)
    {
        // Red stays at 1 while green and blue follow param, so 0 gives pure red and 0.9 gives
        // almost white.
        m_spriteFont.topColor = new Color(1, param, param, 1);
        m_spriteFont.botColor = new Color(1, param, param, 1);
        m_spriteFont.Commit();
    }
}
