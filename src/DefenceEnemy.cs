/*
 * Adds cosmetic behaviour to an enemy. On Start, it sets both eye blink animations to one random
 * frame, so separate enemies blink at different moments. If a shadow node is assigned, it also
 * creates a shadow prefab under this object. Each frame, the shadow follows that node horizontally
 * at a fixed height. GetRightHand exposes the assigned hand bone.
 */
using UnityEngine;

public class DefenceEnemy : MonoBehaviour {
    [SerializeField]
    private GameObject m_boneHand; // 持つ手のボーン
    [SerializeField]
    private GameObject shadowCastNode = null;
    private GameObject _shadow = null;
    [SerializeField]
    private exSprite[] eyes = new exSprite[2];

    // Use this for initialization
    void Start()
    {
        //瞬きアニメーションの開始フレームをずらす
        if (eyes[0] != null)
        {
            float eyeLen = eyes[0].GetComponent<exSpriteAnimation>().animations[0].length;
            // Converts the clip length in seconds to a frame count at 60 per second and picks a
            // random frame within it. Both eyes get the same frame, so they blink together.
            eyeLen = Random.Range(0.0f, eyeLen*60);
            eyes[0].GetComponent<exSpriteAnimation>().SetFrame("bosseyeanim", (int)eyeLen);
            eyes[1].GetComponent<exSpriteAnimation>().SetFrame("bosseyeanim", (int)eyeLen);
        }
        if (shadowCastNode != null)
        {
            _shadow = (GameObject)Instantiate(Resources.Load("Prefabs/LoginBonus/Shadow"));
            _shadow.transform.parent = this.transform;
            _shadow.transform.localPosition = new Vector3(0, 0, 0);
            _shadow.transform.localRotation = Quaternion.Euler(90, 0, 0);
            _shadow.transform.localScale = new Vector3(0.005f, 0.005f, 0.005f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (_shadow != null)
        {
            // The world position is overwritten after parenting, so the shadow stays on the plane
            // y = -3.5 while following the node's x and z.
            _shadow.transform.position = new Vector3(shadowCastNode.transform.position.x, -3.5f, shadowCastNode.transform.position.z);
        }
    }
    public GameObject GetRightHand()
    {
        return m_boneHand;
    }
}
