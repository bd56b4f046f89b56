using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The client's requests reach the server stand-in through ND_API_URL and come back through NDHttpPost's own parsing.
[Collection("Engine")]
public class ServerTests
{
    // NDHttpPost with a checksum the server refuses; everything after the request is NDHttpPost's own.
    class WrongChecksumPost : NDHttpPost
    {
        public static void Post(string cmd, ResponseHandler handler)
        {
            var post = new GameObject().AddComponent<WrongChecksumPost>();
            post._handler = handler;
            post.Send(GameSession.Server.Url + cmd, null);
        }

        protected override WWW Send(string url, JObject json)
        {
            var form = new WWWForm();
            form.AddField("data", dUtils.Base64Encode("{}"));
            // An empty object as data with a checksum of 0, so the server answers with its error
            // rather than login data.
            form.AddField("chkSum", "0");
            var www = new WWW(url, form);
            StartCoroutine(WaitForRequest(www));
            return www;
        }
    }

    [Fact]
    public void GetGameInfoAndLoginComeBackWithStatusOneAndTheirData()
    {
        new GameSession(toMain: false);   // the logo view asks getgameinfo
        Assert.Equal(GameSession.Server.Url + "cdn/", dHttpPost.ASSET_CDN);

        int status = 0;
        NDHttpPost.Post("login", null, (s, json) => status = s);
        Engine.Run(2f);

        Assert.Equal(1, status);
        Assert.Equal("Player", NDAccountManager.Instance.MainUser.UserName);
        Assert.Equal(1000, NDAccountManager.Instance.MainUser.Gold);
    }

    [Fact]
    public void AWrongChecksumShowsTheServersErrorAndHandsOnItsStatus()
    {
        new GameSession(toMain: false);
        int status = 0;
        WrongChecksumPost.Post("login", (s, json) => status = s);
        Engine.Run(1f);

        var dialog = Object.FindObjectOfType<NDDefaultDialog>();
        Assert.Equal("checksum error", dialog.Descript.text);
        Assert.Equal(0, status);   // the handler waits for the dialog
        // The error's status, 2, reaches the handler only once the dialog is confirmed.
        dialog.ButtonTapped(true);
        Engine.Run(0.5f);
        Assert.Equal(2, status);
    }
}
