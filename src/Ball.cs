/*
 * Drives one attack projectile along an iTween path and draws a trailing line behind it. Setup
 * resets the ball, picks an animation from the card's attribute and rarity, and attaches a
 * particle effect for high rarity. It starts the tween, which calls OnUpdate every step and
 * OnComplete at the end. OnUpdate moves the trail vertices through the posOld history. OnComplete
 * detaches the effect, optionally messages the card and sets isEnd. Cleanup destroys the ball and
 * line objects, and it runs again from OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class Ball : MonoBehaviour
{
    public GameObject ball;

    public LineRenderer line;
    public Card card;

    private string completeCardMessage = string.Empty;
    public int lineVertexNum = 4;

    protected Object completeParam;
    public Object _target;

    public int _contructDamage = -1;
    public int contructDamage
    {
		get { return _contructDamage; }
		set { _contructDamage = value; }
	}

	// Use this for initialization
	void Start ()
    {

    }
	
	// Update is called once per frame
	void Update ()
    {
    }

    private GameObject addEffect;
    //--- 弾の初期化 ---//
    public int damageAttr = -1;
	public void Setup(int vertex_num, Vector3[] path, float time, string onComplete, Object onCompleteParams, GameObject onCompleteTarget)
    {
		Utils.DeactivateChildren(gameObject, true);

		ball.transform.localPosition = Vector3.zero;
        ball.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        ball.transform.localScale = new Vector3(32.0f, 32.0f, 32.0f);
		// Local position, rotation and scale are reset first, and then the world position is put
		// on path[0], so the flight starts at the first path point.
		ball.transform.position = path[0];
        ball.transform.rotation = Quaternion.LookRotation(new Vector3(0.0f, 0.0f, 1.0f), new Vector3(0.0f, 1.0f, 0.0f));
		// Only attributes 1 and 2 pick an animation here. Other attributes keep whatever animation
		// the sprite already has.
		switch(card.param.attr)
		{
		case 1: ball.gameObject.GetComponent<exSpriteAnimation>().Play("ball_water"); break;
		case 2: ball.gameObject.GetComponent<exSpriteAnimation>().Play("ball_thunder"); break;
		}

		completeParam = onCompleteParams;
        completeCardMessage = onComplete;

        // 動かす
        Hashtable hashTable = iTween.Hash(
			"path", path,
            "movetopath", true,
            "time", time,
            "easetype", iTween.EaseType.easeInOutQuad,
            "onupdate", "OnUpdate",
            "onupdatetarget", gameObject,
            "oncomplete", "OnComplete",
            "oncompletetarget", gameObject);
        // iTween finds OnUpdate and OnComplete on this object by name, so the method names must
        // match the strings in the hash.
        iTween.MoveTo(ball.gameObject, hashTable);

        // ライン
        line.SetWidth(65.0f, 65.0f);
        lineVertexNum = vertex_num;
        if (lineVertexNum > 0)
        {
            line.SetVertexCount(lineVertexNum);
            for (int i = 0; i < lineVertexNum; ++i)
            { line.SetPosition(i, path[0]); }

            // posOld holds one entry fewer than the line has vertices, because the last vertex
            // always follows the live ball. All entries start at path[0], so the trail starts
            // collapsed on one point.
            posOld = new Vector3[lineVertexNum - 1];
            for (int i = 0; i < (lineVertexNum - 1); ++i)
            { posOld[i] = path[0]; }
        }

        // Rarity 9 or higher replaces the animation for attributes 0 to 2 and attaches a matching
        // particle. For other attributes addEffect stays null.
        if (card.param.rarity >= 9)
        {
            addEffect = null;

            // アニメーションごとにエフェクトを設定
            switch (card.param.attr)
            {
                case 0:
					ball.gameObject.GetComponent<exSpriteAnimation>().Play("attack_tama_ss_fire");
                    addEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Particle fire")); break;
                case 1:
					ball.gameObject.GetComponent<exSpriteAnimation>().Play("attack_tama_ss_water");
                    addEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/Particle water")); break;
                case 2:
					ball.gameObject.GetComponent<exSpriteAnimation>().Play("attack_tama_ss_thunder");
                    addEffect = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/particle thunder")); break;
            }
            
            // 親子関係を結ぶ
            if (addEffect != null)
            {
                // The effect is parented at the ball's origin with unit local scale, so it moves
                // along with the tweened ball.
                addEffect.transform.parent = ball.transform;
                addEffect.transform.localPosition = Vector3.zero;
                addEffect.transform.localScale = Vector3.one;
            }
        }
		else
		{
			switch(card.param.attr)
			{
			case 1: ball.gameObject.GetComponent<exSpriteAnimation>().Play("ball_water"); break;
			case 2: ball.gameObject.GetComponent<exSpriteAnimation>().Play("ball_thunder"); break;
			}
		}

        // フラグ
        isEnd = false;
    }

    Vector3[] posOld;
    /// <summary>
    /// posOld[0] is the newest recorded position. With lineVertexNum 4, vertices 0 to 2 take
    /// posOld[2], posOld[1] and posOld[0], oldest first, and vertex 3 takes the ball. The history
    /// then shifts by one, and the current position goes into posOld[0]. With 1 vertex, only the
    /// ball vertex is set.
    /// </summary>
    public void OnUpdate()
    {
        for (int i = 0; i < lineVertexNum - 1; ++i)
        { line.SetPosition(i, posOld[lineVertexNum - 2 - i]); }
        line.SetPosition(lineVertexNum - 1, ball.transform.position);

        for (int i = lineVertexNum - 2; i > 0; --i)
        { posOld[i] = posOld[i - 1]; }
        if (lineVertexNum > 1)
        { posOld[0] = ball.transform.position; }
    }
    public bool isEnd;
	private void OnComplete()
	{
		// 親子関係を解く
		if (addEffect != null)
		{
			// The effect is detached first, so it is not destroyed along with the ball when
			// Cleanup destroys that object.
			addEffect.transform.parent = null;
		}

		Utils.DeactivateChildren(gameObject, false);

		// The card is messaged only when Setup received a non-empty method name.
		if (completeCardMessage != string.Empty)
        {
            card.SendMessage(completeCardMessage, completeParam);
        }

        // isEnd is set last, after the synchronous SendMessage, so code that polls IsEnd sees the
        // end only after the card has handled it.
        isEnd = true;
    }

	public void Cleanup()
	{
		// The references are cleared, so the second call from OnDestroy skips the objects that are
		// already destroyed.
		if (ball != null)
		{
			Destroy(ball);
			ball = null;
		}
		if (line != null)
		{
			Destroy(line.gameObject);
			line = null;
		}
	}

    public bool IsEnd
    {
        get { return isEnd; }
        set { isEnd = value; }
    }

	void OnDestroy()
	{
		Cleanup();
	}
}
