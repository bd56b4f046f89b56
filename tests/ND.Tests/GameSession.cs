using System;
using UnityEngine;

// Boots what the player boots, against one server stand-in in-process for the whole run (NDApplication reads
// ND_API_URL once), and by default taps start and logs in a returning user up to the main view.
public sealed class GameSession
{
    public static readonly GameServer Server = GameServer.Start(0);

    public GameSession(bool toMain = true)
    {
        Environment.SetEnvironmentVariable("ND_API_URL", Server.Url);
        Engine.Reset();
        NDAccountManager.Instance.MainUser.UserId = "u1";   // a returning user: the id the device kept
        Player.Boot();
        Engine.Run(1f);
        if (!toMain) return;
        Player.Command("NDLogoView btnStartTouch");
        Engine.Run(3f);
        Player.Command("NDAttendancePopup RemoveView");   // the day's attendance popup comes first
        Engine.Run(1f);
    }
}
