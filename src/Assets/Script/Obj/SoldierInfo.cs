/// <summary>
/// Pairs an index with a level as a plain value type of two ints.
/// </summary>
public struct SoldierInfo {
	public int _index;
	public int _level;

	public SoldierInfo(int index, int level) {
		_index = index;
		_level = level;
	}
}
