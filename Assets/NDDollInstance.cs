/*
 * Component that only stores a list of bone transforms and has no logic of its own.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 着せたパーツがドールの骨格に追加した骨（脱ぐ時に消す）
/// </summary>
public class NDDollInstance : MonoBehaviour
{
    public List<Transform> CloneBones = new List<Transform>();
}
