/*
 * Keeps one chat connection for the app. Connect opens a ShakeSSLClient to the current ServerList
 * entry, and the client's connection and receive callbacks only record status or push messages
 * into a locked queue. Update takes one queued message per call and drives the handshake: a type 0
 * message triggers a 5000 login carrying user id and code, 5001 marks the link usable and sends
 * the 6000 room request, and 6001 returns the room id, the subscribe result and earlier messages.
 * Received chats are kept in CurrentChat and announced to registered components through the shared
 * _notify object.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class NDSocketManager
{
    private ShakeSSLClient _client = null;
    /// <summary>
    /// Shared by the client callbacks and the methods here; every enqueue, dequeue and clear of
    /// _msgQueue is made under this lock.
    /// </summary>
    private object thisLock = new object();

    private Queue<ShakeSSLClient.Message> _msgQueue = new Queue<ShakeSSLClient.Message>();
    
    private ShakeSSLClient.ConnectionStatus _status;

    /// <summary>
    /// Turns true only when Update handles a 5001 reply, not when the socket connects; Subscribe,
    /// Unsubscribe, UpdateInfo and SendMessage send nothing until then.
    /// </summary>
    private bool _isConnect = false;
    /// <summary>
    /// Set from the success flag of a 6001 reply and cleared by 6003 or a disconnect; UpdateInfo
    /// and SendMessage also require it.
    /// </summary>
    private bool _isSubscribe = false;
    /// <summary>
    /// Room sent with 6000, 6002 and 6006; starts as "auto" and is replaced by the roomid that each
    /// 6001 reply returns.
    /// </summary>
    private string _roomid = "auto";

    /// <summary>
    /// Index into ServerList of the server the next new client connects to; advanced after each
    /// failed attempt and wrapped back to 0.
    /// </summary>
    private int _tryConIdx = 0;

    private List<NDChat> _chatQueue = new List<NDChat>();
    public List<NDChat> CurrentChat
    {
        get { return _chatQueue; }
    }
    public List<Pair<string, string> > ServerList { get; set; }
    
    /// <summary>
    /// Single NDChat that holds the registered components; it is re-initialised from each incoming
    /// chat and then asked to refresh them.
    /// </summary>
    private NDChat _notify = new NDChat();

    private Regex _replacerRegex = new Regex("[&+%]");

    #region Singleton
    static NDSocketManager _instance = null;
    /// <summary>
    /// Created on first access and reused afterwards.
    /// </summary>
    public static NDSocketManager Instance
    {
        get {
            if (_instance == null)
            {
                _instance = new NDSocketManager();
            }
            return _instance;
        }
    }
    #endregion

    public NDSocketManager() { }

    public bool AvailableChat()
    {
        return _isConnect;
    }
    
    /// <summary>
    /// Only one client exists at a time. With a non-empty ServerList and no client, a new client is
    /// hooked to both callbacks and connects to ServerList[_tryConIdx], whose Second must parse as
    /// an int or Int32.Parse throws. Otherwise, including when ServerList is null or empty, it asks
    /// to subscribe, which sends only after the login reply has set _isConnect.
    /// </summary>
    public void Connect()
    {
        if (ServerList != null && ServerList.Count > 0 && _client == null)
        {
            _client = new ShakeSSLClient();
            _client.ConnectionEvent += new ShakeSSLClient.ConnectionDelegate(client_ConnectionEvent);
            _client.RecvEvent += new ShakeSSLClient.ReceivedMessageDelegate(client_ReceiveMessageEvent);
            
            _client.Connect(ServerList[_tryConIdx].First, Int32.Parse(ServerList[_tryConIdx].Second));
        }
        else
        {
            if (!_isSubscribe)
                Subscribe();
        }
    }

    /// <summary>
    /// Disconnects and drops the client and clears _isConnect so the send methods do nothing;
    /// _isSubscribe is left as it is.
    /// </summary>
    public void Disconnect()
    {
        if (_client != null)
        {
            _client.Disconnect();
            _client = null;
        }
        _isConnect = false;
    }
    
    /// <summary>
    /// Clears pending messages and stored chats under the lock before requesting the room, so chats
    /// from a previous room do not mix with the history in the 6001 reply.
    /// </summary>
    public void Subscribe()
    {
        if (_isConnect)
        {
            lock (thisLock)
            {
                _msgQueue.Clear();
                _chatQueue.Clear();
            }

            ShakeSSLClient.Message msg = new ShakeSSLClient.Message();
            msg.type1 = 6000;
            // With the default room this body is {"roomid":"auto"}.
            msg.body1 = "{\"roomid\":\"" + _roomid + "\"}";

            _client.Send(msg);
        }
    }

    public void Unsubscribe()
    {
        if (_isConnect)
        {
            ShakeSSLClient.Message msg = new ShakeSSLClient.Message();
            msg.type1 = 6002;
            msg.body1 = "{\"roomid\":\"" + _roomid + "\"}";

            _client.Send(msg);
        }
    }

    public void AddComponent(dComponent component)
    {
        _notify.AddComponent(component);
    }
    
    public void RemoveComponent(dComponent component)
    {
        _notify.RemoveComponent(component);
    }

    /// <summary>
    /// Status callback from the client. On CONNECTED it only sends an empty type 0 message; the
    /// login is sent when Update later handles an incoming type 0 message.
    /// </summary>
    private void client_ConnectionEvent(ShakeSSLClient client, ShakeSSLClient.ConnectionStatus status)
    {
        _status = status;
        switch (status)
        {
        case ShakeSSLClient.ConnectionStatus.CONNECTED:
            dLog.DebugAsync("SOCKET CONNECT");

            ShakeSSLClient.Message msgDirect = new ShakeSSLClient.Message();
            msgDirect.type1 = 0;
            client.Send(msgDirect);
            break;

        case ShakeSSLClient.ConnectionStatus.NONE:
        case ShakeSSLClient.ConnectionStatus.CONNECTION_FAILED:
            dLog.DebugAsync("SOCKET CONNECT FAIL");

            // A failure from a client that has already been replaced leaves _client alone. Either
            // way the index moves on: with three servers, 2 becomes 3 and wraps to 0, so the next
            // Connect tries the next server.
            if (client == _client)
                _client = null;
            _tryConIdx = _tryConIdx + 1;
            if (_tryConIdx >= ServerList.Count)
                _tryConIdx = 0;

            lock (thisLock)
            {
                ShakeSSLClient.Message msg = new ShakeSSLClient.Message();
                // Marker queued for Update, which only logs it.
                msg.type1 = 65535;
                _msgQueue.Enqueue(msg);
            }
            break;

        case ShakeSSLClient.ConnectionStatus.DISCONNECTED:
            // Acts only after a successful login. The client is dropped without calling Disconnect
            // on it, and the flags are cleared so the next Connect builds a new client.
            if (_isConnect)
            {
                dLog.DebugAsync("SOCKET DISCONNECT");

                lock (thisLock)
                {
                    _msgQueue.Clear();
                    _chatQueue.Clear();
                }

                _client = null;
                _isConnect = false;
                _isSubscribe = false;
            }
            break;
        }
    }

    /// <summary>
    /// Only queues the message; all handling happens in Update.
    /// </summary>
    private void client_ReceiveMessageEvent(ShakeSSLClient client, ShakeSSLClient.Message msg)
    {
        lock (thisLock)
        {
            _msgQueue.Enqueue(msg);
        }
    }

    /// <summary>
    /// Sends a 5010 message with the same user id and code body as the login, but only while logged
    /// in and subscribed.
    /// </summary>
    public void UpdateInfo()
    {
        if (_isConnect && _isSubscribe)
        {
            ShakeSSLClient.Message msg = new ShakeSSLClient.Message();
            msg.type1 = 5010;
            msg.body1 = "{"
                + "\"uid\":\"" + NDAccountManager.Instance.MainUser.UserId + "\""
                + ",\"mscode\":\"" + NDApplication.Instance.Code + "\""
            + "}";
            _client.Send(msg);
        }
    }
    
    public void SendMessage(NDChat chat, NDCostume cos)
    {
        if (_isConnect && _isSubscribe)
        {
            string msg = string.Empty;
            string submsg = string.Empty;

            if (chat != null)
            {
                msg = _replacerRegex.Replace(chat.Text, (match) =>
                {
                    return @"\u" + ((int)match.Value[0]).ToString("x4");
                });
            }

            // submsg is itself JSON nested as a string value; it holds only the usertag unless a
            // costume is given.
            var param = new JObject() {
                { "roomid", _roomid },
                { "msg", msg },
                { "submsg", new JObject
                    {
                        { "usertag", NDAccountManager.Instance.MainUser.UserTag }
                    }.ToString()
                }
            };

            if (cos != null)
            {
                var regex = _replacerRegex;
                // With a costume, the whole serialised submsg text, item JSON included, goes
                // through the same escaping and replaces the default submsg.
                submsg = regex.Replace(new JObject
                {
                    { "usertag", NDAccountManager.Instance.MainUser.UserTag },
                    { "item", cos.GetJsonForChat() }
                }.ToString(), (match) =>
                {
                    return @"\u" + ((int)match.Value[0]).ToString("x4");
                });
                param["submsg"] = submsg;
            }

            ShakeSSLClient.Message msgParam = new ShakeSSLClient.Message();
            msgParam.type1 = 6006;
            msgParam.body1 = param.ToString();

            _client.Send(msgParam);
        }
    }

    /// <summary>
    /// Each call handles at most one queued message, so a burst of N messages takes N calls to
    /// process.
    /// </summary>
    public void Update()
    {
        dLog.Trace();

        if (_msgQueue.Count > 0)
        {
            ShakeSSLClient.Message msg = null;
            lock (thisLock)
            {
                msg = _msgQueue.Dequeue();
            }

            if (msg != null)
            {
                dLog.DebugAsync(String.Format("{0} / {1}\n{2}\n{3}", msg.type1, msg.type2, msg.body1, msg.body2));
            
                // Login step: needs a live client and sends 5000 with the user id and the
                // NDApplication code.
                if (msg.type1 == 0 && _client != null)
                {
                    ShakeSSLClient.Message sendMsg = new ShakeSSLClient.Message();
                    sendMsg.type1 = 5000;
                    sendMsg.body1 = "{"
                        + "\"uid\":\"" + NDAccountManager.Instance.MainUser.UserId + "\""
                        + ",\"mscode\":\"" + NDApplication.Instance.Code + "\""
                        + "}";

                    _client.Send(sendMsg);
                }
                else if (msg.type1 == 5001 && _client != null)
                {
                    // The 5001 reply marks login as done. Subscribe then sends 6000 and also
                    // discards any messages still queued.
                    _isConnect = true;
                    Subscribe();
                }
                else if (msg.type1 == 6001)
                {
                    JObject json = JObject.Parse(msg.body1);
                    if (json != null)
                    {
                        // The server's roomid replaces "auto" for later sends. History is cleared
                        // only when success is true; otherwise earlier chats stay and the returned
                        // history is appended to them.
                        _roomid = json["roomid"].Value<string>();
                        _isSubscribe = json["success"].Value<bool>();

                        if (_isSubscribe)
                            _chatQueue.Clear();

                        JToken prev_messages;
                        if (json.TryGetValue("prev_messages", out prev_messages))
                        {
                            foreach (JObject chatjson in prev_messages.Value<JArray>())
                            {
                                // Each history entry is marked registerDone before NDChat.Init
                                // reads it. _notify is re-initialised with every entry, so it ends
                                // on the last one, and a single refresh follows the loop when any
                                // chat is stored.
                                chatjson["registerDone"] = true;

                                NDChat chat = new NDChat();
                                chat.Init(chatjson);
                                _chatQueue.Add(chat);
                                _notify.Init(chatjson);
                            }
                        }
                        
                        if (_chatQueue.Count > 0)
                            _notify.NotifyRefresh();
                    }
                }
                else if (msg.type1 == 6007)
                {
                }
                else if (msg.type1 == 6008)
                {
                    JObject json = JObject.Parse(msg.body1);
                    if (json != null)
                    {
                        // A single new chat is appended and announced immediately.
                        NDChat chat = new NDChat();
                        chat.Init(json);
                        _chatQueue.Add(chat);
                        _notify.Init(json);
                        _notify.NotifyRefresh();
                    }
                }
                else if (msg.type1 == 6003)
                {
                    // After 6003, SendMessage and UpdateInfo send nothing until another successful
                    // 6001.
                    _isSubscribe = false;
                }
            }
        }
    }
}
