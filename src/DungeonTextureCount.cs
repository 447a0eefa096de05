/// <summary>
/// A mutable pair of integers, index and retrievedCount, both starting at zero.
/// </summary>
public class DungeonTextureCount
{
	public int index;
	public int retrievedCount;
	public DungeonTextureCount(){}
}
