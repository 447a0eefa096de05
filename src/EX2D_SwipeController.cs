/*
 * Moves one target's local position along one axis to follow the pointer, then lets it coast with
 * decaying momentum after release. OnPressed anchors the target and the pointer. OnMoved follows
 * the finger and records each move's delta in a ring buffer. OnReleased either eases the target
 * back into its soft range or turns the averaged deltas into a coast that Update advances each
 * frame. Moves and coast steps are clamped to the hard limits, and time spent outside the soft
 * range triggers an iTween snap back; any owner registered through SetEnable suspends all of this.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class EX2D_SwipeController : EL_Singleton<EX2D_SwipeController> {

	//---------------------------------------------------------------------------------

	[Serializable]
	public class SwipeInfo {

		public enum TYPE {
			X, Y
		}

		public GameObject target = null;

		/// <summary>
		/// pos_min and pos_max form the soft range the target springs back into; the *_limit pair
		/// is a hard clamp applied on every move and every coast step.
		/// </summary>
		public Vector2 pos_min;
		public Vector2 pos_max;
		public TYPE type = TYPE.Y;
		public Vector2 pos_min_limit = new Vector2(float.MinValue, float.MinValue);
		public Vector2 pos_max_limit = new Vector2(float.MaxValue, float.MaxValue);

		public float reverb_time = 0.66f;
		/// <summary>
		/// reverb_volume_rate scales the averaged move delta into the starting coast velocity;
		/// reverb_resistor_rate multiplies that velocity once per frame.
		/// </summary>
		public float reverb_volume_rate = 20.0f;
		public float reverb_resistor_rate = 0.85f;
		/// <summary>
		/// Duration of the iTween ease back into the soft range.
		/// </summary>
		public float clamp_time = 0.66f;
	}

	[SerializeField]
	private SwipeInfo info = null;

	//---------------------------------------------------------------------------------

	private bool is_pressed = false;
	private bool is_moved = false;
	private bool is_reverb = false;
	private Vector2 pos_before;
	private Vector2 pos_after;
	private Vector2 pos_press;
	private Vector2 pos_move;
	private Vector2 pos_velocity;
	/// <summary>
	/// Ring buffer of move deltas; pos_diff_index is the next slot to write, and pos_diff_count is
	/// capped at 9, one less than the buffer length.
	/// </summary>
	private Vector2[] pos_diff = new Vector2[10];
	private int pos_diff_index;
	private int pos_diff_count;
	[SerializeField]
	private Vector2 pos_pow;
	/// <summary>
	/// Seconds the coast may spend outside the soft range before it is stopped and eased back.
	/// </summary>
	public float range_over_check_time_max = 0.075f;
	private float range_over_check_time = 0.0f;
	public iTween.EaseType ease_type = iTween.EaseType.easeOutQuart;

	/// <summary>
	/// The coast stops once the velocity's length drops below this.
	/// </summary>
	public float eps = 0.1f;

	public bool isRressed() { return is_pressed; }

	public bool isMoved() { return is_moved; }

	public bool isReverb() { return is_reverb; }

	//---------------------------------------------------------------------------------

	protected override void Initialize() {
		for (int i = 0; i < pos_diff.Length; ++i) {
			pos_diff[i] = Vector2.zero;
		}
	}

	void Update() {
		// While any disabling owner is present, the press, move and coast state is cleared every
		// frame.
		if (!isTargetEnable()) {
			Clear();
		}
		UpdateReverb();
	}

	//---------------------------------------------------------------------------------

	void UpdateReverb() {
		if (!is_reverb) {
			return;
		}

		if (!isTargetEnable()) {
			is_reverb = false;
			return;
		}

		// Compares the squared length with eps squared, so the coast stops when its length is
		// below eps. Starting at 50 with the default 0.85 decay and eps 0.1, this takes 39 steps
		// and covers roughly 50 / 0.15 ≈ 333 units before limits.
		if (pos_pow.sqrMagnitude < Math.Pow(eps, 2)) {
			is_reverb = false;
			return;
		}
		
		// Only the swipe axis moves, because OnReleased zeroed the other component; the hard
		// limits cap each step.
		var x = Mathf.Clamp(info.target.transform.localPosition.x + pos_pow.x, info.pos_min_limit.x, info.pos_max_limit.x);
		var y = Mathf.Clamp(info.target.transform.localPosition.y + pos_pow.y, info.pos_min_limit.y, info.pos_max_limit.y);
		var z = info.target.transform.localPosition.z;
		info.target.transform.localPosition = new Vector3(x, y, z);

		pos_pow *= info.reverb_resistor_rate;

		// The out-of-range timer adds up across frames and is reset only by the next press, so
		// re-entering the range does not restart it.
		if (isRangeOver(info.target.transform.localPosition)) {
			range_over_check_time += Time.deltaTime;
			if (range_over_check_time >= range_over_check_time_max) {
				is_reverb = false;
				pos_after = getClampPos(info.target.transform.localPosition);
				gotoAfterPos(info.clamp_time);
			}
		}
	}
	
	//---------------------------------------------------------------------------------

	public static void SetSwipeInfo(SwipeInfo _info) {
		// Clearing first drops any press or coast that belonged to the previous target.
		EL_Singleton<EX2D_SwipeController>.GetInstance().Clear();
		EL_Singleton<EX2D_SwipeController>.GetInstance().info = _info;
	}
	
	//---------------------------------------------------------------------------------

	static List<GameObject> is_enable = new List<GameObject>();
	/// <summary>
	/// Passing false adds the owner, possibly more than once; passing true removes every copy, so
	/// one enable undoes any number of disables by the same owner.
	/// </summary>
	public static void SetEnable(bool flag, GameObject _owner) {
		if (flag) {
			while (is_enable.Remove(_owner)) {};
		}
		else {
			is_enable.Add(_owner);
		}
		
		while (is_enable.Remove(null)) {};
	}
	static private bool IsEnable() {
		while (is_enable.Remove(null)) {};
		
		return (is_enable.Count <= 0);
	}
	
	//---------------------------------------------------------------------------------

	void Clear() {
		is_pressed = false;
		is_moved = false;
		is_reverb = false;
	}

	//---------------------------------------------------------------------------------

	public void OnPressed(Vector2 pos) {
		if (!isTargetEnable()) {
			return;
		}

		// Stops a running snap-back tween so the finger takes over from the current position.
		iTween.Stop(info.target);

		is_pressed = true;
		is_moved = false;

		// The target and pointer positions at the press are the anchors that every move is
		// measured from.
		pos_before = info.target.transform.localPosition;

		pos_press = pos;
		pos_move = pos;
		pos_velocity = Vector2.zero;

		// Each press starts a fresh buffer, so a coast uses only this gesture's deltas.
		for (int i = 0; i < pos_diff.Length; ++i) {
			pos_diff[i] = Vector2.zero;
		}
		pos_diff_index = 0;
		pos_diff_count = 0;

		is_reverb = false;
		range_over_check_time = 0;
	}

	public void OnMoved(Vector2 pos) {
		if (!isTargetEnable()) {
			return;
		}

		if (!is_pressed) {
			return;
		}

		is_moved = true;
		
		// Delta is the per-frame move scaled by the frame time at the game's 30 fps (GameManager's
		// Application.targetFrameRate), not by the frame time itself: the coast also steps once per
		// frame, so the same finger speed gives the same coast speed at any frame rate.
		pos_diff[pos_diff_index] = (pos - pos_move) / 30.0f;
		if (++pos_diff_index >= pos_diff.Length) {
			pos_diff_index = 0;
		}
		pos_diff_count = Math.Min(pos_diff.Length - 1, pos_diff_count + 1);

		pos_move = pos;
		// The target follows the total pointer travel since the press. Pressed at y 100 with the
		// target at 0, a pointer at 160 puts pos_after.y at 60.
		pos_velocity = pos_move - pos_press;
		pos_after = pos_before + pos_velocity;

		// The off axis stays at its press value, and both axes are clamped to the hard limits.
		var x = Mathf.Clamp(info.type == SwipeInfo.TYPE.X ? (float)(pos_after.x) : (float)(pos_before.x), info.pos_min_limit.x, info.pos_max_limit.x);
		var y = Mathf.Clamp(info.type == SwipeInfo.TYPE.Y ? (float)(pos_after.y) : (float)(pos_before.y), info.pos_min_limit.y, info.pos_max_limit.y);
		var z = info.target.transform.localPosition.z;

		info.target.transform.localPosition = new Vector3(x, y, z);
	}

	public void OnReleased(Vector2 pos) {
		// Cleared before the enable check, so a disabled controller never stays pressed.
		is_pressed = false;

		if (!isTargetEnable()) {
			return;
		}

		// When released outside the soft range, the target eases back instead of coasting.
		if (isRangeOver(info.target.transform.localPosition)) {
			pos_after = getClampPos(info.target.transform.localPosition);
			gotoAfterPos(info.clamp_time);
		}
		else {
			// With no recorded move, as after a plain tap, no coast starts.
			if (pos_diff_count > 0) {
				pos_pow = Vector2.zero;

				// Averages slots 0 to count-1 and scales the result by reverb_volume_rate. Three
				// deltas of 1.5 with the default 20 give 30; an average of 3 would give 60, which
				// is then clipped to 50.
				for (int i = 0; i < pos_diff_count; ++i) {
					pos_pow += pos_diff[i];
				}
				pos_pow /= (float)pos_diff_count;
				pos_pow *= info.reverb_volume_rate;

				Debug.Log("c:" + pos_diff_count + " d:" + Time.deltaTime + " x:" + pos_pow.x + " y:" + pos_pow.y);

				pos_pow.x = Math.Max(-50.0f, Math.Min(50.0f, pos_pow.x));
				pos_pow.y = Math.Max(-50.0f, Math.Min(50.0f, pos_pow.y));
				// Zeroing the off axis keeps the coast on the swipe axis.
				if (info.type == SwipeInfo.TYPE.X) {
					pos_pow.y = 0.0f;
				}
				if (info.type == SwipeInfo.TYPE.Y) {
					pos_pow.x = 0.0f;
				}

				is_reverb = true;
			}
		}
	}

	//---------------------------------------------------------------------------------

	bool isTargetEnable() {
		// False while any owner disables swiping or while no target is set.
		return (IsEnable()) && (info != null) && (info.target != null);
	}

	//---------------------------------------------------------------------------------

	bool isRangeOver(Vector2 pos) {
		if (info.type == SwipeInfo.TYPE.X) {
			return isRangeOverX(pos);
		}
		else {
			return isRangeOverY(pos);
		}
	}
	bool isRangeOverX(Vector2 pos) {
		return (pos.x > info.pos_max.x) || (pos.x < info.pos_min.x);
	}
	bool isRangeOverY(Vector2 pos) {
		return (pos.y > info.pos_max.y) || (pos.y < info.pos_min.y);
	}

	/// <summary>
	/// Clamps only the swipe axis into the soft range; with a Y range of -100..0, y 40 becomes 0.
	/// The other axis passes through unchanged.
	/// </summary>
	Vector2 getClampPos(Vector2 pos) {
		Vector2 ret;
		ret.x = info.type == SwipeInfo.TYPE.X ? (float)(Math.Min(info.pos_max.x, Math.Max(info.pos_min.x, pos.x))) : (float)(pos.x);
		ret.y = info.type == SwipeInfo.TYPE.Y ? (float)(Math.Min(info.pos_max.y, Math.Max(info.pos_min.y, pos.y))) : (float)(pos.y);
		return ret;
	}

	/// <summary>
	/// Eases the target in local space to pos_after over the given time and delay, using ease_type.
	/// </summary>
	void gotoAfterPos(float time, float delay=0) {
		iTween.MoveTo(info.target, iTween.Hash("x", pos_after.x, "y", pos_after.y, "islocal", true, "time", time, "delay", delay, "easetype", ease_type));
	}

}
