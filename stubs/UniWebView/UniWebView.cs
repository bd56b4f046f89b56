// Stand-in for UniWebView 2 (an in-app web view): no page is shown here, so its events never fire.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public event Func<UniWebView, bool> OnWebViewShouldClose;
    public event Action<UniWebView, string> OnEvalJavaScriptFinished;

    public string url;
    public UniWebViewEdgeInsets insets;

    public void Load() { }
    public void GoBack() { }
    public void EvaluatingJavaScript(string javaScript) { }
}

// The web view's margins on the screen, in points.
public class UniWebViewEdgeInsets
{
    public int top, left, bottom, right;

    public UniWebViewEdgeInsets(int top, int left, int bottom, int right)
    {
        this.top = top;
        this.left = left;
        this.bottom = bottom;
        this.right = right;
    }
}
