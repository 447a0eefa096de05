/*
 * Shows one card icon: it puts the texture on the card renderer and picks a frame by attribute and
 * rarity.
 */
using UnityEngine;

public class DeckCardSprite : MonoBehaviour {

    [SerializeField]
    private GameObject card;

    [SerializeField]
    private exSprite frame;

    [SerializeField]
    private exSprite ssCardEffect;

    public void SetCard(Texture2D texture, int attr, int rarity)
    {
        card.renderer.material.mainTexture = texture;
        Cards.ReplaceFrame(frame, attr, rarity);

        // Rarity 9 or 10 turns the effect on and 8 turns it off, so a reused icon never keeps an
        // old effect.
        if (rarity >= 9)
        {
            ssCardEffect.gameObject.SetActive(true);
        }
        else
        {
            ssCardEffect.gameObject.SetActive(false);
        }
    }
}
