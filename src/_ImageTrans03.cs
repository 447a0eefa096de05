/*
 * Makes a sprite's alpha pulse forever between 0.9 and 0, so the sprite is fully invisible at the
 * low point; each way takes 0.5 s.
 */
using UnityEngine;

public class _ImageTrans03 : MonoBehaviour
{
    private exSprite sprite;

    void Awake()
    {
        // The sprite is cached in Awake, so it is set before Start begins the tween that uses it.
        sprite = this.gameObject.GetComponent<exSprite>();
    }

    void Start()
    {
        SetAlphaPingPong();
    }

    void SetAlphaPingPong()
    {
        iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", 0.9f,
                "to", 0f,
                "time", 0.5f,
                "onupdate", "UpdateFader",
                "looptype", iTween.LoopType.pingPong
        ));
    }

    void UpdateFader(float param)
    {
        // Only the alpha changes; RGB is read back from the sprite on each update.
        sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, param);
        sprite.Commit();
    }
}
