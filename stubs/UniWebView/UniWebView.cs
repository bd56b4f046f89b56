// Stand-in for UniWebView 2 (an in-app web view): no page is shown here, so its events never fire.
using System;
using UnityEngine;

public class UniWebView : MonoBehaviour
{
    public event Func<UniWebView, bool> OnWebViewShouldClose;
    public event Action<UniWebView, string> OnEvalJavaScriptFinished;

    public string url;

    public void Load() { }
    public void GoBack() { }
    public void EvaluatingJavaScript(string javaScript) { }
}
