/// <summary>
/// 素材の系統（サーバーの素材IDの名前と同じ）
/// </summary>
public enum MATERIAL_TYPE
{
	/// <summary>
	/// Member names are matched to server material IDs, so renaming one breaks that match.
	/// </summary>
	NONE, CASUAL, GORGEOUS, MODE, PREMIUM, STREET, SUPER,
}
