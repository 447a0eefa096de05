// Stand-in for the iTween plug-in: each call adds an iTween component to the object, which, after
// its delay, moves the object's position, scale, rotation or colour (or a plain value) from where it
// starts to where the arguments say over "time" seconds (or at "speed") of the engine's frames, eased
// and looped as asked. It calls "onstart" when it begins, "onupdate" each frame and "oncomplete" at
// the end: a method name sent to the target ("...target", else the object itself) with "...params"
// (a value tween sends its current value to onupdate), or a delegate. Argument names are matched
// whatever their case.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInQuad, easeOutQuad, easeInOutQuad,
		easeOutCubic,
		easeOutQuart, easeInOutQuart,
		easeInQuint, easeOutQuint,
		easeInOutSine,
		easeInExpo, easeOutExpo, easeInOutExpo,
		easeOutCirc,
		easeOutBounce,
		easeInBack, easeOutBack, easeInOutBack,
	}

	public enum LoopType { none, loop, pingPong }

	public float delay;

	string m_type;		// move, scale, rotate, color, value, shake
	string m_method;	// to, by, add, from, position
	Hashtable m_args;
	EaseType m_ease;
	LoopType m_loop;
	bool m_isLocal;
	float m_time;
	float m_elapsed;
	bool m_running;
	bool m_reverse;
	bool m_done;
	object m_from, m_to, m_value;
	Vector3[] m_path;
	Renderer[] m_renderers;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, "move", "by"); }
	public static void MoveAdd(GameObject target, Hashtable args) { Launch(target, args, "move", "add"); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale", "to"); }
	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate", "to"); }
	public static void RotateAdd(GameObject target, Hashtable args) { Launch(target, args, "rotate", "add"); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args, "color", "to"); }
	public static void ColorFrom(GameObject target, Hashtable args) { Launch(target, args, "color", "from"); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, "value", "to"); }
	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shake", "position"); }

	// Ends the object's tweens where they are, without their oncomplete.
	public static void Stop(GameObject target)
	{
		Stop(target, "");
	}

	// Ends the object's tweens whose kind begins with type ("col" stops the colour tweens).
	public static void Stop(GameObject target, string type)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) {
			if (!tween.m_done && tween.m_type.StartsWith(type, StringComparison.OrdinalIgnoreCase)) tween.Dispose();
		}
	}

	// Brings the object's tweens to their end values at once, with their onupdate and oncomplete.
	public static void Complete(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>()) {
			if (tween.m_done) continue;
			if (!tween.m_running) tween.Begin();
			tween.Apply(1f);
			tween.CallBack("onupdate");
			tween.Finish();
		}
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		Hashtable a = new Hashtable();
		foreach (DictionaryEntry e in args) a[((string)e.Key).ToLowerInvariant()] = e.Value;
		iTween tween = target.AddComponent<iTween>();
		tween.m_type = type;
		tween.m_method = method;
		tween.m_args = a;
		tween.delay = a.Contains("delay") ? ToFloat(a["delay"]) : 0f;
		tween.m_ease = a.Contains("easetype") ? (EaseType)a["easetype"] : EaseType.linear;
		tween.m_loop = a.Contains("looptype") ? (LoopType)a["looptype"] : LoopType.none;
		tween.m_isLocal = a.Contains("islocal") && (bool)a["islocal"];
	}

	void Update()
	{
		if (m_done) return;
		if (!m_running) {
			if (delay > 0f) {
				delay -= Time.deltaTime;
				if (delay > 0f) return;
			}
			Begin();
		}
		m_elapsed += Time.deltaTime;
		float t = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		Apply(m_reverse ? 1f - t : t);
		CallBack("onupdate");
		if (t < 1f) return;
		if (m_loop == LoopType.none) {
			Finish();
			return;
		}
		m_elapsed = 0f;
		if (m_loop == LoopType.pingPong) m_reverse = !m_reverse;
	}

	// Ends the running tweens of the same kind and method on the object (not value tweens), where they
	// are and without their oncomplete; then takes the start values from the object as it is now, and the
	// end values from the arguments.
	void Begin()
	{
		foreach (iTween tween in gameObject.GetComponents<iTween>()) {
			if (tween != this && tween.m_running && !tween.m_done && m_type != "value" && tween.m_type == m_type && tween.m_method == m_method) tween.Dispose();
		}
		m_running = true;
		switch (m_type) {
		case "move":
		case "shake":
			m_from = m_isLocal ? transform.localPosition : transform.position;
			if (m_args.Contains("path")) {
				Vector3[] path = (Vector3[])m_args["path"];
				bool fromHere = m_args.Contains("movetopath") && (bool)m_args["movetopath"];
				m_path = new Vector3[path.Length + (fromHere ? 1 : 0)];
				if (fromHere) m_path[0] = (Vector3)m_from;
				path.CopyTo(m_path, fromHere ? 1 : 0);
				m_to = m_path[m_path.Length - 1];
			} else {
				m_to = EndVector((Vector3)m_from, "position");
			}
			break;
		case "scale":
			m_from = transform.localScale;
			m_to = EndVector((Vector3)m_from, "scale");
			break;
		case "rotate":
			m_from = (m_isLocal ? transform.localRotation : transform.rotation).eulerAngles;
			m_to = EndVector((Vector3)m_from, "rotation");
			break;
		case "color":
			m_renderers = m_args.Contains("includechildren") && !(bool)m_args["includechildren"]
				? new Renderer[] { GetComponent<Renderer>() } : GetComponentsInChildren<Renderer>();
			Color current = m_renderers.Length > 0 && m_renderers[0] != null ? m_renderers[0].material.color : Color.white;
			Color given = m_args.Contains("color") ? (Color)m_args["color"] : current;
			if (m_args.Contains("alpha")) given.a = ToFloat(m_args["alpha"]);
			m_from = m_method == "from" ? given : current;
			m_to = m_method == "from" ? current : given;
			break;
		case "value":
			m_from = m_args["from"];
			m_to = m_args["to"];
			if (!(m_from is Vector3 || m_from is Color)) {
				m_from = ToFloat(m_from);
				m_to = ToFloat(m_to);
			}
			break;
		}
		if (m_args.Contains("time")) m_time = ToFloat(m_args["time"]);
		else if (m_args.Contains("speed")) m_time = Distance() / ToFloat(m_args["speed"]);
		else m_time = 1f;
		CallBack("onstart");
	}

	// The end of a move, scale or rotation: the whole vector given under name, else the start with
	// the x, y, z given (to), or the start plus them (by, add; shake takes them as its size).
	Vector3 EndVector(Vector3 start, string name)
	{
		if (m_method == "to" && m_args.Contains(name)) return (Vector3)m_args[name];
		Vector3 v = m_method == "to" ? start : Vector3.zero;
		if (m_args.Contains("x")) v.x = ToFloat(m_args["x"]);
		if (m_args.Contains("y")) v.y = ToFloat(m_args["y"]);
		if (m_args.Contains("z")) v.z = ToFloat(m_args["z"]);
		if (m_method == "by" || m_method == "add") v += start;
		return v;
	}

	float Distance()
	{
		if (m_path != null) {
			float length = 0f;
			for (int i = 1; i < m_path.Length; i++) length += Vector3.Distance(m_path[i - 1], m_path[i]);
			return length;
		}
		if (m_from is float) return Mathf.Abs((float)m_to - (float)m_from);
		if (m_from is Vector3) return Vector3.Distance((Vector3)m_from, (Vector3)m_to);
		return 0f;
	}

	// Sets the object (or the value) to where the tween stands at t (0 start, 1 end).
	void Apply(float t)
	{
		float e = Ease(m_ease, t);
		switch (m_type) {
		case "move":
			SetPosition(m_path != null ? PathPoint(e) : Lerp((Vector3)m_from, (Vector3)m_to, e));
			break;
		case "shake":
			Vector3 size = (Vector3)m_to * (1f - t);
			SetPosition((Vector3)m_from + new Vector3(UnityEngine.Random.Range(-size.x, size.x), UnityEngine.Random.Range(-size.y, size.y), UnityEngine.Random.Range(-size.z, size.z)));
			break;
		case "scale":
			transform.localScale = Lerp((Vector3)m_from, (Vector3)m_to, e);
			break;
		case "rotate":
			Quaternion rotation = Quaternion.Euler(Lerp((Vector3)m_from, (Vector3)m_to, e));
			if (m_isLocal) transform.localRotation = rotation;
			else transform.rotation = rotation;
			break;
		case "color":
			Color c = Lerp((Color)m_from, (Color)m_to, e);
			foreach (Renderer r in m_renderers) {
				if (r != null) r.material.color = c;
			}
			break;
		case "value":
			if (m_from is float) m_value = (float)m_from + ((float)m_to - (float)m_from) * e;
			else if (m_from is Vector3) m_value = Lerp((Vector3)m_from, (Vector3)m_to, e);
			else m_value = Lerp((Color)m_from, (Color)m_to, e);
			break;
		}
	}

	void SetPosition(Vector3 p)
	{
		if (m_isLocal) transform.localPosition = p;
		else transform.position = p;
	}

	// The point at fraction e of the path's length, along its straight segments.
	Vector3 PathPoint(float e)
	{
		float along = Distance() * e;
		for (int i = 1; i < m_path.Length; i++) {
			float segment = Vector3.Distance(m_path[i - 1], m_path[i]);
			if (along <= segment && segment > 0f) return Lerp(m_path[i - 1], m_path[i], along / segment);
			along -= segment;
		}
		return m_path[m_path.Length - 1];
	}

	static Vector3 Lerp(Vector3 a, Vector3 b, float e)
	{
		return a + (b - a) * e;
	}

	static Color Lerp(Color a, Color b, float e)
	{
		return new Color(a.r + (b.r - a.r) * e, a.g + (b.g - a.g) * e, a.b + (b.b - a.b) * e, a.a + (b.a - a.a) * e);
	}

	void Finish()
	{
		Dispose();
		CallBack("oncomplete");
	}

	void Dispose()
	{
		m_done = true;
		enabled = false;
		Destroy(this);
	}

	void CallBack(string name)
	{
		object callback = m_args[name];
		if (callback == null) return;
		object param = name == "onupdate" && m_type == "value" ? m_value : m_args[name + "params"];
		Action action = callback as Action;
		if (action != null) {
			action();
			return;
		}
		Action<float> actionFloat = callback as Action<float>;
		if (actionFloat != null) {
			actionFloat((float)param);
			return;
		}
		GameObject target = m_args[name + "target"] as GameObject ?? gameObject;
		if (target != null) target.SendMessage((string)callback, param, SendMessageOptions.DontRequireReceiver);
	}

	static float ToFloat(object value)
	{
		return Convert.ToSingle(value);
	}

	static float Ease(EaseType ease, float t)
	{
		const float s = 1.70158f;
		float u = t - 1f;
		switch (ease) {
		case EaseType.easeInQuad: return t * t;
		case EaseType.easeOutQuad: return t * (2f - t);
		case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * u * u;
		case EaseType.easeOutCubic: return u * u * u + 1f;
		case EaseType.easeOutQuart: return 1f - u * u * u * u;
		case EaseType.easeInOutQuart: return t < 0.5f ? 8f * t * t * t * t : 1f - 8f * u * u * u * u;
		case EaseType.easeInQuint: return t * t * t * t * t;
		case EaseType.easeOutQuint: return u * u * u * u * u + 1f;
		case EaseType.easeInOutSine: return 0.5f - 0.5f * Mathf.Cos(Mathf.PI * t);
		case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * u);
		case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
		case EaseType.easeInOutExpo:
			if (t <= 0f || t >= 1f) return t;
			return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, 10f - 20f * t);
		case EaseType.easeOutCirc: return Mathf.Sqrt(1f - u * u);
		case EaseType.easeOutBounce:
			if (t < 1f / 2.75f) return 7.5625f * t * t;
			if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
			if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		case EaseType.easeInBack: return t * t * ((s + 1f) * t - s);
		case EaseType.easeOutBack: return u * u * ((s + 1f) * u + s) + 1f;
		case EaseType.easeInOutBack:
			const float s2 = s * 1.525f;
			if (t < 0.5f) return 2f * t * t * ((s2 + 1f) * 2f * t - s2);
			float v = 2f * t - 2f;
			return 0.5f * (v * v * ((s2 + 1f) * v + s2) + 2f);
		default: return t;
		}
	}
}
