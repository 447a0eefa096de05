/*
 * Turns a drawn card's rarity and attribute into presentation choices: start type, temple colour,
 * light flags, a break flag and two colour-change slots. setup must run before the getters mean
 * anything; until then they return the field defaults. Two of the choices are random through
 * Unity's Random.Range, so repeated setup calls with the same rarity can differ.
 */
using UnityEngine;

public class GachaMatrix
{
	private GachaMatrix.StartType m_startType = StartType.NORMAL;
	private GachaMatrix.TempleType m_templeType = TempleType.GREEN;
	private GachaMatrix.BoardType m_boardType = BoardType.GREEN;
	
	private int			m_lightType = 0;
	private bool		m_isBreak = false;
	/// <summary>
	/// Values read by getColorChange with index 0 or 1; any other index throws
	/// IndexOutOfRangeException.
	/// </summary>
	private int[]		m_colorChange = new int[2];
	
	private enum Type
	{
		B = 0,
		BP,
		A,
		AP,
		S,
		SP,
		SS,
		
		MAX,
	}
	
	private struct RareMatrix
	{
		public int lightType;
		
		public RareMatrix( int _light )
		{
			lightType = _light;
		}
	}
	
	/// <summary>
	/// Indexed by the integer value of Type, so the row order must match Type from B to SS. KIRA is
	/// set for every row, LIGHT_A from A upward and LIGHT_B from S upward.
	/// </summary>
	private static readonly RareMatrix[] m_matrix = new RareMatrix[]
	{
		new RareMatrix(																(int)GachaLightType.KIRA  ),   //  B 
		new RareMatrix(																(int)GachaLightType.KIRA  ),   //  B+
        new RareMatrix(								(int)GachaLightType.LIGHT_A |(int)GachaLightType.KIRA ),   //  A
        new RareMatrix(								(int)GachaLightType.LIGHT_A |(int)GachaLightType.KIRA ),   //  A+
        new RareMatrix(	(int)GachaLightType.LIGHT_B |(int)GachaLightType.LIGHT_A |(int)GachaLightType.KIRA ),   //  S
        new RareMatrix(	(int)GachaLightType.LIGHT_B |(int)GachaLightType.LIGHT_A |(int)GachaLightType.KIRA ),   //  S+
        new RareMatrix(	(int)GachaLightType.LIGHT_B |(int)GachaLightType.LIGHT_A |(int)GachaLightType.KIRA ),   //  SS
	};

	[System.Flags]
	private enum GachaLightType
	{
		KIRA		= ( 1 << 0 ),
		LIGHT_A		= ( 1 << 1 ),
		LIGHT_B		= ( 1 << 2 ),
	};
	
	public enum StartType
	{
		NORMAL = 0,
		RARE,
	}
	
	public enum TempleType
	{
		GREEN = 0,
		PURPLE,
		YELLOW,
		
		/// <summary>
		/// The aliases share values with the colours, so the attribute names and the colours
		/// compare equal.
		/// </summary>
		ATTR_FIRE		= GREEN,
		ATTR_WATER		= PURPLE,
		ATTR_THUNDER	= YELLOW,
	}
	
	public enum BoardType
	{
		GREEN = 0,
		SILVER,
		GOLD,
		
		MAX,
	}

	
	public GachaMatrix.StartType getStartType()
	{
		return ( m_startType );
	}
	
	public GachaMatrix.TempleType getTempleType()
	{
		return ( m_templeType );
	}
	
	public GachaMatrix.BoardType getBoardType()
	{
		return ( m_boardType );
	}
	
	public bool checkLightKira()
	{
		return ( ( m_lightType & (int)GachaLightType.KIRA ) != 0 );
	}
	
	public bool checkLightA()
	{
		return ( ( m_lightType & (int)GachaLightType.LIGHT_A ) != 0 );
	}
	
	public bool checkLightB()
	{
		return ( ( m_lightType & (int)GachaLightType.LIGHT_B ) != 0 );
	}
	
	public bool checkBreak()
	{
		return ( m_isBreak );
	}
	
	public int getColorChange( int idx )
	{
		return ( m_colorChange[ idx ] );
	}

	public void setup( Consts.RARITY rare , int attr )
	{
		GachaMatrix.Type type = this.getMatrixType( rare );

		// 始動映像
		m_startType = StartType.NORMAL;
		// The integer Random.Range excludes its maximum, so it returns 0 to 99, and the test
		// passes for 20 of those 100 values.
		if( ( rare >= Consts.RARITY.A ) && ( Random.Range( 0 , 100 ) < 20 ) )
		{
			m_startType = StartType.RARE;
		}
		
		// 神殿属性
		if( attr == 0 )
		{
			m_templeType = TempleType.GREEN;
		}
		else if( attr == 1 )
		{
			m_templeType = TempleType.PURPLE;
		}
		else
		{
			m_templeType = TempleType.YELLOW;
		}

		// 光エフェクト
		m_lightType = m_matrix[ (int)type ].lightType;
		
		// ガチャ進捗プレート発光
		m_isBreak = this.checkBoardBreak( rare );

		// 共通
		m_boardType = BoardType.GREEN;
		// The board always stays GREEN, and plain B keeps both colour slots at 0.
		m_colorChange[ 0 ] = m_colorChange[ 1 ] = 0;
		
		// B+
		if( type == Type.BP )
		{
			// どちらかに色変化
			int flag = Random.Range( 0 , 2 );
			// Random.Range(0, 2) returns 0 or 1: flag 0 gives [0, 1] and flag 1 gives [1, 0], so
			// exactly one slot changes.
			m_colorChange[ 0 ] = ( flag == 0 ) ? 0 : 1;
			m_colorChange[ 1 ] = ( flag == 1 ) ? 0 : 1;
		}
		
		// A
		// A+
		// S
		// S+
		// SS
		else if( type >= Type.A )
		{
			// S
			// S+
			// SS
			if( ( type >= Type.S ) && ( Random.Range( 0 , 100 ) < 50 ) )
			{
				m_colorChange[ 0 ] = 0;
				m_colorChange[ 1 ] = 2;	// 金
			}
			else
			{
				m_colorChange[ 0 ] = 1;	// 銀
				m_colorChange[ 1 ] = 1;	// 銀
			}
		}

		Debug.Log( "Gacha Routine: start:" + m_startType
					  + " Temple:" + m_templeType
					  + " Board:" + m_boardType
					  + " Break;" + m_isBreak
					  );
	}
	
	private Type getMatrixType( Consts.RARITY rare )
	{
		// A rarity that matches no branch falls back to B, and anything at or above SS maps to SS.
		Type type = Type.B;
		
		if( rare == Consts.RARITY.B )
		{
			type = Type.B;
		}
		else if( rare == Consts.RARITY.B_PLUS )
		{
			type = Type.BP;
		}
		else if( rare == Consts.RARITY.A )
		{
			type = Type.A;
		}
		else if( rare == Consts.RARITY.A_PLUS )
		{
			type = Type.AP;
		}
		else if( rare == Consts.RARITY.S )
		{
			type = Type.S;
		}
		else if( rare == Consts.RARITY.S_PLUS )
		{
			type = Type.SP;
		}
		else if( rare >= Consts.RARITY.SS )
		{
			type = Type.SS;
		}

		return ( type );
	}

	// ガチャ進捗プレート発光
	private bool checkBoardBreak( Consts.RARITY rare )
	{
		// True for B+ and above, so only rarities below B+ skip the break.
		if( rare >= Consts.RARITY.B_PLUS )
		{
			return ( true );
		}
		
		return ( false );
	}
}
