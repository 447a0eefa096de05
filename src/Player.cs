/*
 * Plays the named animation on the assigned character sprite's spanim.
 */
using UnityEngine;

public class Player : MonoBehaviour 
{
	public exSprite character;

	void PlaySpriteAnim(string _name)
	{
		character.spanim.Play(_name);
	}
}
