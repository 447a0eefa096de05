/*
 * Represents one past ranking event in a history list: its id, name, banner, date string, the
 * player's rank and points, and whether totals were counted daily or over an interval. Instances
 * compare by event id, so a list of them can be sorted. validateData rejects an entry with a zero
 * id or an empty name, banner or date.
 */
using UnityEngine;
using System;

public class PvnEventHistoryData : AbstractData , IComparable<PvnEventHistoryData>
{
  /// <summary>
  /// DAILY is 0 and INTERVAL is 1, matching the integer read from calculationType.
  /// </summary>
  public enum EvType
  {
    DAILY,
    INTERVAL,
  }

  public int pvnEventId = 0;
  public string pvnEventName = string.Empty;
  public EvType calculationType;
  public string bannerImg = string.Empty;
  public string pvnEventDate = string.Empty;
  public int rank = 0;
  public int point = 0;

  public override void json2Data(JSONObject jsonObject)
  {
    pvnEventId     = getJsonIntField(jsonObject, "pvnEventId");
    pvnEventName   = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "pvnEventName"));
    bannerImg      = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "bannerImg"));
    // The cast does no range check, so a value such as 2 is stored as an unnamed EvType and prints
    // as 2.
    calculationType = (EvType)getJsonIntField(jsonObject, "calculationType");
    pvnEventDate   = convertJSONUnicode2UTF8WithoutEncoding ( getJsonStrField ( jsonObject, "pvnEventDate"));
    rank           = getJsonIntField(jsonObject, "rank");
    point          = getJsonIntField(jsonObject, "point");
  }
  

  /**
   *  mockAPIでレスポンスを判定するために使用する
   */
  public override bool validateData ()
  {
    return ( pvnEventId != 0 
             && !string.IsNullOrEmpty(pvnEventName) 
             && !string.IsNullOrEmpty(bannerImg) 
             && !string.IsNullOrEmpty(pvnEventDate));
  }
  

  public override string ToString ()
  {
    string str = " pvnEventId:" + pvnEventId +
                 " pvnEventName:" + pvnEventName + 
                 " bannerImg:" + bannerImg + 
                 " calculationType:" + calculationType + 
                 " pvnEventDate:" + pvnEventDate +
                 " rank:" + rank + 
                 " point:" + point;
    return str;
  }

  public int CompareTo (PvnEventHistoryData other)
  {
    // Sorts ascending by pvnEventId; for example, ids 7, 3, 5 sort to 3, 5, 7. A null other throws
    // NullReferenceException.
    return pvnEventId.CompareTo(other.pvnEventId);
  }

}
