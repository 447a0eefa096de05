/*
 * Holds the list of enemy paths, hands them out by index, and regenerates their routes. Update
 * calls Initialize, so GenerateRoutePath runs for every path on every frame.
 */
using UnityEngine;
using System.Collections.Generic;

//-------------------------------------------------------------------------------
/*
 * 敵の移動経路の選択、当たり判定を行う場所
 */
//-------------------------------------------------------------------------------
public class DefenceField : MonoBehaviour {
    // 経路データ
    [SerializeField]
    private List<DefencePath> m_pathData;


    public DefencePath getPathData(int num)
    {
        // Only the upper bound is checked. An index at or past Count returns null, while a
        // negative index reaches the list indexer.
        if (num >= m_pathData.Count)
        {
            return null;
        }
        return m_pathData[num];
    }

    //-------------------------------------------------------------------------------
    /*
     * Public関数
     */
    //-------------------------------------------------------------------------------
    public void Initialize()
    {
        foreach (var path in m_pathData)
        {
            path.GenerateRoutePath();
        }
    }


    //-------------------------------------------------------------------------------
    /*
      * mono
      */
    //-------------------------------------------------------------------------------
    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        Initialize();
	}
}
