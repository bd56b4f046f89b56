using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Boots what the player boots, against a server stand-in in-process started anew for each session (NDApplication reads
// ND_API_URL once), and by default taps start and logs in a returning user up to the main view. The app's own state
// (NDApplication, the account, the inventory, the game's state, the view stacks) starts anew, as it would in a new run of the program.
public sealed class GameSession
{
    /// <summary>
    /// Started once when the class loads, so the first session's Stop has a server to stop.
    /// </summary>
    public static GameServer Server { get; private set; } = GameServer.Start(0);

    public GameSession(bool toMain = true)
    {
        // A new server means a new URL, which NDApplication only picks up because its instance is
        // cleared below.
        Server.Stop();
        Server = GameServer.Start(0);   // what users told it (their tutorials' steps) starts anew too
        // This must be set before Player.Boot creates the app that reads it.
        Environment.SetEnvironmentVariable("ND_API_URL", Server.Url);
        Engine.Reset();
        // Clearing each static _instance makes the next Instance access build a fresh one.
        foreach (Type manager in new[] { typeof(NDInventoryManager), typeof(NDAccountManager), typeof(NDGameManager), typeof(dApplication) })
            manager.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // Views left by the last session would otherwise stay on the stack.
        dView.ViewStack.Clear();
        typeof(NDLogoView).GetField("_gameinfo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);   // fetched anew
        // This runs after the reset, so it writes to the fresh account.
        NDAccountManager.Instance.MainUser.UserId = "u1";   // a returning user: the id the device kept
        PlayerPrefs.SetInt(NDAccount.PREF_USEREMAIL_INVITE, 2);   // and asked to sign up on an earlier run
        Player.Boot();
        Engine.Run(1f);
        if (!toMain) return;
        Player.Command("NDLogoView btnStartTouch");
        Engine.Run(3f);
        Player.Command("NDAttendancePopup RemoveView");   // the day's attendance popup comes first
        Engine.Run(1f);
    }

    // a line of the player's input, then that much simulated time
    public static void Tap(string line, float wait = 1f)
    {
        Player.Command(line);
        Engine.Run(wait);
    }

    // the component on the active object of that name (by default the component's own)
    public static T View<T>(string name = null) where T : Component => GameObject.Find(name ?? typeof(T).Name)?.GetComponent<T>();

    // the last request of that command that reached the server stand-in, waiting up to 5 s for one (a send nothing answers)
    public static JObject Sent(string cmd)
    {
        // The request may not have reached the server yet, so poll; SpinUntil returns on timeout
        // without throwing.
        System.Threading.SpinWait.SpinUntil(() => Server.Requests.Any(r => r.Cmd == cmd), 5000);
        return Server.Requests.LastOrDefault(r => r.Cmd == cmd).Req;
    }
}
