/*
 * Shows one area entry. SetInfo stores the index, data and press callback, places the object and
 * calls UpdateParts, which picks the icon and name sprites, shows or hides sprite_fukidashi and
 * sprite_state, and sets the button. ChangeStateAnimationStart runs an iTween value tween: its
 * start callback applies the new state, its update callback scales the affected sprites up to 1,
 * and completion is reported through the stored delegate. area_index selects the sprite prefix, so
 * SetInfo must come before the other calls.
 */
using UnityEngine;
using System;

public class WorldArea : MonoBehaviour {

	public delegate void OnChangeStateAnimationCompleteDelegate();

	public exSprite sprite_icon;
	public exSprite sprite_name;
	public exSprite sprite_fukidashi;
	public exSprite sprite_state;

    public EX2D_Button button_icon;

	private int area_index;
	private AreaData area_data;
	private event System.Action<AreaData> onPressHandle;
	private OnChangeStateAnimationCompleteDelegate onChangeStateAnimationCompleteDelegate;

	/// <summary>
	/// Indexed by area_index; an index outside 0 to 5 throws in UpdateParts.
	/// </summary>
	private string[] area_name = {"harbor","royal_capital","forest","water","thunder","church"};
	
	public float event_anim_in_scale;
	public float event_anim_time;
	public float event_anim_delay;

	public void SetInfo(int _index, AreaData _data, System.Action<AreaData> _onPressHandle)
	{
		area_index = _index;
		area_data = _data;
		onPressHandle = _onPressHandle;
		
		// 座標セット
		gameObject.transform.localPosition = new Vector3(area_data.x,area_data.y,-10 * (area_index + 1));
		
		// パーツバラバラに
		UpdateParts((Consts.PROGRESS)area_data.state);
	}
	
	/// <summary>
	/// LOCKED shows the "_off" icon, hides the name and disables the button. NEW shows
	/// sprite_state, JUST_CLEARD shows sprite_fukidashi, and NORMAL and CLEARD show neither. Any
	/// other value leaves those two as they were and disables the button.
	/// </summary>
	public void UpdateParts(Consts.PROGRESS state)
	{
		bool isEnable = false;
		switch (state) {
		case Consts.PROGRESS.LOCKED:
			isEnable = false;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject,false);
			Utils.DeactivateChildren(sprite_state.gameObject, false);
			break;
		case Consts.PROGRESS.NEW:
			isEnable = true;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject,false);
			Utils.DeactivateChildren(sprite_state.gameObject, true);
			break;
		case Consts.PROGRESS.NORMAL:
			isEnable = true;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject,false);
			Utils.DeactivateChildren(sprite_state.gameObject,false);
			break;
		case Consts.PROGRESS.JUST_CLEARD:
			isEnable = true;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject,true);
			Utils.DeactivateChildren(sprite_state.gameObject,false);
			break;
		case Consts.PROGRESS.CLEARD:
			isEnable = true;
			Utils.DeactivateChildren(sprite_fukidashi.gameObject,false);
			Utils.DeactivateChildren(sprite_state.gameObject,false);
			break;
		}

		// For index 2 and an enabled state, the icon becomes "forest_on".
		string area = area_name[area_index] + "_" + (isEnable ? "on" : "off");
		sprite_icon.SetSprite(sprite_icon.atlas, sprite_icon.atlas.GetIndexByName(area));
		sprite_icon.Commit();
		
		
        SetButtonEnable(isEnable,state);

        if (isEnable) {
            Utils.DeactivateChildren(sprite_name.gameObject,true);
            string name = area_name[area_index] + "_name";
            sprite_name.SetSprite(sprite_name.atlas,sprite_name.atlas.GetIndexByName(name));
            sprite_name.Commit();

        }
        else {
            Utils.DeactivateChildren(sprite_name.gameObject,false);
        }
	}

	public void SetButtonEnable(bool _isEnable)
	{
		SetButtonEnable(_isEnable, (Consts.PROGRESS)area_data.state);
	}
	
	/// <summary>
	/// LOCKED always disables. Otherwise the button is on only when requested and a press handler
	/// exists, so a null handler keeps it off.
	/// </summary>
	public void SetButtonEnable(bool _isEnable, Consts.PROGRESS state)
	{
		switch (state) {
		case Consts.PROGRESS.LOCKED:
			button_icon.ButtonEnable = false;
			break;
		default:
			button_icon.ButtonEnable = _isEnable && onPressHandle != null;
			break;
		}
	}
	
	private void OnPressedButton(EX2D_Button button)
	{
		if (onPressHandle != null) {	
            onPressHandle(area_data);
		}
	}
	
	/// <summary>
	/// iTween calls the named methods on this GameObject. onstart passes new_state to UpdateParts,
	/// so the parts switch after the delay, not now. Other states call the handle before this
	/// method returns.
	/// </summary>
	public void ChangeStateAnimationStart(Consts.PROGRESS new_state, OnChangeStateAnimationCompleteDelegate handle)
	{
		onChangeStateAnimationCompleteDelegate = handle;
		
		iTween.EaseType easing = iTween.EaseType.easeInOutBack;
		switch (new_state) {
		case Consts.PROGRESS.NEW:
			// 出現アニメーション引数にしたいが物理値(inital_scale)が使えないので・・・
			float delay = event_anim_delay;
			iTween.ValueTo(this.gameObject,iTween.Hash("from",this.event_anim_in_scale, "to",1, "time",this.event_anim_time, "delay", delay, "easetype",easing, "onstart","OnChangeStateAnimationStart","onstartparams",new_state, "onupdate","OnChangeStateAnimationNewUpdate", "oncomplete","OnChangeStateAnimationComplete"));
			break;
		case Consts.PROGRESS.JUST_CLEARD:
			iTween.ValueTo(this.gameObject,iTween.Hash("from",this.event_anim_in_scale, "to",1, "time",this.event_anim_time, "delay",this.event_anim_delay, "easetype",easing, "onstart","OnChangeStateAnimationStart","onstartparams",new_state, "onupdate","OnChangeStateAnimationClearUpdate", "oncomplete","OnChangeStateAnimationComplete"));
			break;
		default:
			// 移行しない
			this.OnChangeStateAnimationComplete();
			break;
		}

	}
	
	private void OnChangeStateAnimationStart(Consts.PROGRESS state)
	{
		UpdateParts(state);
	}
	
	/// <summary>
	/// The tweened value scales x and y together; z stays 1.
	/// </summary>
	private void OnChangeStateAnimationNewUpdate(float param)
	{
		sprite_icon.gameObject.transform.localScale = new Vector3(param,param,1);
		sprite_name.gameObject.transform.localScale = new Vector3(param,param,1);
		sprite_state.gameObject.transform.localScale = new Vector3(param,param,1);
	}
	
	private void OnChangeStateAnimationClearUpdate(float param)
	{
		sprite_fukidashi.gameObject.transform.localScale = new Vector3(param,param,1);
	}

	private void OnChangeStateAnimationComplete() 
	{
		if(onChangeStateAnimationCompleteDelegate != null){
			onChangeStateAnimationCompleteDelegate();
		}
	}

	public void SetLayer(int layer)
	{
		gameObject.layer = layer;
		sprite_icon.gameObject.layer = layer;
		sprite_name.gameObject.layer = layer;
		sprite_fukidashi.gameObject.layer = layer;
		sprite_state.gameObject.layer = layer;
	}
}
