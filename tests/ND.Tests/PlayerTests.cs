using System;
using UnityEngine;
using Xunit;

// The start boots what the player boots, against the server stand-in: the logo, the start button, login, the main view.
[Collection("Engine")]
public class PlayerTests
{
    [Fact]
    public void StartTouchLogsInAndShowsTheMainViewWithTheUsersName()
    {
        GameServer server = GameServer.Start(0);
        Environment.SetEnvironmentVariable("ND_API_URL", server.Url);
        try
        {
            Engine.Reset();
            NDAccountManager.Instance.MainUser.UserId = "u1";   // a returning user: the id the device kept
            Player.Boot();
            Engine.Run(1f);
            Player.Command("NDLogoView btnStartTouch");
            Engine.Run(3f);
            Player.Command("NDAttendancePopup RemoveView");   // the day's attendance popup comes first
            Engine.Run(1f);

            Assert.NotNull(UnityEngine.Object.FindObjectOfType<NDMainView>());
            Assert.Equal("Player", UnityEngine.Object.FindObjectOfType<NDMainTopView>()._txtNick.text);
        }
        finally { server.Stop(); }
    }
}
