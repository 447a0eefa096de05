/// <summary>
/// A value that an EL_IDMap keys by its own id.
/// </summary>
public interface EL_IDMapValue<K>
{
	K GetID();
}
