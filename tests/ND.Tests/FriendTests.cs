/*
 * Covers the friend, profile, ranking and chat screens and the chat client beneath them. Most
 * tests start a GameSession, open a screen through Tap commands and compare the visible texts and
 * dialogs with the server's answers; OpenList walks the top menu to one of the friend lists. One
 * chat test sets up a local TLS server with a self-signed certificate and expects the client to
 * refuse it. The others build frames with ShakeSSLClient.Message and decode them back through
 * Decode. They then feed the decoded chat into the shared NDSocketManager list that the chat popup
 * shows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static GameSession;
using Object = UnityEngine.Object;

// Friends, profile, ranking and chat, joined from the main view as the player joins them, against the server stand-in.
[Collection("Engine")]
public class FriendTests
{
    // the names and button labels of the friend cells the list shows
    static string[] Cells() => Resources.FindObjectsOfTypeAll<NDFriendListPopup>().Single()._tblView.Content
        .GetComponentsInChildren<NDFriendListCell>(true)
        .Select(c => c._txtName.text + ":" + c._btnOkTxt.text).ToArray();

    // the text of the dialog on top, and its OK button
    static string Dialog() => Object.FindObjectsOfType<NDDefaultDialog>().Select(d => d.Descript.text).LastOrDefault();

    /// <summary>
    /// Menu button 10 opens the friend menu, and type picks the list as the tests use them: 1
    /// friends, 2 received requests, 3 sent requests, 4 recommended users.
    /// </summary>
    static NDFriendListPopup OpenList(int type)
    {
        Tap("NDMainTopView btnMenuTouch");
        Tap("NDTopMenuView btnMenuTouch 10");
        Tap("NDFriendMenuPopup btnMenuTouch " + type, 2f);
        return View<NDFriendListPopup>("NDFriendListPopup");
    }

    [Fact]
    public void FriendListShowsTheFriendAndRemovesHim()
    {
        new GameSession();
        var list = OpenList(1);

        Assert.Equal("フレンドリスト", list._txtTitle.text);
        Assert.Equal("保有数 : 1/30", list._txtCount.text);   // getfriendlist's cnt
        Assert.Equal(new[] { "Friend:インフォ" }, Cells());
        // Rows are named from 1, so item at (1) is the only friend.
        var cell = View<NDFriendListCell>("FriendList item at (1)");
        Assert.Equal("ランク3", cell._txtRank.text);
        Assert.Equal("Hi", cell._txtMessage.text);
        Tap("FriendList item at (1) btnLeftTouch");
        Assert.Equal("フレンド削除に成功しました。", Dialog());
        Assert.Empty(Cells());
    }

    [Fact]
    public void RequestListsAcceptRejectAndCancel()
    {
        new GameSession();
        OpenList(2);
        Assert.Equal(new[] { "Mika:承認" }, Cells());
        // The OK button on a received request accepts it and drops the row.
        Tap("FriendList item at (1) btnOkTouch");
        Assert.Equal("フレンド承認に成功しました。", Dialog());
        Assert.Empty(Cells());
        Tap("NDDefaultDialog(Clone) ButtonTapped true");

        // Closing the list and reopening type 2 shows the received requests again, where the left
        // button rejects.
        Tap("NDFriendListPopup RemoveView");
        Tap("NDFriendMenuPopup btnMenuTouch 2", 2f);
        Tap("FriendList item at (1) btnLeftTouch");
        Assert.Equal("フレンド申請取消に成功しました。", Dialog());   // a reject answers as a withdrawn request
        Tap("NDDefaultDialog(Clone) ButtonTapped true");

        Tap("NDFriendListPopup RemoveView");
        Tap("NDFriendMenuPopup btnMenuTouch 3", 2f);
        Assert.Equal("フレンド申請中", View<NDFriendListPopup>("NDFriendListPopup")._txtTitle.text);
        Assert.Equal(new[] { "Rin:取消" }, Cells());
        Assert.False(View<NDFriendListCell>("FriendList item at (1)")._btnLeft.activeSelf);   // a sent request can only be withdrawn
        Tap("FriendList item at (1) btnOkTouch");
        Assert.Equal("フレンド申請取消に成功しました。", Dialog());
    }

    [Fact]
    public void SearchByTagSendsARequestAndRecommendedFriendsAreInvited()
    {
        new GameSession();
        var list = OpenList(4);
        // Of the lists used here, only the recommended one shows the search button.
        Assert.True(list._btnSearch.activeSelf);
        Assert.Equal(new[] { "Aoi:招待" }, Cells());
        Tap("FriendList item at (1) btnOkTouch");
        Assert.Equal("フレンド申請に成功しました。", Dialog());
        Assert.Empty(Cells());
        Tap("NDDefaultDialog(Clone) ButtonTapped true");

        Tap("NDFriendSearchPopup AddView Dialog_Canvas");   // the list's search button
        var search = View<NDFriendSearchPopup>("NDFriendSearchPopup");
        // 000000002 is the tag of the user named Friend. The first press of button 2 looks it up
        // and shows the add view; the second sends the request.
        search._editUserCode.text = "000000002";
        Tap("NDFriendSearchPopup btnMenuTouch 2");
        Assert.True(search._viewAddFriend.activeSelf);
        Assert.Equal("Friend", search._txtName.text);
        Assert.Equal("ランク3", search._txtRank.text);
        Tap("NDFriendSearchPopup btnMenuTouch 2");
        Assert.Equal("フレンド申請に成功しました。", Dialog());
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        // After the request, the popup is no longer shown on the dialog canvas.
        Assert.False(search.gameObject.activeInHierarchy && search.transform.parent.name == "Dialog_Canvas");
    }

    [Fact]
    public void SearchWithATagThatFindsNobodyIsRefusedAndStaysOnTheCodeView()
    {
        new GameSession();
        Tap("NDFriendSearchPopup AddView Dialog_Canvas");
        var search = View<NDFriendSearchPopup>("NDFriendSearchPopup");
        // An unknown tag and an empty field both get the not-found dialog, and the popup stays on
        // the code entry view.
        foreach (string tag in new[] { "123123123", "" })
        {
            search._editUserCode.text = tag;
            Tap("NDFriendSearchPopup btnMenuTouch 2");
            Assert.Equal("該当するユーザーが見つかりません。", Dialog());
            Tap("NDDefaultDialog(Clone) ButtonTapped true");
            Assert.True(search._viewUserCode.activeSelf);
            Assert.False(search._viewAddFriend.activeSelf);
        }
        Tap("NDFriendSearchPopup btnMenuTouch 1");   // cancel closes it
        Assert.Null(GameObject.Find("NDFriendSearchPopup"));
    }

    [Fact]
    public void InviteShowsTheUserCodeAndFallsBackWithoutSharingServices()
    {
        new GameSession();
        Tap("NDFriendInvitePopup AddView Dialog_Canvas");
        var invite = View<NDFriendInvitePopup>("NDFriendInvitePopup");
        // The nine-digit code is shown in groups of three, and the copy field holds it without
        // spaces.
        Assert.Equal("マイコード\n000 000 001", invite._txtUserCode.text);
        Assert.Equal("000000001", invite._editCopy.text);

        invite._editCopy.text = "999";   // the copy field is for copying: an edit is put back
        invite._editCopy.name = "editCopy";
        // The end-edit callback is called directly, as it would be when the player leaves the
        // field.
        invite.CallBackEndEdit(invite._editCopy);
        Assert.Equal("000000001", invite._editCopy.text);

        Tap("NDFriendInvitePopup btnMenuTouch 4");   // no mail service here: the mail view stays hidden
        Assert.False(invite._objMail.activeSelf);
        Tap("NDFriendInvitePopup btnMenuTouch 2");   // no twitter service: the share page is opened instead
        Assert.NotNull(GameObject.Find("NDFriendInvitePopup"));
    }

    [Fact]
    public void ProfileShowsTheUnitAndEditsTheComment()
    {
        new GameSession();   // right after login: its answer holds the user's units
        Tap("NDMainTopView btnUserTouch");
        var info = View<NDUserInfoView>("NDUserInfoView");
        Assert.Equal("Player", info._txtUserName.text);
        Assert.Equal("Hello", info._txtUserMessage.text);
        Assert.Equal("15", info._txtUnitStat[0].text);
        Assert.True(info._btnEdit.gameObject.activeSelf);

        Tap("NDUserInfoView btnEditTouch");
        var edit = View<NDUserInfoEditPopup>("NDUserInfoEditPopup");
        Assert.Equal("Hello", edit._editComment.text);
        edit._editComment.text = "";   // an empty comment is not sent
        // Player.Command runs without a wait here, so the next check sees whether a changecomment
        // request object exists before any time passes.
        Player.Command("NDUserInfoEditPopup btnOkTouch");
        Assert.Null(GameObject.Find("NDHttpPost : changecomment"));
        Engine.Run(1f);
        Assert.Null(GameObject.Find("NDUserInfoEditPopup"));

        Tap("NDUserInfoView btnEditTouch");
        edit._editComment.text = "Let's sing";
        Player.Command("NDUserInfoEditPopup btnOkTouch");
        // A non-empty comment creates the request object at once. Once it is answered, the popup
        // closes and the profile shows the new text.
        Assert.NotNull(GameObject.Find("NDHttpPost : changecomment"));
        Engine.Run(2f);
        Assert.Null(GameObject.Find("NDUserInfoEditPopup"));
        Assert.Equal("Let's sing", info._txtUserMessage.text);   // the answer's account data holds the new comment
        Tap("NDUserInfoView btnBackTouch");
        Assert.Null(GameObject.Find("NDUserInfoView"));
    }

    [Fact]
    public void ProfileOfAFriendHasNoEditButton()
    {
        new GameSession();
        OpenList(1);
        // On a friend row the OK button is the info button, which opens that friend's profile.
        Tap("FriendList item at (1) btnOkTouch");
        var info = View<NDUserInfoView>("NDUserInfoView");
        Assert.Equal("Friend", info._txtUserName.text);
        Assert.False(info._btnEdit.gameObject.activeSelf);
        Tap("NDUserInfoView btnInfoTouch");   // hides the stats
        Assert.False(info._viewStat.activeSelf);
        Tap("NDUserInfoView btnBackTouch");
        Assert.Null(GameObject.Find("NDUserInfoView"));
    }

    [Fact]
    public void WeeklyRankingShowsMyRankAndTheList()
    {
        new GameSession();
        Tap("NDMainTopView btnMenuTouch");
        Tap("NDTopMenuView btnMenuTouch 6", 2f);
        var rank = View<NDRankPopup>("NDRankPopup");
        // The user's rank, share, fan count and 6 remaining days come from the ranking answer; row
        // 1 is Friend with 500 fans.
        Assert.Equal("ランク\n2", rank._txtRank.text);
        Assert.Equal("上位\n50 %", rank._txtPercent.text);
        Assert.Equal("0 Fan", rank._txtFan.text);
        Assert.Equal("残り日数 : 6日", rank._txtTime.text);
        var cell = View<NDRankCell>("Ranking item at (1)");
        Assert.Equal("ランク\n1", cell._txtRank.text);
        Assert.Equal("Friend", cell._txtName.text);
        Assert.Equal("500 Fan", cell._txtFan.text);
        // A ranking row's info button opens that user's profile.
        Tap("Ranking item at (1) btnInfoTouch");
        Assert.Equal("Friend", View<NDUserInfoView>("NDUserInfoView")._txtUserName.text);
    }

    [Fact]
    public void ChatConnectsToTheListedServerAndThePopupStaysUsableWithoutIt()
    {
        // Disconnecting and clearing ServerList mean the list checked below is the one this
        // session fills in.
        NDSocketManager.Instance.Disconnect();
        NDSocketManager.Instance.ServerList = null;
        new GameSession();
        Engine.Run(2f);
        Assert.Equal(("127.0.0.1", "5223"), (NDSocketManager.Instance.ServerList[0].First, NDSocketManager.Instance.ServerList[0].Second));
        // Chat is still unavailable after the run, and the checks below cover the popup in that
        // state.
        Assert.False(NDSocketManager.Instance.AvailableChat());

        Tap("NDMainTopView btnChatTouch");
        var chat = View<NDChatPopup>("NDChatPopup");
        Assert.Equal(0, chat._tblView.transform.childCount);
        chat._editMessage.text = "hello";
        Tap("NDChatPopup btnSendTouch");   // not connected: nothing is sent, the field is cleared
        Assert.Equal("", chat._editMessage.text);
        Assert.Equal(0, chat._tblView.transform.childCount);
        // The CH button opens the channel view, where the message field takes whole numbers only.
        Tap("NDChatPopup btnCHTouch");
        Assert.Equal(UnityEngine.UI.InputField.ContentType.IntegerNumber, chat._editMessage.contentType);
        Tap("NDChatPopup btnCloseTouch");   // leaves the channel view first
        // The first close only leaves the channel view and brings the message table back; the
        // second closes the popup.
        Assert.True(chat._tblView.gameObject.activeSelf);
        Tap("NDChatPopup btnCloseTouch");
        Assert.Null(GameObject.Find("NDChatPopup"));
    }

    // a TLS server with a certificate of its own: the client checks it against the maker's pinned root and gives up
    [Fact]
    public async Task AServerNotSignedByThePinnedRootFailsTheConnection()
    {
        using var rsa = RSA.Create(2048);
        var req = new CertificateRequest("CN=127.0.0.1", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        // The certificate is exported to PKCS#12 and loaded back, so it carries a private key that
        // SslStream can use on the server side.
        using var cert = X509CertificateLoader.LoadPkcs12(req.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1)).Export(X509ContentType.Pfx), null);
        // Port 0 lets the system pick a free loopback port, which the client reads back from
        // LocalEndpoint.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task server = Task.Run(async () =>
        {
            using TcpClient c = await listener.AcceptTcpClientAsync();
            using var ssl = new SslStream(c.GetStream());
            // The handshake fails once the client rejects the certificate, so the server swallows
            // the exception and ends.
            try { await ssl.AuthenticateAsServerAsync(cert); } catch (Exception) { }
        });

        var statuses = new List<ShakeSSLClient.ConnectionStatus>();
        var client = new ShakeSSLClient();
        // Statuses may be raised on another thread, so the list is locked while adding.
        client.ConnectionEvent += (cl, s) => { lock (statuses) statuses.Add(s); };
        client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
        // Waits up to 100 × 100 ms, ten seconds, for the first status, then at most five more
        // seconds for the server task.
        for (int i = 0; i < 100 && statuses.Count == 0; i++) await Task.Delay(100);
        await Task.WhenAny(server, Task.Delay(5000));
        listener.Stop();

        // Exactly one status, CONNECTION_FAILED, with no other status before it.
        Assert.Equal(new[] { ShakeSSLClient.ConnectionStatus.CONNECTION_FAILED }, statuses);
    }

    /// <summary>
    /// Feeds one frame to a single Message in pieces: the given chunk sizes, then whatever is left.
    /// Each call must report all n bytes taken, and after the last call the second value must be 0.
    /// For the auth frame below, 16 header bytes plus a 27-byte body with chunks (10) are fed as 10
    /// and then 33.
    /// </summary>
    static ShakeSSLClient.Message Decode(byte[] bytes, params int[] chunks)
    {
        var msg = new ShakeSSLClient.Message();
        int at = 0;
        foreach (int n in chunks.Append(bytes.Length - chunks.Sum()))
        {
            Pair<int, int> r = msg.receivedBytes(bytes.Skip(at).Take(n).ToArray(), 0, n);
            Assert.Equal(n, r.First);
            at += n;
            if (at == bytes.Length) Assert.Equal(0, r.Second);
        }
        return msg;
    }

    [Fact]
    public void FramesHaveASixteenByteHeaderAndDecodeWhenSplit()
    {
        var auth = new ShakeSSLClient.Message { type1 = 5000, body1 = "{\"uid\":\"u1\",\"mscode\":\"WGK\"}" };
        byte[] bytes = auth.getBytes();
        // The ASCII body takes one byte per character, so the frame is 16 + 27 = 43 bytes.
        Assert.Equal(16 + auth.body1.Length, bytes.Length);
        // Bytes 0 to 3 hold the type little-endian (0x1388 = 5000), 4 to 7 a check value, 8 to 11
        // the body1 length of 27, and 12 to 15 are zero for this frame.
        Assert.Equal(new byte[] { 0x88, 0x13, 0, 0, 0x8C, 0x58, 0, 0, (byte)auth.body1.Length, 0, 0, 0, 0, 0, 0, 0 }, bytes.Take(16).ToArray());
        var back = Decode(bytes, 10);   // the header in two reads
        Assert.Equal((5000, auth.body1), ((int)back.type1, back.body1));

        // A frame with no body decodes with body1 null.
        var ok = Decode(new ShakeSSLClient.Message { type1 = 5001 }.getBytes());
        Assert.Equal((5001, null), ((int)ok.type1, ok.body1));

        var register = new ShakeSSLClient.Message { type1 = 6000, body1 = "{\"roomid\":\"auto\"}", body2 = "日本" };
        // The bodies are split across reads after the header, and the second body holds non-ASCII
        // text.
        var reg = Decode(register.getBytes(), 16, 5);   // header, then the bodies in two reads
        Assert.Equal((6000, "{\"roomid\":\"auto\"}", "日本"), ((int)reg.type1, reg.body1, reg.body2));

        byte[] bad = new ShakeSSLClient.Message { type1 = 6001 }.getBytes();
        // Zeroing the first check byte makes receivedBytes throw InvalidMessageException.
        bad[4] = 0;   // the check value
        Assert.Throws<ShakeSSLClient.Message.InvalidMessageException>(() => new ShakeSSLClient.Message().receivedBytes(bad, 0, bad.Length));
    }

    /// <summary>
    /// Builds a chat message in the shape the frames carry, with a fixed timestamp; submsg holds
    /// the sender's tag and, for an item share, the item.
    /// </summary>
    static string ChatJson(string uid, string nick, string msg, string submsg) =>
        new JObject { ["uid"] = uid, ["nickname"] = nick, ["msg"] = msg, ["ts"] = 1700000000, ["submsg"] = submsg }.ToString();

    // the registered room's earlier messages (6001) and a broadcast (6008) as the chat server sends them, shown by the popup
    [Fact]
    public void ChatMessagesFromTheFramesShowAsCellsAndAFriendCanBeAsked()
    {
        NDSocketManager.Instance.Disconnect();
        new GameSession();
        // The register answer for room r1 carries two earlier messages, one from Friend (u2) and
        // one from Player (u1).
        var done = new JObject { ["roomid"] = "r1", ["success"] = true, ["prev_messages"] = new JArray(
            JObject.Parse(ChatJson("u2", "Friend", "hi all", "{\"usertag\":\"000000002\"}")),
            JObject.Parse(ChatJson("u1", "Player", "hello", "{\"usertag\":\"000000001\"}"))) };
        var frame = Decode(new ShakeSSLClient.Message { type1 = 6001, body1 = done.ToString() }.getBytes());
        string item = "{\"usertag\":\"000000002\",\"item\":{\"costumeid\":\"c1001\",\"grade\":2,\"name\":\"Red Top\",\"desc\":\"\",\"cost\":3,\"level\":1,\"brand\":\"CASUAL\",\"stats\":[10,5,5]}}";
        // A broadcast with empty text and an item in submsg is an item share.
        var broadcast = Decode(new ShakeSSLClient.Message { type1 = 6008, body1 = ChatJson("u2", "Friend", "", item) }.getBytes());

        List<NDChat> chats = NDSocketManager.Instance.CurrentChat;
        // CurrentChat is the shared list the popup reads, so it is cleared before these messages
        // go in and again at the end. This keeps other tests in the collection from seeing them.
        chats.Clear();
        foreach (JObject j in JObject.Parse(frame.body1)["prev_messages"])
        {
            j["registerDone"] = true;
            var c = new NDChat();
            c.Init(j);
            chats.Add(c);
        }
        var shown = new NDChat();
        shown.Init(JObject.Parse(broadcast.body1));
        chats.Add(shown);
        // The tag is shown in groups of three inside full-width brackets.
        Assert.Equal("（000 000 002）", chats[0].UserTag);
        // IsUser is true only for u1, Player's own message.
        Assert.Equal(new[] { false, true, false }, chats.Select(c => c.IsUser).ToArray());
        Assert.Equal("Red Top", shown.Cos.Name);

        Tap("NDMainTopView btnChatTouch");
        var popup = View<NDChatPopup>("NDChatPopup");
        var cells = popup._tblView.GetComponentsInChildren<NDChatCell>();
        // Friend messages fill the friend fields and Player's fill the user fields; the friend
        // cell hides the user view.
        Assert.Equal(new[] { "hi all", "hello" }, new[] { cells[0]._txtTextFriend.text, cells[1]._txtTextUser.text });
        Assert.Equal("Friend", cells[0]._txtNameFriend.text);
        Assert.False(cells[0]._viewUser.activeSelf);
        // The item share gets its own cell type, showing the item's name and its first stat, 10.
        var itemCell = popup._tblView.GetComponentInChildren<NDChatItemCell>();
        Assert.Equal("Red Top", itemCell._viewItemFriend.transform.Find("txtName").GetComponent<TMPro.TMP_Text>().text);
        Assert.Equal("10", itemCell._txtStatFriend[0].text);

        cells[1].btnInfoTouch();   // one's own message opens nothing
        Assert.Null(GameObject.Find("NDChatUserPopup"));
        // Info on Friend's message opens a user popup. Its add button asks first, then sends the
        // request and closes the popup.
        cells[0].btnInfoTouch();
        Engine.Run(1f);
        Tap("NDChatUserPopup btnAddTouch");
        Assert.Equal("フレンド申請しますか?", Dialog());
        Tap("NDDefaultDialog(Clone) ButtonTapped true");
        Assert.Equal("フレンド申請に成功しました。", Dialog());
        Assert.Null(GameObject.Find("NDChatUserPopup"));
        chats.Clear();
    }
}
