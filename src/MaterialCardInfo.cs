/*
 * Describes one material an evolution needs, linked through RealCardInfo to the player's own card
 * or to null when none is owned; each derived flag reads false when nothing is owned.
 */
using UnityEngine;

public class MaterialCardInfo
{
	public MaterialCardInfo(int id, string name, int attr, int rarity)
	{
		ID = id;
		Name = name;
		Attr = attr;
		Rarity = rarity;
	}

	public int ID { get; private set; }

	public string Name { get; private set; }

	public int Attr { get; private set; }

	public int Rarity { get; private set; }

	public bool IsFavorite
	{
		get { return Have ? RealCardInfo.favorite > 0 : false; }
	}

	public bool IsNew
	{
		get { return Have ? RealCardInfo.isNew == 0 : false; }
	}

	public bool IsInDeck
	{
		get { return Have ? RealCardInfo.IsInAnyDeck() : false; }
	}

	public bool Have
	{
		get { return RealCardInfo != null; }
	}

	public bool IsConsumable
	{
		// Usable as material only if owned, not a favorite and not in any deck.
		get { return Have && !IsFavorite && !IsInDeck; }
	}

	public Texture2D SmallTex { get; set; }

	public int HasCount;

	public bool IsSame(EditCardInfo info)
	{
		if (RealCardInfo == null || info == null) return false;
		// Compares references, not ids, so only the very same card object matches.
		return (object)info == (object)RealCardInfo;
	}

	public EditCardInfo RealCardInfo { get; set; }
}
