/*
 * Invokes the callback at once with a new 256x256 render texture with a 24-bit depth buffer, which
 * is never rendered into.
 */
using System;
using UnityEngine;

/// <summary>
/// ユーザーのプロフィール写真。撮影用のシーン（カメラ・ドール）が無いので、空の写真を渡す
/// </summary>
public static class NDDollProfileScene
{
    public static void TakeShot(NDAccount account, Action<dRenderTexture> callback)
    {
        callback(new dRenderTexture(new RenderTexture(256, 256, 24)));
    }
}
