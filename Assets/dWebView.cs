/*
 * Adds one UniWebView on demand, passes the margin components y, x, w, z in that order as integer
 * insets, and destroys the engine along with this object. InitWebView must run before LoadUrl or
 * GoBack.
 */
using UnityEngine;

// UniWebView 래퍼 (margins 는 네이티브 웹뷰의 화면 배치용)
public class dWebView : MonoBehaviour
{
	public UniWebView Engine { get; private set; }

	public void InitWebView(string url, Vector4 margins)
	{
		if (Engine == null)
			Engine = gameObject.AddComponent<UniWebView>();
		Engine.url = url;
		Engine.insets = new UniWebViewEdgeInsets((int)margins.y, (int)margins.x, (int)margins.w, (int)margins.z);
	}

	public void LoadUrl()
	{
		Engine.Load();
	}

	public void GoBack()
	{
		Engine.GoBack();
	}

	void OnDestroy()
	{
		if (Engine != null)
			Destroy(Engine);
	}
}
