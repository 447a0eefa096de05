/*
 * Flashes the quest background like lightning at random intervals, and on longer flashes plays a
 * delayed thunder sound. Start dims the background multiplier and clears the additive color.
 * Update counts down spaceTime and then starts an iTween value tween from 0 to 1, which calls
 * ThrowColor every step and ThunderEnd at the end. The isThunder and isPlaySEWait flags block a
 * new flash until both the tween and any pending sound have finished.
 */
using UnityEngine;
using System.Collections;

public class ThunderFunc : MonoBehaviour
{
    bool isThunder = false;
    bool isPlaySEWait = false;
    float spaceTime;
    Color backColor = Color.black;

	// Use this for initialization
	void Start ()
    {
        // This is the integer overload of Random.Range, so the first wait is a whole number of
        // seconds from 2 to 14. ThunderEnd later uses float waits from 2 to 15.
        spaceTime = Random.Range(2, 15);

        if (QuestManager.GetInstance() != null)
        {
            QuestManager.GetInstance().mulBGColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
            QuestManager.GetInstance().addBGColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (QuestManager.GetInstance() == null)
        { return; }

        if (!isThunder && !isPlaySEWait)
        {
            if (spaceTime <= 0.0f)
            {
                float time = Random.Range(0.3f, 0.8f);
                backColor = QuestManager.GetInstance().addBGColor;
                // The additive color jumps to white at once, and ThrowColor fades it back.
                QuestManager.GetInstance().addBGColor = Color.white;
                // easeOutBack overshoots past 1, but Color.Lerp clamps t, so the overshoot holds
                // the default color.
                iTween.ValueTo
                (
                    gameObject,
                    iTween.Hash
                    (
                        "from", (float)0.0,
                        "to", (float)1.0,
                        "time", time,
                        "easetype", iTween.EaseType.easeOutBack,
                        "onupdate", "ThrowColor",
                        "oncomplete", "ThunderEnd"
                    )
                );
                spaceTime = 0.0f;
                isThunder = true;

                // Only flashes longer than 0.6 s get a sound, delayed by (1 - time) * 3. For
                // example, a time of 0.7 waits 0.9 s and a time of 0.8 waits 0.6 s.
                if (time > 0.6f)
                {
                    StartCoroutine("PlaySE", (1.0f - time) * 3);
                    isPlaySEWait = true;
                }
            }
            else
            {
                spaceTime -= Time.deltaTime;
            }
        }
	}

    void ThrowColor(float value_)
    {
        if (QuestManager.GetInstance() == null)
        { return; }

        QuestManager.GetInstance().addBGColor = Color.Lerp(Color.white, QuestManager.GetInstance().defaultAddBGColor, value_);
    }

    void ThunderEnd()
    {
        isThunder = false;
        spaceTime = Random.Range(2.0f, 15.0f);
        // The background is set to the default color, so the flash ends cleanly even if the last
        // ThrowColor value fell short of it.
        QuestManager.GetInstance().addBGColor = QuestManager.GetInstance().defaultAddBGColor;
    }
    
    private IEnumerator PlaySE(float time)
    {
        yield return new WaitForSeconds(time);

        SoundManager.GetInstance().PitchChangePlay(SoundManager.SE.BG_Thunder);

        // Clearing the flag here lets Update start the next countdown.
        isPlaySEWait = false;
        yield break;
    }
}
