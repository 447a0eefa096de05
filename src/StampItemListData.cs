/*
 * Parses a JSON array into StampPresentData entries, drops those that carry no reward, and exposes
 * the kept list.
 */
using System.Collections;

//Stampから呼ばれるエリアのプレゼント要StampItemlist
public class StampItemListData : AbstractData
{
	private  System.Collections.ArrayList stampPresentDataArrayList = new System.Collections.ArrayList();

	public StampItemListData() : base()
	{
	}

	public override void json2Data(JSONObject jsonObject)
	{
		// Expects the object itself to be an array. Results are appended, so a second call adds to
		// the earlier entries.
		System.Collections.ArrayList list = jsonObject.list;
		for (int i = 0; i < list.Count; i++)
		{
			StampPresentData data = new StampPresentData();
			data.json2Data((JSONObject) list[i]);
			if (data.validateData())
			{
				stampPresentDataArrayList.Add(data);
			}
			
		}
	}

	public System.Collections.ArrayList getStampPresentDataArrayList()
	{
		// Returns the internal list itself, so changes made by a caller alter this object's
		// contents.
		return stampPresentDataArrayList;
	}

	public void printData()
	{
		for (int i = 0; i < stampPresentDataArrayList.Count; i++)
		{
			UnityEngine.Debug.Log("*****"+i);
			StampPresentData dataItem = (StampPresentData)stampPresentDataArrayList[i];
			dataItem.printData();
		}
	}
	
	public override bool validateData()
	{
		return true;
	}
}
