/*
 * Caches card textures in three dictionaries keyed by card ID, one per Size, reached through
 * GetDict. Register adds or overwrites entries, and Load and Have read them. Release and Clear
 * destroy textures through Utils.DestroyTexture and drop their keys. Both skip any card ID listed
 * by SetReleaseLockCardIDs, unless Clear is told to ignore the lock.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class EditCardTextureManager : EL_Singleton<EditCardTextureManager>
{
	private Dictionary<int, Texture2D> smalls = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> middles = new Dictionary<int, Texture2D>();
	private Dictionary<int, Texture2D> middleFrames = new Dictionary<int, Texture2D>();

	private List<int> m_releaseLockCardID = new List<int>();

	public enum Size
	{
		SMALL,
		MIDDLE,
		MIDDLE_FRAME,
	}
	
	protected override void Initialize()
	{

	}

	private Dictionary<int, Texture2D> GetDict( Size size )
	{
		if ( size == Size.SMALL ) return smalls;
		if ( size == Size.MIDDLE ) return middles;
		if ( size == Size.MIDDLE_FRAME ) return middleFrames;
		return null;
	}

	public void Register( int cardID, Texture2D tex, Size size )
	{
		Dictionary<int,Texture2D> dict = GetDict( size );
		if ( dict == null ) return;

		// An existing entry is overwritten without destroying the previous texture.
		if ( dict.ContainsKey( cardID ) )
		{
			dict[cardID] = tex;
			return;
		}

		dict.Add( cardID, tex );
	}

	public bool Have( int cardID, Size size )
	{
		Dictionary<int,Texture2D> dict = GetDict( size );
		if ( dict == null ) return false;

		// A key holding null counts as not present.
		if ( dict.ContainsKey( cardID ) )
		{
			return dict[cardID] != null;
		}

		return false;
	}

	public Texture2D Load( int cardID, Size size )
	{
		Dictionary<int,Texture2D> dict = GetDict( size );
		if ( dict == null ) return null;

		if ( ! dict.ContainsKey( cardID ) ) return null;
		return dict[cardID];
	}

	public void Release( int cardID, Size size )
	{
		// Locked card IDs are skipped before the size lookup, so a locked texture survives Release
		// for every size.
		if ( IsReleaseLock( cardID ) ) return;

		Dictionary<int,Texture2D> dict = GetDict( size );
		if ( dict == null ) return;

		if ( ! dict.ContainsKey( cardID ) ) return;

		Texture2D[] textures = {
			dict[cardID]
		};
		Utils.DestroyTexture( ref textures );
		dict[cardID] = null;
		dict.Remove( cardID );
	}

	public void Clear( Size size, bool ignoreReleaseLock = false )
	{
		Dictionary<int,Texture2D> dict = GetDict( size );
		if ( dict == null ) return;

		// Keys are copied first because removing entries while enumerating dict.Keys would throw
		// InvalidOperationException.
		int[] cardIDs = dict.Keys.ToArray();
		List<Texture2D> list = new List<Texture2D>();

		for ( int i = 0; i < cardIDs.Length; ++i )
		{
			int cardID = cardIDs[i];
			if ( ! dict.ContainsKey( cardID ) ) continue;
			// Locked IDs keep their textures unless ignoreReleaseLock is true.
			if ( ! ignoreReleaseLock )
			if ( IsReleaseLock( cardID ) ) continue;

			list.Add( dict[cardID] );
			dict.Remove( cardID );
		}

		Texture2D[] textures = list.ToArray();
		Utils.DestroyTexture( ref textures );
	}

	/// <summary>
	/// カード解放抑止
	/// </summary>
	public void SetReleaseLockCardIDs( int[] lockCardIDs )
	{
		// Replaces the whole lock list rather than adding to it; duplicates are dropped, and a
		// null array makes Distinct throw ArgumentNullException.
		m_releaseLockCardID = System.Linq.Enumerable.Distinct( lockCardIDs ).ToList();
	}

	/// <summary>
	/// カード解放抑止判定
	/// </summary>
	private bool IsReleaseLock( int cardID )
	{
		return ( m_releaseLockCardID.Contains( cardID ) );
	}

	public void PrintTextureAll()
	{
		Debug.Log("--- managing card textures ---");
		PrintTexture( Size.SMALL );
		PrintTexture( Size.MIDDLE );
		PrintTexture( Size.MIDDLE_FRAME );
	}

	private void PrintTexture( Size size )
	{
		Dictionary<int,Texture2D> dict = GetDict( size );
		string text = string.Empty;
		
		// A null dictionary leaves text empty, so that size is logged as empty.
		if ( dict != null )
		foreach( var kvp in dict )
		{
			text += string.Format("{0} {1}\n", kvp.Key, kvp.Value);
		}

		if ( string.IsNullOrEmpty( text ) )
		{
			Debug.Log( size + " empty");
		}
		else
		{
			Debug.Log( string.Format("{0} : {1} \n{2}", size, dict.Count, text ));
		}
	}
}
