/*
 * Base for card icon sets: it lazily creates a swipe-guide child and toggles it, and it swaps
 * exSprite frames by name.
 */
using UnityEngine;

public class CardIconSetBase : MonoBehaviour {

	private GameObject m_swipeGuide = null;

	public void ShowSwipeGuide(bool enable) {
		if(enable) {
			// Created once and only toggled after that; it sits 20 lower on Y and 20 lower on Z in
			// world space.
			if(m_swipeGuide == null) {
				m_swipeGuide = GameObject.Instantiate(Resources.Load("Prefabs/EditCard/Common/SwipeGuide")) as GameObject;
				m_swipeGuide.transform.parent = this.transform;
				m_swipeGuide.transform.position = this.transform.position + new Vector3(0, -20f, -20f);
			} else {
				m_swipeGuide.SetActive(true);
			}
		} else {
			if(m_swipeGuide != null) {
				m_swipeGuide.SetActive(false);
			}
		}
	}

	protected void CommitSprite(exSprite sprite, string texName) {
		int index = sprite.atlas.GetIndexByName(texName);
		// A name missing from the atlas leaves the sprite unchanged.
		if(index == -1) return;

		sprite.SetSprite(sprite.atlas, index);
		sprite.Commit();
	}

}
