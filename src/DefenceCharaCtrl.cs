/*
 * Moves one defence character along one of the field's paths. Initialize picks a path at random
 * and places the character at its first point. Update then runs a state machine that alternates
 * IDLE pauses with MOVE segments until the second-to-last point is passed. After that it waits in
 * READY until the overall attack time has elapsed and then destroys the object. m_totalTimer
 * counts every frame from the start, so m_attackTime bounds the whole run. A hit raises the
 * callback given to Initialize. Initialize must run before the first Update, because the movement
 * code reads m_field.
 */
using UnityEngine;
using System.Collections;

public class DefenceCharaCtrl : DefenceHitCollider {

    private enum State
    {
        IDLE,
        MOVE,
        READY,
        ATTACK,
        DIE,
        MAX,
    }

    private float m_attackTime = 120.0f;

    // ラインレンダラー
    [SerializeField]
    private LineRenderer m_line;
    private Vector3 m_lineTargetPos = Vector3.zero;
    private Vector3 m_lineBasePos;

    private State     m_state;
    private int       m_moveType;
    private float     m_moveTime;
    private int       m_moveCount;
    private float     m_timer;
    private float     m_totalTimer;
    private DefenceField m_field;
    // ヒット時のコールバック
    private System.Action<GameObject, Vector3> m_hitCallBack;
    //-------------------------------------------------------------------------------
    /*
     * public関数
     */
    //-------------------------------------------------------------------------------
    public void Initialize(DefenceField field, System.Action<GameObject, Vector3> cb)
    {
        m_state = State.IDLE;
        m_field = field;

        //使用する経路を決める
        m_moveType = Random.Range(0, 3);
        m_moveCount = 0;
        // Splits the attack time into one idle slot per path point plus one. With 4 points, each
        // idle wait is 120 / 5 = 24 seconds.
        m_moveTime = m_attackTime / (m_field.getPathData(m_moveType).GetPathCount() + 1);

        //位置を最初の場所にする
        gameObject.transform.localPosition = m_field.getPathData(m_moveType).GetPathTarget(0, 0);

        m_hitCallBack = cb;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        m_totalTimer += Time.deltaTime;
        // ATTACK and DIE have no handler, so the character does nothing in those states.
        switch (m_state)
        {
            case State.IDLE:
                UpdateIdle();
                break;
            case State.MOVE:
                UpdateMove();
                break;
            case State.READY:
                UpdateReady();
                break;
        }

    }

    void UpdateIdle()
    {
        m_timer += Time.deltaTime;

        //待機時間が終わったら
        if (m_totalTimer >= m_attackTime)
        {
            gameObject.SetActive(false);
            gameObject.collider.enabled = false;
            m_state = State.ATTACK;
        }
        else if (m_timer > m_moveTime)
        {
            m_state = State.MOVE;
            m_timer = 0;
        }

    }
    
    void UpdateMove()
    {
        //何も考えず、指定地点まで移動するだけ
        Vector3 pos = m_field.getPathData(m_moveType).GetPathTarget(m_moveCount, m_timer / 3.0f);
        gameObject.transform.localPosition = pos;

        //時間が終わったら待機状態に移行
        if (m_timer >= 3.0f)
        {
            m_state = State.IDLE;
            m_timer = 0;
            m_moveCount++;
            //全部移動しきったら次の状態に行く
            if (m_moveCount >= m_field.getPathData(m_moveType).GetPathCount() - 1)
            {
                gameObject.collider.enabled = false;
                m_state = State.READY;
            }
        }
        else
        {   
            //加速ノードなら、移動速度を変更する
            float rate = 1.0f;
            if (m_field.getPathData(m_moveType).getNodeType(m_moveCount) == DefencePathNode.Type.SPEED)
            {
                // A SPEED node's parameter divides the timer rate. A parameter of 2 halves the
                // rate, so that segment takes 6 seconds instead of 3.
                rate = 1.0f/ m_field.getPathData(m_moveType).getNodeParam(m_moveCount);
            }
            m_timer += Time.deltaTime * rate;
        }
    }
    void UpdateReady()
    {
        //残り時間終わったら消える
        if (m_totalTimer >= m_attackTime)
        {
            Destroy(this.gameObject);
        }
    }
    //ラインレンダラー始まり
    public void StartLine(Vector3 targetPos)
    {
            m_lineBasePos = gameObject.transform.position;
            m_lineTargetPos = targetPos;
            // The target is flattened to this object's height so that the line stays level.
            m_lineTargetPos.y = gameObject.transform.position.y;
            m_line.SetPosition(0, m_lineBasePos);
            m_line.SetPosition(1, m_lineTargetPos);        
    }
    IEnumerator LoopAnim()
    {
        // Waits a random 0 to 0.99 seconds in 0.01 steps (the int Range excludes 100), so
        // characters start their bobbing out of phase.
        float waitTime = Random.Range(0, 100) / 100.0f;
        yield return new WaitForSeconds(waitTime);

        // Bobs 0.5 units up and back down in a ping-pong loop, 0.4 seconds each way, with no end.
        iTween.MoveBy(this.gameObject,
            
             iTween.Hash
                 (
                  "y", 0.5f,
                  "time", 0.4f,
                  "isLocal", true,
                  "easeType", iTween.EaseType.easeOutQuad,
                  "loopType", iTween.LoopType.pingPong
                 )
            );
    }

    //-------------------------------------------------------------------------------
    /*
     * UI関数
     */
    //-------------------------------------------------------------------------------
    public override void OnHit(Vector3 pos)
    {
        CreateEnemyWindow();
    }
    //-------------------------------------------------------------------------------
    /*
     * private関数
     */
    //-------------------------------------------------------------------------------
    void CreateEnemyWindow()
    {
        // This is the same 2.5 height offset that DefenceEnemyWindow adds above its parent.
        Vector3 pos = new Vector3(0, 2.5f, 0);
        m_hitCallBack(this.gameObject, pos);
    }
}
