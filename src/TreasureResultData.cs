/// <summary>
/// Pairs a treasure step number with a result code; it has no parser and accepts any values.
/// </summary>
public class TreasureResultData : AbstractData
{
	public int stepNum; //正解か不正解どちらかで設定時にしているので、ゲストの場合初期化時に値をいれていない。
	
	public int result;
	
	public TreasureResultData() : base()
	{
	}

	public TreasureResultData(int stepNum, int result) : base()
	{
		this.stepNum = stepNum;
		this.result = result;
	}
	
	public override bool validateData()
	{
		return true;
	}
}
