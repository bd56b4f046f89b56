using UnityEngine;
using Xunit;

// The start boots what the player boots, against the server stand-in: the logo, the start button, login, the main view.
[Collection("Engine")]
public class PlayerTests
{
    [Fact]
    public void StartTouchLogsInAndShowsTheMainViewWithTheUsersName()
    {
        new GameSession();

        Assert.NotNull(Object.FindObjectOfType<NDMainView>());
        Assert.Equal("Player", Object.FindObjectOfType<NDMainTopView>()._txtNick.text);
    }
}
