/// <summary>
/// 共通定数
/// </summary>
public static class NDConstant
{
	/// <summary>
	/// NDUnit.Stat の添字
	/// </summary>
	public enum Stat
	{
		/// <summary>
		/// ATK is 0, DEF is 1, SPD is 2.
		/// </summary>
		ATK = 0, DEF, SPD,
	}
}
