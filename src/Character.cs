/*
 * An abstract Unity component base that declares death, attribute and HP queries.
 */
using UnityEngine;

public abstract class Character : MonoBehaviour
{
    public abstract bool IsDead();

    public abstract int GetAttr();

    public abstract int GetHP();

    public abstract int GetMaxHP();
}
