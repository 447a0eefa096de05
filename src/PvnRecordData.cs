/*
 * Pairs a rank with a count. Both values are set through the constructor rather than from JSON,
 * and the pair always passes validation.
 */
using UnityEngine;

public class PvnRecordData : AbstractData
{
  public int   rank;
  public int   num;

  public PvnRecordData (int rank , int num)
  {
    this.rank = rank;
    this.num  = num;
  }

  public void printData()
  {
    Debug.Log("rank: " + rank + ", num: " + num);
  }

  public override bool validateData()
  {
    return true;
  }
}
