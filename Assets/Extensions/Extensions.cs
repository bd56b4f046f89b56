/*
 * Adds FindChildByName, a depth-first search that checks each child before that child's
 * descendants and returns the first match, or null.
 */
using UnityEngine;

// Transform 확장: 이름으로 자손을 깊이 우선으로 찾는다.
public static class TransformExtensions
{
	public static Transform FindChildByName(this Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
				return child;
			Transform found = child.FindChildByName(name);
			if (found != null)
				return found;
		}
		return null;
	}
}

namespace Extensions
{
}
