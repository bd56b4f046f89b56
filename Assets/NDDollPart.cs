/*
 * Empty marker components; each subclass tags a costume prefab's slot so it can be found by
 * component type.
 */
using UnityEngine;

/// <summary>
/// 着せ替えパーツの種類（コスチュームのプレハブに付き、NDDollがこの型で着脱する）
/// </summary>
public class NDDollPart : MonoBehaviour
{
}

public class NDDollBody : NDDollPart { }
public class NDDollHead : NDDollPart { }
public class NDDollHands : NDDollPart { }
public class NDDollLegs : NDDollPart { }
public class NDDollFeet : NDDollPart { }
public class NDDollFace : NDDollPart { }
