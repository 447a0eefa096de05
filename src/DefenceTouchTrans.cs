/*
 * Turns pointer events on a collider into camera control for the defence view and into tap
 * picking. The three collision handlers get world positions and convert them to screen space
 * through the UI camera. A press starts a TOUCH, and leaving the press point by more than 4 screen
 * units makes it a SWIPE. A swipe's clamped, accumulated offset either pans the camera or rotates
 * and pitches it from the pose recorded in Start. Releasing a TOUCH casts a 1000-unit ray from
 * m_hitCamera and reports the hit to a DefenceHitCollider, or closes DefenceMain's enemy window
 * when nothing is hit.
 */
using UnityEngine;

public abstract class DefenceHitCollider : MonoBehaviour
{
	/// <summary>
	/// Receives the world-space point where a tap ray struck the collider.
	/// </summary>
	abstract public void OnHit(Vector3 pos);
}

public class DefenceTouchTrans : MonoBehaviour
{
	private enum TouchType
	{
		NONE = 0,
		TOUCH,
		SWIPE,
		MAX
	}

	[SerializeField]
	private DefenceMain				m_defenceMain;
	[SerializeField]
	private Camera					m_hitCamera;	// 視点処理用カメラ。

	private TouchType				m_type;		// タッチタイプ。

	private bool					m_isPress;		// 押下フラグ。
	private Vector2					m_pressedPos;	// 最初に押された座標。
	private Vector3					m_oldMovePos;	// 前回移動させた座標。

	/// <summary>
	/// Accumulated swipe offset clamped to plus or minus SWIPE_CTRL_MAX; only Start zeroes it, so
	/// each new drag continues from where the last one left the camera.
	/// </summary>
	private Vector2					m_swipeMoved;	// スワイプ移動距離。
	/// <summary>
	/// Used twice: as the distance from the press point that turns a touch into a swipe, and as the
	/// minimum step between processed swipe moves.
	/// </summary>
	private static readonly float	SWIPE_LENGTH = 4.0f;	// タッチしつつスワイプと見なす最大距離。
	private static readonly float	SWIPE_CTRL_MAX = 220.0f;	// これ以上の距離をスワイプしても移動が発生しない上限。
	private static readonly float	SWIPE_TRANS_MAX = 6;		// スワイプでカメラが移動出来る最大の距離。
	private static readonly float	SWIPE_ROT_MAX = 30.0f;	// スワイプでカメラが回転出来る最大の角度。

	private float					m_cameraPitchFactor;	// カメラピッチ移動時の倍率。

	private Vector3					m_defaultCameraPos;		// カメラの初期設定値(固定)。
	private Quaternion				m_defaultQuat;			// カメラ初期方向(固定)。
	private Vector3					m_vel = Vector3.zero;	// 方向ベクトル。

	private float					m_velScale;				// 移動倍率。
	
	private bool					m_isCameraTrans;		// カメラ移動フラグ。
	
	
	private bool					m_isInv = true;					// カメラ操作反転フラグ：新たな仕様に合わせる。
	private bool					m_isCameraCtrlX = true;			// カメラ操作Xフラグ：新たな仕様に合わせる。
	private bool					m_isCameraCtrlY = true;			// カメラ操作Yフラグ：新たな仕様に合わせる。
	private float					m_cameraInverse = 1.0f;			// カメラ反転。


