using System.Collections.Generic;

/// <summary>
/// Id lookup built from an array of values: each value is keyed by its GetID(). Values whose id
/// is the invalid id (an entry left empty) are not entered.
/// </summary>
public class EL_IDMap<K, V> : Dictionary<K, V> where V : EL_IDMapValue<K>
{
	public EL_IDMap(V[] values, K invalidID)
	{
		foreach (V value in values)
		{
			K id = value.GetID();
			if (!EqualityComparer<K>.Default.Equals(id, invalidID))
			{
				this[id] = value;
			}
		}
	}
}
