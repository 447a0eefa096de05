/*
 * Spawns effect prefabs by resource path at a rotating set of marker positions and scales. Each
 * effect is either parented to this object on its layer or placed in world space on a named layer.
 * A coroutine then destroys it once it stops playing. Both play methods share the two cycle
 * counters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class EffectOnEvent : MonoBehaviour
{
	[SerializeField]
	string m_layerName;
	[SerializeField]
	bool   m_hasParent = false;
	[SerializeField]
	List<GameObject> m_effectPosition;
	[SerializeField]
	List<Vector3> m_effectScale;
	
	/// <summary>
	/// The counters advance separately and wrap around. For example, with 3 positions and 2 scales,
	/// calls use (0,0), (1,1), (2,0), (0,1).
	/// </summary>
	int m_posNo   = 0;
	int m_scaleNo = 0;
	
	public void OnPlayEffect(string prefabName)
	{
		GameObject obj = Instantiate(Resources.Load(prefabName)) as GameObject;
		exSpriteAnimation anim = obj.GetComponent<exSpriteAnimation>();
		if (m_hasParent == true)
		{
			anim.transform.parent        = this.gameObject.transform;
			// Places the effect at the marker's world position, in the parent's local space.
			anim.transform.localPosition = anim.transform.parent.InverseTransformPoint(m_effectPosition[m_posNo].transform.position);
			// The child takes its parent's layer, so m_layerName is used only in the world-space
			// branch.
			anim.gameObject.layer        = anim.transform.parent.gameObject.layer;
		}
		else
		{
			anim.transform.position = m_effectPosition[m_posNo].transform.position;
			anim.gameObject.layer   = LayerMask.NameToLayer(m_layerName);
		}
		anim.transform.localScale = m_effectScale[m_scaleNo];

		m_posNo   = (m_posNo + 1) % m_effectPosition.Count;
		m_scaleNo = (m_scaleNo + 1) % m_effectScale.Count;
		
		// Started by method name with one argument. The coroutine polls at the end of each frame.
		StartCoroutine("AutoDestroyAnim", anim);
	}

        
	public void OnPlayParticle(string prefabName)
    {
		GameObject obj = Instantiate(Resources.Load(prefabName)) as GameObject;
		ParticleSystem anim = obj.GetComponent<ParticleSystem>();
		if (m_hasParent == true)
		{
			anim.transform.parent = this.gameObject.transform;
			anim.transform.localPosition = anim.transform.parent.InverseTransformPoint(m_effectPosition[m_posNo].transform.position);
			anim.gameObject.layer = anim.transform.parent.gameObject.layer;
		}
		else
		{
			anim.transform.position = m_effectPosition[m_posNo].transform.position;
			anim.gameObject.layer = LayerMask.NameToLayer(m_layerName);
		}
		anim.transform.localScale = m_effectScale[m_scaleNo];

		m_posNo = (m_posNo + 1) % m_effectPosition.Count;
		m_scaleNo = (m_scaleNo + 1) % m_effectScale.Count;

		StartCoroutine("AutoDestroyParticle", anim);
	}
	    
    IEnumerator AutoDestroyAnim(exSpriteAnimation obj)
    {
        while (true)
        {
			// Only the default clip is checked, and the object is destroyed once it is no longer
			// playing.
			if (obj.IsPlaying(obj.defaultAnimation.name) == false)
			{
				Destroy(obj.gameObject);
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	IEnumerator AutoDestroyParticle(ParticleSystem obj)
	{
		while ( true )
		{
			// Waits until the particle system reports it is not playing.
			if (obj.isPlaying == false)
			{
				Destroy(obj.gameObject);
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}
}
