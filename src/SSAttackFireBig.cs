/*
 * One second after starting, spawns a smoke effect 2 units below this object's parent and hands it
 * to EnemyManager's transform. The smoke is spawned only if an EnemyManager instance exists at
 * that moment, and this object needs a parent.
 */
using UnityEngine;
using System.Collections;

public class SSAttackFireBig : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        StartCoroutine("CreateSmoke", 1.0f);
    }
	
	// Update is called once per frame
	void Update ()
    {
	}

    private IEnumerator CreateSmoke(float wait_second)
    {
        yield return new WaitForSeconds(wait_second);

        if (EL_Singleton<EnemyManager>.GetInstance() != null)
        {
            GameObject smoke = (GameObject)Instantiate(Resources.Load("Prefabs/Battle/Effect/SSAttackFireSmoke"));
            // The world position is set before parenting, and assigning transform.parent keeps
            // that world position. After that, the scale and rotation are reset relative to
            // EnemyManager.
            smoke.transform.position = transform.parent.position + new Vector3(0.0f, -2.0f, 0.0f);
            smoke.transform.parent = EL_Singleton<EnemyManager>.GetInstance().transform;
            smoke.transform.localScale = Vector3.one;
            smoke.transform.localRotation = Quaternion.identity;
        }
        yield break;
    }
}
