/*
 * Fills a fixed row of card slots from parallel arrays of textures, attributes and rarities.
 */
using UnityEngine;

public class DeckHolder : MonoBehaviour {

    [SerializeField] private DeckCardSprite[] cards;

    public void SetIcons(Texture2D[] textures, int[] attrs, int[] raritys)
    {
        for (int i = 0; i < cards.Length; i++)
        {
            // Slot i is shown only when both textures and attrs reach index i: with 3 textures and
            // 5 slots, slots 3 and 4 are hidden.
            if (textures.Length > i && attrs.Length > i)
            {
                cards[i].gameObject.SetActive(true);
                cards[i].SetCard(textures[i], attrs[i], raritys[i]);
            }
            else
            {
                cards[i].gameObject.SetActive(false);
            }
        }
    }
}
