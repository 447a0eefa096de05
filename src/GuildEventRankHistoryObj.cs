/*
 * Displays one event history row (banner texture, rank as digit sprites, score and period text)
 * and can shift itself 1000 units left or right of its current x.
 */
using UnityEngine;
using System;

public class GuildEventRankHistoryObj : MonoBehaviour {

	[SerializeField]
	private GameObject m_banner;
	[SerializeField]
	private GuildEventRankCtrl m_rank;
	[SerializeField]
	private exSpriteFont m_score;
	[SerializeField]
	private SysFontText m_period;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	public void setData(Texture2D banner, string date, int score, int rank)
	{
		m_banner.renderer.material.mainTexture = banner;
		m_rank.setValue(rank);
		m_score.text = score.ToString();
		m_period.Text = date.ToString();
	}

	public void setPosLR(bool isRight)
	{
		// True gives +1 and false gives -1. The shift is relative, so two calls with true move the
		// row 2000 units.
		int moveX = Convert.ToInt32(isRight) * 2 - 1;
		this.gameObject.transform.localPosition = new Vector3(this.gameObject.transform.localPosition.x + (moveX * 1000), this.gameObject.transform.localPosition.y, this.gameObject.transform.localPosition.z);
	}
}
