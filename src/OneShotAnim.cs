/*
 * Plays one clip on the attached Animation and passes this GameObject to a callback when the clip
 * ends or StopAnimation is called. PlayAnim does nothing without an Animation, and an empty or
 * null clip name falls back to the component's default clip.
 */
using UnityEngine;
using System;
using System.Collections;

public class OneShotAnim : MonoBehaviour
{
    Action<GameObject> m_playComplete;
    string m_clipName;
    bool m_stopAnim = false;


    public void PlayAnim(string clipName, Action<GameObject> _delegate)
    {
        if (animation != null)
        {
            m_playComplete = _delegate;
            m_clipName = clipName;
            m_stopAnim = false;

            if (string.IsNullOrEmpty(m_clipName))
            {
                m_clipName = animation.clip.name;
            }

            StartCoroutine("OnPlayAnimation");
        }
    }

    public void StopAnimation()
    {
        m_stopAnim = true;
    }

    IEnumerator OnPlayAnimation()
    {
        if (animation != null)
        {
            animation.Play(m_clipName);

            while (true)
            {
                // The stop flag is checked before the playing state, so a requested stop always
                // halts the clip explicitly.
                if (m_stopAnim == true)
                {
                    animation.Stop(m_clipName);
                    break;
                }

                if(animation.IsPlaying(m_clipName) == false)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }

        }
        
        // The callback runs once and is then cleared. PlayAnim resets m_stopAnim, so an earlier
        // stop request does not cancel a new play.
        m_playComplete(gameObject);
        m_playComplete = null;
    }
}
