/*
 * Keeps one view stack per container transform. AddView moves a view into the container and pushes
 * it, pausing and sending away the view it covers. RemoveView takes the view out and moves the one
 * beneath it back in. A view remembers the parent it came from as its pool and goes back there in
 * viewWillDisappear. Showing runs OnCreate once, then OnStart, OnResume and viewWillAppear; hiding
 * runs OnPause, then viewWillDisappear.
 */
using UnityEngine;
using System.Collections.Generic;

// 뷰 베이스. parent(컨테이너)마다 뷰 스택을 가지며, 가려진 뷰와 닫힌 뷰는 원래 있던 풀(parent)로 돌아간다.
public class dView : dComponent
{
	/// <summary>
	/// Static and keyed by container, so every view shares the same stacks.
	/// </summary>
	static Dictionary<Transform, Stack<Transform>> _viewStack = new Dictionary<Transform, Stack<Transform>>();
	protected static Vector2 _canvasSize;

	Transform _poolParent;
	bool _created;

	public static Dictionary<Transform, Stack<Transform>> ViewStack { get { return _viewStack; } }

	public RectTransform CanvasTransform { get { return GetComponent<RectTransform>(); } }

	protected static Stack<Transform> getViewStack(Transform parent)
	{
		Stack<Transform> stk;
		if (!_viewStack.TryGetValue(parent, out stk))
		{
			stk = new Stack<Transform>();
			_viewStack[parent] = stk;
		}
		return stk;
	}

	// 스택의 맨 아래 뷰
	public static Transform GetRootView(Transform parent)
	{
		Transform root = null;
		// A Stack enumerates from top to bottom, so the last item visited is the bottom view.
		foreach (Transform view in getViewStack(parent))
			root = view;
		return root;
	}

	protected bool IsRootView()
	{
		return GetRootView(transform.parent) == transform;
	}

	public virtual void AddView(GameObject parent)
	{
		Stack<Transform> stk = getViewStack(parent.transform);
		dView covered = (stk.Count > 0 && stk.Peek() != transform) ? stk.Peek().GetComponent<dView>() : null;

		// Adding a view again to the same container keeps its earlier pool parent instead of
		// replacing it with the container.
		if (transform.parent != parent.transform)
			_poolParent = transform.parent;

		Canvas canvas = parent.GetComponentInParent<Canvas>();
		if (canvas != null)
			_canvasSize = canvas.GetComponent<RectTransform>().rect.size;

		transform.SetParent(parent.transform, false);
		stk.Push(transform);

		if (covered != null)
		{
			covered.OnPause();
			covered.viewWillDisappear(covered._poolParent);
		}

		if (!_created)
		{
			_created = true;
			OnCreate();
		}
		OnStart();
		OnResume();
		viewWillAppear(parent.transform);
	}

	public virtual void RemoveView()
	{
		Transform parent = transform.parent;
		Stack<Transform> stk = getViewStack(parent);
		if (!stk.Contains(transform) && (_poolParent == null || parent == _poolParent))	// 풀에 있는 (보이지 않는) 뷰는 그대로
			return;
		Transform[] views = stk.ToArray();
		// Only removing the top view reveals another view; removing a lower view just drops it
		// from the stack.
		dView revealed = (views.Length > 1 && views[0] == transform) ? views[1].GetComponent<dView>() : null;

		OnPause();
		viewWillDisappear(_poolParent);

		if (revealed != null)
		{
			revealed.transform.SetParent(parent, false);
			revealed.OnResume();
			revealed.viewWillAppear(parent);
		}

		// Rebuilds the stack without this view, pushing from the bottom up so the remaining order
		// is unchanged.
		views = stk.ToArray();
		stk.Clear();
		for (int i = views.Length - 1; i >= 0; i--)
		{
			if (views[i] != transform)
				stk.Push(views[i]);
		}
	}

	protected virtual void viewWillAppear(Transform parent)
	{
	}

	protected virtual void viewWillDisappear(Transform parent)
	{
		transform.SetParent(parent, false);
	}

	public virtual void OnCreate()
	{
	}

	public virtual void OnStart()
	{
	}

	public virtual void OnResume()
	{
	}

	public virtual void OnPause()
	{
	}

	protected void DestroyAllChild(GameObject obj)
	{
		foreach (Transform child in obj.transform)
			Destroy(child.gameObject);
	}

	// 자식 뷰는 풀로 돌려보내고, 나머지는 떼어내서 파괴한다.
	protected void RemoveAllChild(GameObject obj)
	{
		getViewStack(obj.transform).Clear();
		for (int i = obj.transform.childCount - 1; i >= 0; i--)
		{
			Transform child = obj.transform.GetChild(i);
			dView view = child.GetComponent<dView>();
			// Views go back to their pool; other children are detached and destroyed, as are views
			// that have no pool.
			child.SetParent(view != null ? view._poolParent : null, false);
			if (view == null || view._poolParent == null)
				Destroy(child.gameObject);
		}
	}
}
