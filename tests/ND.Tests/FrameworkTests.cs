/*
 * Checks the framework pieces on their own, without a game session. A view is a plain object under
 * a pool object, and AddView moves it into a container. Timers run on the engine's clock, and a
 * table view is wired to a hand-written delegate. The constructor gives each test a reset engine.
 * The view test records lifecycle calls in the static Log and clears it before each step it
 * checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The d-framework rules the jobs rest on: the view stack, dTimer, dUtils' checksum helpers, Wildcard, dTableView.
[Collection("Engine")]
public class FrameworkTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so the engine is reset before every test in this
    /// class.
    /// </summary>
    public FrameworkTests() { Engine.Reset(); }

    /// <summary>
    /// Static so that every LoggingView writes to the same list; only the view stack test reads it.
    /// </summary>
    static readonly List<string> Log = new List<string>();

    public class LoggingView : dView
    {
        public override void OnCreate() { Log.Add(name + ".OnCreate"); }
        public override void OnStart() { Log.Add(name + ".OnStart"); }
        public override void OnResume() { Log.Add(name + ".OnResume"); }
        public override void OnPause() { Log.Add(name + ".OnPause"); }
    }

    /// <summary>
    /// Places the view under the pool object, the parent a view returns to when it is covered or
    /// removed.
    /// </summary>
    static LoggingView PooledView(string name, GameObject pool)
    {
        var go = new GameObject(name);
        go.transform.SetParent(pool.transform, false);
        return go.AddComponent<LoggingView>();
    }

    [Fact]
    public void ViewStackPushesCoversAndRevealsWithLifeCycle()
    {
        Log.Clear();
        var pool = new GameObject("Contents");
        var container = new GameObject("UI_Content");
        LoggingView a = PooledView("A", pool), b = PooledView("B", pool);

        a.AddView(container);
        b.AddView(container);
        // Adding B pauses A before B is created, started and resumed. A view gets OnCreate only on
        // its first AddView.
        Assert.Equal(new[] { "A.OnCreate", "A.OnStart", "A.OnResume", "A.OnPause", "B.OnCreate", "B.OnStart", "B.OnResume" }, Log);
        // A container's stack lists the top view first, and GetRootView gives the bottom one.
        Assert.Equal(new[] { b.transform, a.transform }, dView.ViewStack[container.transform].ToArray());
        Assert.Same(pool.transform, a.transform.parent);          // the covered view went back to its pool
        Assert.Same(a.transform, dView.GetRootView(container.transform));

        Log.Clear();
        b.RemoveView();
        // Removing the top view pauses it and returns it to its pool. The view beneath resumes and
        // moves back under the container.
        Assert.Equal(new[] { "B.OnPause", "A.OnResume" }, Log);
        Assert.Equal(new[] { a.transform }, dView.ViewStack[container.transform].ToArray());
        Assert.Same(pool.transform, b.transform.parent);
        Assert.Same(container.transform, a.transform.parent);

        Log.Clear();
        b.AddView(container);                                      // created once: no second OnCreate
        Assert.Equal(new[] { "A.OnPause", "B.OnStart", "B.OnResume" }, Log);
    }

    [Fact]
    public void TimerWaitsItsDelayAndRepeatsUntilStopped()
    {
        var once = new List<int>();
        // A 0.5 second one-shot timer fires once, between 0.4 and 0.6 seconds, with count 1, and
        // not again.
        dTimer.Timer(0.5f, false, (count, timer) => once.Add(count));
        Engine.Run(0.4f);
        Assert.Empty(once);
        Engine.Run(0.2f);
        Assert.Equal(new[] { 1 }, once);
        Engine.Run(1f);
        Assert.Equal(new[] { 1 }, once);

        var repeats = new List<int>();
        // The repeating timer fires at 0.25, 0.5 and 0.75 seconds. Stopping it inside the third
        // callback keeps the 2 second run from reaching 8 calls.
        dTimer.Timer(0.25f, true, (count, timer) => { repeats.Add(count); if (count == 3) timer.Stop(); });
        Engine.Run(2f);
        Assert.Equal(new[] { 1, 2, 3 }, repeats);

        var hosted = new List<int>();
        var stopped = new dTimer(0.1f, true, (count, timer) => hosted.Add(count));
        // Started as a coroutine on a host component, the 0.1 second timer fires at 0.1, 0.2 and
        // 0.3 within 0.35 seconds. Stop, called from outside, then halts it for the next second.
        new GameObject("host").AddComponent<LoggingView>().StartCoroutine(stopped.Start());
        Engine.Run(0.35f);
        stopped.Stop();
        Engine.Run(1f);
        Assert.Equal(new[] { 1, 2, 3 }, hosted);
    }

    [Fact]
    public void ChecksumHelpersMatchMd5AndBase64()
    {
        // The MD5 of abc is the standard test digest, and Base64 decoding gives non-ASCII text
        // back unchanged.
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", dUtils.Md5("abc"));
        Assert.Equal("eyJhIjoxfQ==", dUtils.Base64Encode("{\"a\":1}"));
        Assert.Equal("ログイン", dUtils.Base64Decode(dUtils.Base64Encode("ログイン")));
        // Version parts compare as numbers, so 1.10.0 ranks above 1.9.9, the reverse of a plain
        // text comparison.
        Assert.True(dUtils.VersionIntToString("1.10.0") > dUtils.VersionIntToString("1.9.9"));
    }

    [Fact]
    public void WildcardStarMatchesAnyRun()
    {
        Assert.True(new Wildcard("*.game-server.example").IsMatch("chat.game-server.example"));
        Assert.True(new Wildcard("dooub, Inc.").IsMatch("dooub, Inc."));
        // The dot after the star is literal and must be present, so the bare domain does not
        // match. A dot in the pattern matches only a dot.
        Assert.False(new Wildcard("*.game-server.example").IsMatch("game-server.example"));
        Assert.False(new Wildcard("chat.example").IsMatch("chatXexample"));
    }

    /// <summary>
    /// Offers three fixed 100 by 50 cells and records each index the table asks for and each click
    /// it forwards.
    /// </summary>
    class Source : dTableViewDelegate
    {
        public readonly List<int> Asked = new List<int>();
        public readonly List<KeyValuePair<dTableViewCell, int>> Clicked = new List<KeyValuePair<dTableViewCell, int>>();
        public int GetCellCount() { return 3; }
        public Rect GetCellRect() { return new Rect(0, 0, 100, 50); }
        public float GetCellHeight(int index) { return 0; }
        public GameObject GetCell(int index) { Asked.Add(index); var go = new GameObject("cell"); go.AddComponent<dTableViewCell>(); return go; }
        public void FocusCellIndex(int index) { }
        public void onCellClicked(dTableViewCell cell, int index) { Clicked.Add(new KeyValuePair<dTableViewCell, int>(cell, index)); }
    }

    [Fact]
    public void TableViewAsksItsDelegateForCellsAndForwardsClicks()
    {
        var table = new GameObject("table");
        // The 300 high table has room for all three 50 high cells, and each index is asked for
        // once, in order.
        table.GetComponent<RectTransform>().sizeDelta = new Vector2(100, 300);
        var content = new GameObject("content");
        content.transform.SetParent(table.transform, false);
        content.AddComponent<VerticalLayoutGroup>();
        content.AddComponent<ContentSizeFitter>();
        table.AddComponent<ScrollRect>().content = content.GetComponent<RectTransform>();
        dTableView view = table.AddComponent<dTableView>();

        var source = new Source();
        view.Delegate = source;
        // Half a second of run after invalidate lets the table build its cells from the delegate
        // before the checks.
        view.invalidate();
        Engine.Run(0.5f);

        Assert.Equal(new[] { 0, 1, 2 }, source.Asked);
        Assert.Equal(3, view.Cells.Count);
        view.Cells[1].OnClick();
        Assert.Single(source.Clicked);
        Assert.Same(view.Cells[1], source.Clicked[0].Key);
        // The forwarded index is the one the cell holds in _mIndex.
        Assert.Equal(view.Cells[1]._mIndex, source.Clicked[0].Value);
    }
}
