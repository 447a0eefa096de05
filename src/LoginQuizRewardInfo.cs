/*
 * Builds reward objects from JSON. ParseReward reads the object under the given key and picks the
 * reward type from whichever known field it finds first: card, crystal, money, then friendPoint.
 * Each subclass fixes its Type in its constructor and fills an amount and a display text, and the
 * caller's Kind is attached afterwards through the chainable SetKind.
 */
using UnityEngine;

public class LoginQuizRewardInfo {
	// 報酬データのフィールド名
	public static readonly string REWARD_CARD = "card";
	public static readonly string REWARD_CRYSTAL = "crystal";
	public static readonly string REWARD_MONEY = "money";
	public static readonly string REWARD_FRIENDPOINT = "friendPoint";

	// データ(JSONObject)からRewardを生成
	public static Reward ParseReward( string key, JSONObject src, Reward.Kind kind)
	{
		// A missing key, or a data object with none of the four fields, yields null, so callers
		// must handle null.
		if ( !src.HasField( key) ) {
			return null;
		}
		JSONObject data = src.GetField( key);
		if ( data.HasField( REWARD_CARD) ) {
			return new RewardCard( data.GetField( REWARD_CARD)).SetKind( kind);
		}
		else if ( data.HasField( REWARD_CRYSTAL) ) {
			// Amount fields fall back to 0 when they cannot be read as an int.
			return new RewardCrystal( data.GetInt( REWARD_CRYSTAL, 0)).SetKind( kind);
		}
		else if ( data.HasField( REWARD_MONEY) ) {
			return new RewardMoney( data.GetInt( REWARD_MONEY, 0)).SetKind( kind);
		}
		else if ( data.HasField( REWARD_FRIENDPOINT) ) {
			return new RewardFriendPoint( data.GetInt( REWARD_FRIENDPOINT, 0)).SetKind( kind);
		}
		else {
			return null;
		}
	}

	public class Reward
	{
		public enum Type
		{
			Card = 0,
			Crystal,
			Money,
			FriendPoint,
			Max
		}
		public enum Kind
		{
			CORRECT = 0,
			COUNT,
			NEXT_COUNT,
			MISS,
			MAX
		}
		/// <summary>
		/// Fixed by the subclass constructor; the kind is only set later through SetKind.
		/// </summary>
		private Type _type;
		private Kind _kind;
		protected int _num;
		protected string _text = string.Empty;

		protected Reward( Type type)
		{
			_type = type;
		}

		public Type type
		{
			get { return _type; }
		}

		public Kind kind
		{
			get { return _kind; }
		}

		/// <summary>
		/// Returns this, so a reward can be created and given its kind in one expression.
		/// </summary>
		public Reward SetKind( Kind k)
		{
			_kind = k;
			return this;
		}

		public int num {
			get { return _num; }
		}

		public string Text {
			get { return _text; }
		}

	}

	public class RewardCard : Reward
	{
		public CardData _data = new CardData();

		public RewardCard() : base( Reward.Type.Card) {}

		public RewardCard( JSONObject src) : this()
		{
			_data.json2CardData( src);
			// A card reward's text is the card name, and its num stays 0.
			_text = _data.name;
		}
	}

	public class RewardMoney : Reward
	{
		public RewardMoney() : base( Reward.Type.Money) {}
		public RewardMoney( int src) : this()
		{
			_num = src;
			// The localized format string receives the amount as argument {0}; crystal and friend
			// point rewards follow the same pattern.
			_text = string.Format( GameString.GetString( "SYS_MONEY_UNION"), _num);
		}
	}

	public class RewardCrystal : Reward
	{
		public RewardCrystal() : base( Reward.Type.Crystal) {}
		public RewardCrystal( int src) : this()
		{
			_num = src;
			_text = string.Format( GameString.GetString( "SYS_CRYSTAL_UNION"), _num);
		}
	}

	public class RewardFriendPoint : Reward
	{
		public RewardFriendPoint() : base( Reward.Type.FriendPoint) {}
		public RewardFriendPoint( int src) : this()
		{
			_num = src;
			_text = string.Format( GameString.GetString( "SYS_FP_UNION"), _num);
		}
	}
}