	// Use this for initialization
	void Start ()
	{
		m_type	   = TouchType.NONE;
		m_isPress  = false;

		m_swipeMoved = Vector2.zero;

		m_defaultCameraPos = m_hitCamera.transform.localPosition;
		m_defaultQuat      = m_hitCamera.transform.localRotation;

		return;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Inertia runs only while no touch is active, inside a pan box of plus or minus 6 on x and
		// 9 on z around the starting position.
		if(m_type == TouchType.NONE)
		{
			// 移動させる。
			Vector3 movePos = m_hitCamera.transform.localPosition + (m_vel * m_velScale);
			
			// 制限を掛ける。
			float setX = movePos.x;
			float setZ = movePos.z;
			
			if(setX > m_defaultCameraPos.x + SWIPE_TRANS_MAX)
			{
				setX = m_defaultCameraPos.x + SWIPE_TRANS_MAX;
			}
			else if(setX < m_defaultCameraPos.x - SWIPE_TRANS_MAX)
			{
				setX = m_defaultCameraPos.x - SWIPE_TRANS_MAX;
			}
			
			if(setZ > m_defaultCameraPos.z + SWIPE_TRANS_MAX * 1.5f)
			{
				setZ = m_defaultCameraPos.z + SWIPE_TRANS_MAX * 1.5f;
			}
			else if(setZ < m_defaultCameraPos.z - SWIPE_TRANS_MAX * 1.5f)
			{
				setZ = m_defaultCameraPos.z - SWIPE_TRANS_MAX * 1.5f;
			}
			
			// セットする。
			m_hitCamera.transform.localPosition = new Vector3(setX, movePos.y, setZ);
		}

		// The scale falls by 0.04 per frame, so a drift starting at 1 stops after 25 frames;
		// rotation mode never raises it, so only pans drift.
		m_velScale = Mathf.Max(0, m_velScale - 0.04f);

		return;
	}
	
	/// <summary>
	/// 押下コリジョン。
	/// </summary>
	private void OnPressedCollision(Vector3 pos)
	{
		m_type = TouchType.TOUCH;
		m_isPress = true;
		m_velScale = 0.0f;

		m_pressedPos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(pos);
	}

