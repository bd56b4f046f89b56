using UnityEngine;

/// <summary>
/// ボーカルレッスン（PROMOTION）のミニゲーム。NDMiniLoadingScene がユーザーとフレンドのドールを差し替える
/// </summary>
public class NDGameSongBehaviour : NDGameBehaviour
{
    public NDDoll User;
    public NDDoll Friend;
}
