namespace GameDataEnums
{
    /// <summary>
    /// ノートの種類（NDRPreLoadNoteManager.NoteTexture / NotePrefabs の添字）
    /// </summary>
    public enum eNoteType
    {
        /// <summary>
        /// Add new members only at the end, because each value is used as an array index.
        /// </summary>
        SHORT = 0, LONG_START, LONG_MID, LONG_END, DIRECTION, LONG_GUIDE_START, LONG_GUIDE,
    }

    /// <summary>
    /// 方向ノートの向き（NDRPreLoadNoteManager.DirectionNote の添字）
    /// </summary>
    public enum eNoteDirection
    {
        UP = 0, RIGHT, DOWN, LEFT,
    }
}