	/// <summary>
	/// 移動コリジョン。
	/// </summary>
	private void OnMoveCollision(Vector3 pos)
	{
		Vector3 movePos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(pos);

		// 最初にタッチした所から移動しているのを確認する。
		if((m_type == TouchType.TOUCH) && (Vector3.Distance(m_pressedPos, movePos) > SWIPE_LENGTH))
		{
			m_oldMovePos = movePos;

			// スワイプフラグを立てる。
			m_type = TouchType.SWIPE;
		}

		// スワイプ中。
		if(m_type == TouchType.SWIPE)
		{
			// スワイプ中は、前回値よりも動いている事を確認する。
			if(Vector3.Distance(m_oldMovePos, movePos) < SWIPE_LENGTH)
			{
				// Small moves also cancel inertia, so pausing before release leaves no drift.
				m_velScale = 0.0f;
				return;
			}

			// 下方向のスワイプ量に応じて上下軸の効きを弱める。
			Vector3 movedVec = m_oldMovePos - movePos;
			float trans = 1.0f;

			// Once the accumulated downward swipe passes 30, vertical input is damped linearly
			// toward 0.3 at 220; an offset of -125 gives remScale 0.5 and trans 0.65.
			if(m_swipeMoved.y < -30.0f)
			{
				float remScale = (m_swipeMoved.y * -1.0f - 30.0f) / (SWIPE_CTRL_MAX - 30.0f);
				trans = Mathf.Lerp(1.0f, 0.3f, remScale);
			}

			m_swipeMoved.x += movedVec.x;
			m_swipeMoved.x = Mathf.Min(SWIPE_CTRL_MAX, Mathf.Max(-SWIPE_CTRL_MAX, m_swipeMoved.x));
			m_swipeMoved.y += movedVec.y * trans;
			m_swipeMoved.y = Mathf.Min(SWIPE_CTRL_MAX, Mathf.Max(-SWIPE_CTRL_MAX, m_swipeMoved.y));
			
			float moveScaleX = 0.0f;
			float moveScaleY = 0.0f;
			// With m_isInv set the factor is -1, so the camera moves opposite to the finger.
			m_cameraInverse = (m_isInv) ? -1 : 1;

			moveScaleX = (!m_isCameraCtrlX) ? 0.0f : m_swipeMoved.x / SWIPE_CTRL_MAX * m_cameraInverse;
			moveScaleY = (!m_isCameraCtrlY) ? 0.0f : m_swipeMoved.y / SWIPE_CTRL_MAX * m_cameraInverse;

			// カメラ移動の場合。
			if(m_isCameraTrans)
			{
				float camX = (!m_isCameraCtrlX) ? 0.0f : moveScaleX * SWIPE_TRANS_MAX;
				float camZ = (!m_isCameraCtrlY) ? 0.0f : moveScaleY * SWIPE_TRANS_MAX * 1.5f;
				
				Vector3 defPos = m_defaultCameraPos;
				Vector3 vec = new Vector3(camX, 0, camZ) + defPos;
				
				// 連続移動用変数入れ替え。
				m_vel = new Vector3(SWIPE_TRANS_MAX * (movedVec.x / SWIPE_CTRL_MAX) * m_cameraInverse, 0, SWIPE_TRANS_MAX * 1.5f * (movedVec.y * trans / SWIPE_CTRL_MAX) * m_cameraInverse);
				// The step in m_vel for a 22-unit horizontal move is 6 × 22 / 220 = 0.6 (negated
				// when inverted); clamping to the pan box happens only in Update after release.
				m_velScale = 1.0f;
				
				m_hitCamera.transform.localPosition += m_vel;
			}
			// カメラ回転の場合。
			else
			{
				// オイラー角の場合。
				float remX = (!m_isCameraCtrlX) ? 0.0f : moveScaleY * SWIPE_ROT_MAX;
				// Rotation is absolute: the default angles plus up to 30 degrees of pitch and yaw
				// from the accumulated offset.
				float remY = (!m_isCameraCtrlY) ? 0.0f : moveScaleX * -1 * SWIPE_ROT_MAX;
				
				Vector3 defQuat = m_defaultQuat.eulerAngles;
				Vector3 movVec = new Vector3(remX, remY, 0);
				m_hitCamera.transform.localRotation = Quaternion.Euler(movVec + defQuat);
				
				// カメラピッチ。
				m_cameraPitchFactor = Mathf.Max(0.0f, moveScaleY - 0.3f);
				// Beyond 0.3 of the vertical range the camera is pulled back along its view
				// direction; moveScaleY 0.8 gives factor 0.5, 5 units behind the start position.
				Vector3 dir = getHitCameraDir() * -1.0f;
				dir.Normalize();

				m_hitCamera.transform.localPosition = m_defaultCameraPos + (dir * m_cameraPitchFactor * 10);
			}

			m_oldMovePos = movePos;
		}

		return;
	}

	private void OnReleasedCollision(Vector3 pos)
	{
		Vector3 movePos = EL_Singleton<GameManager>.GetInstance().UICamera.WorldToScreenPoint(pos);
		
		// タッチ中に呼ばれた場合はラインレイを飛ばす。
		if(m_isPress && (m_type == TouchType.TOUCH))
		{
			// Only a press that never became a swipe casts a ray.
			Ray ray = m_hitCamera.ScreenPointToRay(movePos);
			RaycastHit hit;
			
			// 当たった対象があるならヒットを通知する。
			if(Physics.Raycast(ray, out hit, 1000.0f))
			{
				DefenceHitCollider hitObj = hit.collider.gameObject.GetComponent<DefenceHitCollider>();
				
				if(hitObj != null)
				{
					hitObj.OnHit(hit.point);
				}
			}
			else
			{
				// A tap that hits nothing closes the enemy window.
				m_defenceMain.DestroyEnemyWindow();
			}
		}
		
		// Resetting to NONE hands the camera back to Update's inertia.
		m_type = TouchType.NONE;
		
		return;
	}


	private Vector3 getHitCameraDir()
	{
		// カメラの回転乗算により向きを取得。
		var dir = new Vector3(0, 0, m_hitCamera.far);
		
		// Rotating a forward vector of far-clip length gives the view direction; the caller uses
		// only its normalised form.
		return m_hitCamera.transform.localRotation * dir;
	}
	
	
	// Debug.
	void OnGUI()
	{
	}
}
