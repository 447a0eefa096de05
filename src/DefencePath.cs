/*
 * Maps a progress value from 0 to 1 onto a route through the ordered DefencePathNode list and
 * returns a local position. GenerateRoutePath caches one length per segment, stretched by the node
 * param on SPEED nodes, plus their total. GetBetweenPath spreads progress over those lengths to
 * pick a segment and a fraction within it, so it relies on GenerateRoutePath having run after the
 * nodes were placed. Routes of fewer than three nodes are interpolated linearly, longer ones with
 * a cubic Hermite curve using Catmull-Rom style tangents, and the route can be drawn with a
 * LineRenderer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DefencePath : MonoBehaviour
{
	[SerializeField]
	private bool								m_isDrawLine;		// ライン描画。

	[SerializeField]
	private List<DefencePathNode>				m_pathList;			// ルート群。

	private float								m_pathTotalLength;	// ルート全長。
	/// <summary>
	/// One entry per pair of neighbouring nodes, so it holds one item fewer than m_pathList.
	/// </summary>
	private List<float>							m_pathLength = new List<float>();	// ルート距離リスト。

	// ライン描画用。
	private LineRenderer						m_pathLine;
	private bool								m_isLineCreate;

	// Use this for initialization
	void Start ()
	{
		// Local space matches the node localPosition values that GetPathTarget returns.
		m_pathLine = this.gameObject.AddComponent<LineRenderer>();
		m_pathLine.useWorldSpace = false;
		m_isLineCreate = false;

		return;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// ライン描画更新。
		if(m_isDrawLine)
		{
			if(!m_isLineCreate)
			{
				m_pathLine.enabled = true;

				// The line is built once from 20 samples at progress 0, 0.05 up to 0.95; turning
				// m_isDrawLine off clears m_isLineCreate so the line is rebuilt, picking up moved
				// nodes, when it is turned on again.
				m_pathLine.SetVertexCount(20);

				for(var index = 0; index < 20; index++)
				{
					Vector3 vec = GetPathTarget( (0.05f * index) );
					m_pathLine.SetPosition (index, vec);
				}

				m_isLineCreate = true;
			}
		}
		else
		{
			m_pathLine.enabled = false;
			m_isLineCreate = false;
		}
	
		return;
	}

	/// <summary>
	/// ルート上のノードタイプを取得する。
	/// </summary>
	public DefencePathNode.Type getNodeType(float time)
	{
		int pathNo;
		float div;
		
		GetBetweenPath(time, out pathNo, out div);

		return getNodeType(pathNo);
	}
	
	/// <summary>
	/// ルート上のパラメータを取得する。
	/// </summary>
	public float getNodeParam(float time)
	{
		int pathNo;
		float div;
		
		GetBetweenPath(time, out pathNo, out div);
		
		return getNodeParam(pathNo);
	}

	/// <summary>
	/// ルート上のノードタイプを取得する。
	/// </summary>
	public DefencePathNode.Type getNodeType(int pathNo)
	{
		return m_pathList[pathNo].GetNodeType ();
	}

	/// <summary>
	/// ルート上のパラメータを取得する。
	/// </summary>
	public float getNodeParam(int pathNo)
	{
		return m_pathList[pathNo].getParam ();
	}

	/// <summary>
	/// 経路作成。
	/// </summary>
	public void GenerateRoutePath()
	{
		m_pathTotalLength = 0.0f;
		m_pathLength.Clear ();

		for(var index = 0; index < m_pathList.Count - 1; index++)
		{
			Vector3 firstVec = m_pathList[index].gameObject.transform.localPosition;
			Vector3 secondVec = m_pathList[index + 1].gameObject.transform.localPosition;

			float length = Vector3.Distance(firstVec, secondVec);

			// もし減速区間だったら、距離にパラメータをかける
			if(m_pathList[index].GetNodeType () == DefencePathNode.Type.SPEED)
			{
				// A 5-unit segment after a SPEED node with param 2 counts as 10, taking a larger
				// share of the progress range, so a mover advancing progress evenly covers it more
				// slowly.
				length *= m_pathList[index].getParam ();
			}

			m_pathLength.Add (length);
			m_pathTotalLength += length;
		}

		return;
	}

	/// <summary>
	/// 経路全体の場所を取得する / 0~1
	/// </summary>
	public Vector3 GetPathTarget(float time)
	{
		// Fewer than three nodes give straight lines; otherwise the segment found by
		// GetBetweenPath is curved.
		if(m_pathList.Count < 3)
		{
			return GetLinearPath(time);
		}
		else
		{
			float div;
			int pathNo;
			
			GetBetweenPath(time, out pathNo, out div);
			
			return GetCatmullRomPath(pathNo, div);
		}
	}

	/// <summary>
	/// 経路ポイント間の場所を取得する / 0~1
	/// </summary>
	public Vector3 GetPathTarget(int no, float time)
	{
		// Here no is a segment index and time the fraction within that segment, bypassing the
		// length weighting.
		return GetCatmullRomPath (no, time);
	}

	/// <summary>
	/// パスの数を返す。
	/// </summary>
	public int GetPathCount()
	{
		return m_pathList.Count;
	}

	/// <summary>
	/// 経路間の線で何%進んでいるか取得する;
	/// </summary>
	/// <param name="time">現在の時間</param>
	/// <param name="pathNo">今どのパスにいるか</param>
	/// <param name="div">今何%進んでるか</param>
	private void GetBetweenPath(float time, out int pathNo, out float div)
	{
		// 時間を0~1の範囲に補正する;
		time = Mathf.Min (1.0f, Mathf.Max (0.0f, time));

		// ルートの長さから渡された時間を調整して、どのパスに何％進んでるか計算する
		float division = time * m_pathTotalLength;
		// Lengths 2, 3, 5 (total 10) with time 0.4 give division 4; the first segment leaves 2,
		// which fits in the second, so pathNo is 1 and div is 2/3.
		for(var index = 0; index < m_pathLength.Count; index++)
		{
			float length = m_pathLength[index];
			
			if(division <= length)
			{
				div = division / length;
				pathNo = index;
				return;
			}
			
			division -= length;
		}
		
		// Past the last segment pathNo equals the segment count, which is the index of the final
		// node.
		div = 1.0f;
		pathNo = m_pathLength.Count;

		return;
	}

	/// <summary>
	/// 直線ベースで経路の移動場所を指定する / 0~1。
	/// </summary>
	private Vector3 GetLinearPath(float time)
	{
		Vector3 currentVec = Vector3.zero;

		//　先ほど求めた値から次の行先を線形補完する;
		float div;
		int pathNo;
		
		GetBetweenPath(time, out pathNo, out div);
		
		// リストの数を超えない場合。
		if(pathNo < m_pathLength.Count)
		{
			// Segment pathNo runs from node pathNo to node pathNo + 1.
			Vector3 firstVec = m_pathList[pathNo].gameObject.transform.localPosition;
			Vector3 secondVec = m_pathList[pathNo + 1].gameObject.transform.localPosition;
			
			currentVec = firstVec + (secondVec - firstVec) * div;
		}
		else
		{
			// 渡された位置が、リストの数を超えている場合は終点の位置。
			currentVec = m_pathList[pathNo].gameObject.transform.localPosition;
		}

		return currentVec;
	}

	/// <summary>
	/// 曲線ベースで経路の移動場所を指定する / 0~1。
	/// </summary>
	/// <returns>The cat mull rom path.</returns>
	/// <param name="pathNo">Current point.</param>
	/// <param name="time">The time param.</param>
	Vector3 GetCatmullRomPath(int pathNo, float time)
	{
		float t = time;
		int currentPoint = pathNo;

		// At or past the final node the result is the final node's position.
		if(currentPoint + 1 >= m_pathList.Count)
		{
			return m_pathList[m_pathList.Count - 1].gameObject.transform.localPosition;
		}

		Vector3 v1;
		// Start tangent: half the vector from the previous node to the next, or from the node
		// itself at the first node.
		if(currentPoint <= 0)
		{
			v1 = ((m_pathList[currentPoint + 1].gameObject.transform.localPosition - m_pathList[currentPoint].gameObject.transform.localPosition) / 2.0f);
		}
		else
		{
			v1 = ((m_pathList[currentPoint + 1].gameObject.transform.localPosition - m_pathList[currentPoint - 1].gameObject.transform.localPosition) / 2.0f);
		}
		
		Vector3 v2;
		// End tangent: half the vector from the current node to the one after the segment end, or
		// to the end node itself on the last segment.
		if(currentPoint + 2 >= m_pathList.Count)
		{
			v2 = ((m_pathList[currentPoint + 1].gameObject.transform.localPosition - m_pathList[currentPoint].gameObject.transform.localPosition) / 2.0f);
		}
		else
		{
			v2 = ((m_pathList[currentPoint + 2].gameObject.transform.localPosition - m_pathList[currentPoint].gameObject.transform.localPosition) / 2.0f);
		}
		
		return GetFergusonCoons(t, m_pathList[currentPoint].gameObject.transform.localPosition, m_pathList[currentPoint + 1].gameObject.transform.localPosition, v1, v2);
	}

	/// <summary>
	/// フェルグソンのナントカ曲線を作ります。
	/// </summary>
	/// <returns>The fergus on coons.</returns>
	/// <param name="t">The 時間。</param>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	/// <param name="v1">V1.</param>
	/// <param name="v2">V2.</param>
	private Vector3 GetFergusonCoons(float t, Vector3 p1, Vector3 p2, Vector3 v1, Vector3 v2)
	{
		// Cubic Hermite form: t = 0 yields p1 and t = 1 yields p2, with v1 and v2 as the tangents
		// at those ends.
		Vector3 sTime = ((2.0f * p1) + (-2.0f * p2)      +      v1      +      v2) * Mathf.Pow(t, 3);
		Vector3 t2Time = ((-3.0f * p1) + (3.0f * p2)      +      (-2.0f * v1) + (-v2)) * Mathf.Pow(t, 2);
		Vector3 tTime = v1 * t;
		Vector3 normal = p1;

		return sTime + t2Time + tTime + normal;
	}

	/// <summary>
	/// フェルグソンのナントカ曲線の、角度を返す。
	/// </summary>
	/// <returns>The fergus on coons slope.</returns>
	/// <param name="t">The 時間。</param>
	/// <param name="p1">P1.</param>
	/// <param name="p2">P2.</param>
	/// <param name="v1">V1.</param>
	/// <param name="v2">V2.</param>
	private Vector3 GetFergusonCoonsSlope(float t, Vector3 p1, Vector3 p2, Vector3 v1, Vector3 v2)
	{
		// Derivative of the curve above with respect to t, giving the direction of travel rather
		// than a position.
		Vector3 sTime = ((2.0f * p1) + (-2.0f * p2)      +      v1      +      v2) * 3.0f * Mathf.Pow(t, 2);
		Vector3 t2Time = ((-3.0f * p1) + (3.0f * p2)      +      (-2.0f * v1) + (-v2)) * 2.0f * t;
		Vector3 tTime = v1;
		
		return sTime + t2Time + tTime;
	}

}
