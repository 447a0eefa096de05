/*
 * Serves localized text. Initialize copies the serialized LocalStrings array into a static ID map,
 * and the static GetString looks up an ID and returns the entry for the static language index,
 * which Initialize sets to 0.
 */
using System;
using System.Security;

public class GameString : EL_Singleton<GameString>
{
	[Serializable]
	public class LocalStrings : EL_IDMapValue<string>, IComparable<LocalStrings>
	{
		//--------------------------------
		public string ID;
		/// <summary>
		/// Holds one text per language slot, indexed by sIndex.
		/// </summary>
		public string[] Strings = new string[4];
		//--------------------------------
		public LocalStrings()
		{
			ID = "";
			for (int i = 0; i < 4; i++)
			{
				Strings[i] = "";
			}
		}

		// For IIDMapValue
		public string GetID()
		{
			return ID;
		}

		// For IComparable
		public int CompareTo(LocalStrings other)
		{
			return ID.CompareTo(other.ID);
		}
	}

	public float[] characterSpacings;
	public float[] lineSpacings;
	public LocalStrings[] Strings;
	private static EL_IDMap<string, LocalStrings> sStringMap;
	private static int sIndex;
	private static LocalStrings[] sStrings = null;

	//--------------------------------
	public static void SetIndex(int iIndex)
	{
		sIndex = iIndex;
	}

	public static int GetIndex()
	{
		return sIndex;
	}

	//--------------------------------
	public static string GetString(string iID)
	{
		// An unknown ID returns null, as does an index past the entry's slots.
		if (!sStringMap.ContainsKey(iID))
		{
			return null;
		}

		LocalStrings localstr = sStringMap[iID];

		if (sIndex >= localstr.Strings.Length)
		{
			return null;
		}

		// Turns a literal backslash-n pair into a newline and <C> into a comma, then trims. For
		// example, A<C>B\nC with a trailing space becomes A,B, a line break, then C.
		return localstr.Strings[sIndex].Replace("\\n", "\n").Replace("<C>", ",").Trim();
	}

	//--------------------------------
	protected override void Initialize()
	{
		sStrings = Strings;

		sStringMap = new EL_IDMap<string, LocalStrings>(sStrings, "");
		sIndex = 0; // 日本語固定
		enabled = false;
	}
}
