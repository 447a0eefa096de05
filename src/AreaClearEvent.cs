/*
 * Plays an area-clear scene as a chain of iTween steps: obj_trans slides in and grows to full
 * height, the NPC portrait slides in, then the message window opens. Each tween's oncomplete names
 * the next method, so the order is fixed, and state decides which button handlers act. Messages
 * load from GameString until a key is missing and type out one character at a time. The close
 * button skips or advances them, and after the last one the get-card button spawns the card;
 * closing the card sets END and calls the completion delegate.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using UnityEngine;

public class AreaClearEvent : MonoBehaviour
{
	public delegate void OnCompleteDelegate();

	public enum STATE
	{
		STANDBY,
		IN,
		TEXT,
		CARD_OPEN,
		CARD_OPENED,
		CARD_CLOSE,
		END
	}

	[SerializeField]
	private GameObject obj_trans;

	[SerializeField]
	private GameObject obj_frame;

	[SerializeField]
	private GameObject obj_chara;

	[SerializeField]
	private GameObject obj_get_card;

	[SerializeField]
	private GameObject obj_window;

	[SerializeField]
	private SysFontText text_message;

	private string text_message_source;

	private GameObject card_obj;

	private GameObject card_camera_3d;

	private GameObject card_camera_2d;

	private AreaData area_data;

	private AreaClearEvent.OnCompleteDelegate onCompleteDelegate;

	private AreaClearEvent.STATE state;

	public bool isAutoOpen = true;

	/// <summary>
	/// The typing sound plays when the shown character count is a multiple of this value, with
	/// values below 1 treated as 1; with 2 it plays at characters 2, 4, 6 and so on.
	/// </summary>
	public int textSkipSERange = 2;

	public float anim_time = 0.25f;

	/// <summary>
	/// Used as the iTween speed of the typing tween, so a 40-character message at 20 takes about
	/// two seconds.
	/// </summary>
	public float text_speed = 20f;

	private ArrayList window_text;

	private int window_text_index;

	private void Start()
	{
		if (this.isAutoOpen)
		{
			this.Open(null, null);
		}
	}

	/// <summary>
	/// The cameras and card are made by OpenCard as separate objects, so they are destroyed here or
	/// they would outlive this event.
	/// </summary>
	private void OnDestroy()
	{
		UnityEngine.Object.Destroy(this.card_camera_3d);
		UnityEngine.Object.Destroy(this.card_camera_2d);
		UnityEngine.Object.Destroy(this.card_obj);
	}

	public void Open(AreaData _area_data, AreaClearEvent.OnCompleteDelegate handle = null)
	{
		// IN keeps both button handlers inert until the window finishes opening, since they act
		// only in TEXT or CARD_OPENED.
		this.state = AreaClearEvent.STATE.IN;
		this.onCompleteDelegate = handle;
		this.area_data = _area_data;
		EL_Singleton<FaderManager>.GetInstance().FadeOut_MaskingMenu(null);
		// Start values for the tweens below: x -500, 20% height and zero window width, which the
		// chain then grows back.
		this.obj_trans.transform.localPosition = new Vector3(-500f, this.obj_trans.transform.localPosition.y, this.obj_trans.transform.localPosition.z);
		this.obj_trans.transform.localScale = new Vector3(1f, 0.2f, 1f);
		this.obj_chara.transform.localPosition = new Vector3(-500f, this.obj_chara.transform.localPosition.y, this.obj_chara.transform.localPosition.z);
		// The area id is padded to three digits, so id 7 loads Textures/NPC/npc_guild007.
		Texture2D mainTexture = (Texture2D)((Texture)Resources.Load(string.Format("Textures/NPC/npc_guild{0,0:D3}", this.area_data.id)));
		this.obj_chara.renderer.material.mainTexture = mainTexture;
		this.obj_window.transform.localScale = new Vector3(0f, 1f, 1f);
		this.obj_get_card.SetActive(false);
		this.window_text = new ArrayList();
		// Keys run ARCS_03_00, ARCS_03_01 and so on for area 3; loading stops at the first missing
		// index or after 100 messages.
		for (int i = 0; i < 100; i++)
		{
			string @string = GameString.GetString(string.Format("ARCS_{0,0:D2}_{1,0:D2}", this.area_data.id, i));
			if (@string == null)
			{
				break;
			}
			this.window_text.Add(@string);
		}
		this.text_message.Text = string.Empty;
		// First link of the chain; each oncomplete starts the next tween, ending in
		// OnWindowComplete.
		iTween.MoveTo(this.obj_trans, iTween.Hash(new object[]
		{
			"x",
			0,
			"islocal",
			true,
			"time",
			this.anim_time,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"OnTransComplete",
			"oncompletetarget",
			base.gameObject
		}));
		EL_Singleton<AchievementManager>.GetInstance().UnlockAreaAchievement(this.area_data.id);
	}

	private void OnTransComplete()
	{
		iTween.ScaleTo(this.obj_trans, iTween.Hash(new object[]
		{
			"y",
			1,
			"islocal",
			true,
			"time",
			this.anim_time,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"OnFrameComplete",
			"oncompletetarget",
			base.gameObject
		}));
	}

	private void OnFrameComplete()
	{
		iTween.MoveTo(this.obj_chara, iTween.Hash(new object[]
		{
			"x",
			-100,
			"islocal",
			true,
			"time",
			this.anim_time,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"OnCharaComplete",
			"oncompletetarget",
			base.gameObject
		}));
	}

	private void OnCharaComplete()
	{
		iTween.ScaleTo(this.obj_window, iTween.Hash(new object[]
		{
			"x",
			1,
			"islocal",
			true,
			"time",
			this.anim_time,
			"easetype",
			iTween.EaseType.linear,
			"oncomplete",
			"OnWindowComplete",
			"oncompletetarget",
			base.gameObject
		}));
	}

	private void OnWindowComplete()
	{
		this.UpdateWindowText(0);
		this.state = AreaClearEvent.STATE.TEXT;
	}

	private void OnPressedTextWindow(EX2D_Button button)
	{
	}

	/// <summary>
	/// Any typing tween still running on the text object is stopped first, so two tweens never
	/// write the same text; the new one counts from 0 to the message length and calls
	/// OnTextViewUpdate on each step.
	/// </summary>
	private void UpdateWindowText(int index)
	{
		this.window_text_index = index;
		this.text_message.Text = string.Empty;
		this.text_message_source = (string)this.window_text[this.window_text_index];
		this.obj_get_card.SetActive(false);
		iTween.Stop(this.text_message.gameObject);
		iTween.ValueTo(this.text_message.gameObject, iTween.Hash(new object[]
		{
			"from",
			0,
			"to",
			((string)this.window_text[this.window_text_index]).Length,
			"speed",
			this.text_speed,
			"onupdate",
			"OnTextViewUpdate",
			"onupdatetarget",
			base.gameObject,
			"oncomplete",
			"OnTextViewComplete",
			"oncompletetarget",
			base.gameObject
		}));
	}

	private void OnTextViewUpdate(float param)
	{
		int num = (int)param;
		// The float count is truncated, and the sound plays only when the count has grown past the
		// shown text, so repeated updates at the same count stay silent.
		if (num > this.text_message.Text.Length && num % Mathf.Max(1, this.textSkipSERange) == 0)
		{
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.TextSkip, -1);
		}
		this.text_message.Text = this.text_message_source.Substring(0, num);
	}

	private void OnTextViewComplete()
	{
		// The get-card button is shown only once the last message has finished typing; with 3
		// messages it appears at index 2.
		bool flag = this.window_text_index < this.window_text.Count - 1;
		this.obj_get_card.SetActive(!flag);
	}

	private void OnPressedGetCard(EX2D_Button button)
	{
		if (this.state != AreaClearEvent.STATE.TEXT)
		{
			return;
		}
		this.OpenCard();
	}

	private void OpenCard()
	{
		// CARD_OPEN blocks both handlers until the card reports that it has opened.
		this.state = AreaClearEvent.STATE.CARD_OPEN;
		UnityEngine.Object.Destroy(this.card_camera_3d);
		this.card_camera_3d = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Camera/EventCamera3D"));
		UnityEngine.Object.Destroy(this.card_camera_2d);
		this.card_camera_2d = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Camera/EventCamera2D"));
		UnityEngine.Object.Destroy(this.card_obj);
		this.card_obj = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/Area/AreaClearCard"));
		this.card_obj.GetComponent<AreaClearCard>().isAutoOpen = false;
		this.card_obj.GetComponent<AreaClearCard>().Open(this.area_data, new AreaClearCard.OnCompleteDelegate(this.OnCardOpenComplete));
		EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.JINGLE.AreaClear);
		// Portrait, frame and window leave with no completion callbacks, so they animate alongside
		// the card opening.
		iTween.MoveTo(this.obj_chara, iTween.Hash(new object[]
		{
			"x",
			500f,
			"islocal",
			true,
			"time",
			this.anim_time
		}));
		iTween.ScaleTo(this.obj_frame, iTween.Hash(new object[]
		{
			"x",
			0,
			"y",
			0,
			"islocal",
			true,
			"time",
			this.anim_time
		}));
		iTween.ScaleTo(this.obj_window, iTween.Hash(new object[]
		{
			"x",
			0,
			"y",
			0,
			"islocal",
			true,
			"time",
			this.anim_time
		}));
	}

	private void OnCardOpenComplete()
	{
		this.state = AreaClearEvent.STATE.CARD_OPENED;
	}

	private void OnPressedClose(EX2D_Button button)
	{
		switch (this.state)
		{
		// The first press shows the whole message at once; the next press advances. On the fully
		// shown last message nothing happens here, and the get-card button takes over.
		case AreaClearEvent.STATE.TEXT:
			if (this.text_message.Text.Length < this.text_message_source.Length)
			{
				this.text_message.Text = this.text_message_source;
				iTween.Stop(this.text_message.gameObject);
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.TextSkip, -1);
				this.OnTextViewComplete();
			}
			else if (this.window_text_index + 1 < this.window_text.Count)
			{
				EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Set, -1);
				this.UpdateWindowText(this.window_text_index + 1);
			}
			break;
		case AreaClearEvent.STATE.CARD_OPENED:
			// Switching to CARD_CLOSE first stops a second press from closing the card again.
			this.state = AreaClearEvent.STATE.CARD_CLOSE;
			EL_Singleton<SoundManager>.GetInstance().Play(SoundManager.SE.Decide, -1);
			this.card_obj.GetComponent<AreaClearCard>().Close(new AreaClearCard.OnCompleteDelegate(this.OnCardCloseComplete));
			break;
		}
	}

	private void OnCardCloseComplete()
	{
		this.state = AreaClearEvent.STATE.END;
		// The delegate is optional, so it is checked before the call.
		if (this.onCompleteDelegate != null)
		{
			this.onCompleteDelegate();
		}
	}
}
