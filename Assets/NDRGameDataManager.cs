/*
 * Lazily created singleton that owns one note loader, one game-data object and one sound-data
 * object, all built together in the constructor and exposed through read-only properties. Release
 * tears them down and clears the static instance, so the next Instance access builds fresh ones.
 */
using UnityEngine;

public class NDRGameDataManager
{
    MSNoteLoad _noteLoad;
    NDRGameData _rGameData;
    NDRSoundData _rSoundData;

    public NDRGameDataManager()
    {
        this._noteLoad = new MSNoteLoad();
        this._rGameData = new NDRGameData();
        this._rSoundData = new NDRSoundData();
    }

    private static NDRGameDataManager _instance = null;

    /// <summary>
    /// MSノートロードデータ取得
    /// </summary>
    public MSNoteLoad MS_NOTE_LOAD { get { return _noteLoad; } }
    /// <summary>
    /// ゲームデータ取得
    /// </summary>
    public NDRGameData R_GAME_DATA { get { return _rGameData; } }
    /// <summary>
    /// サウンドデータ取得
    /// </summary>
    public NDRSoundData R_SOUND_DATA { get { return _rSoundData; } }

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <value>The instance.</value>
    public static NDRGameDataManager Instance { get { if (_instance == null) _instance = new NDRGameDataManager(); return _instance; } }

    /// <summary>
    /// Release this instance.
    /// 解放
    /// </summary>
    public void Release()
    {
        this._noteLoad.DestroyAllNote();
        this._noteLoad = null;

        this._rGameData.init();
        this._rGameData = null;

        this._rSoundData.init();
        this._rSoundData = null;

        _instance = null;
    }

    ~NDRGameDataManager()
    {
        // Calls Release only while _noteLoad is still set, that is, only if Release has not
        // already run on this object.
        if (this._noteLoad != null) this.Release();
    }
}
