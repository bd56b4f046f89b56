/*
 * Holds one chat message parsed from server JSON, together with the sender's tag, an optional
 * shown-off costume and a formatted time of day. Init is the parsing path. InitUserMsg fills only
 * the sender and text for a message the main user writes locally, and GetBarItemText turns a
 * costume message into a rich-text announcement line. Parsing errors are logged through
 * dLog.Analyze and rethrown.
 */
using System;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class NDChat : NDData
{
    public enum Type
    {
        MESSAGE,
        ITEM
    }

    private Type _type;
    protected string _uId;

    private NDAccount _user;
    public NDAccount User
    {
        get { return _user; }
    }

    public string UId
    {
        get { return _uId; }
    }

    protected string _userName;
    public string UserName
    {
        get { return _userName; }
    }

    protected string _text;
    public string Text
    {
        get { return _text; }
    }

    protected string _time;
    public string Time
    {
        get { return _time; }
    }
    protected string _userTag;
    public string UserTag
    {
        get { return _userTag; }
    }
    /// <summary>
    /// The raw tag as received, kept unformatted next to the display form in _userTag.
    /// </summary>
    protected string _userTagFind;
    public string UserTagFind
    {
        get { return _userTagFind; }
    }
    protected bool _isUser;
    public bool IsUser {
        get { return _isUser; }
    }
    protected long _serverTS;
    public long ServerTS
    {
        get { return _serverTS; }
    }

    protected NDCostume _cos;
    public NDCostume Cos
    {
        get { return _cos; }
    }

    protected bool _isRegisterDone;
    public bool IsRegisterDone
    {
        get { return _isRegisterDone; }
    }
    
    public override void Init(JObject json)
    {
        try
        {
            _user = null;
            _uId = json["uid"].Value<string>();
            _text = json["msg"].Value<string>();
            _userName = json["nickname"].Value<string>();

            JToken tok;
            // Optional flag; when it is absent the message counts as not registered.
            if (json.TryGetValue("registerDone", out tok))
            {
                _isRegisterDone = json["registerDone"].Value<bool>();
            }
            else {
                _isRegisterDone = false;
            }
            if (json.TryGetValue("ts", out tok))
            {
                // The server timestamp goes through dUtils.DateTime and is shown in local time as
                // hour, minutes and designator, e.g. 14:05 becomes "2:05 PM" under an English
                // culture; without "ts" the current local time is used.
                _time = String.Format("{0:h:mm tt}", dUtils.DateTime(json["ts"].Value<long>()).ToLocalTime());
            }
            else {
                _time = String.Format("{0:h:mm tt}", DateTime.Now);
            }
            // Marks messages sent by the logged-in user.
            _isUser = NDAccountManager.Instance.MainUser.UserId == _uId;

            // submsg arrives as a JSON string inside the message and is parsed separately.
            JObject subJson = JObject.Parse(json["submsg"].Value<string>());
            if (subJson != null)
            {
                _userTagFind = subJson["usertag"].Value<string>();

                _userTag = subJson["usertag"].Value<string>();
                // Splits the tag into three groups of three characters inside full-width
                // parentheses: "123456789" becomes "（123 456 789）". A tag shorter than nine
                // characters makes Substring throw, and the catch logs the error and rethrows it.
                _userTag = "（"
                                + _userTag.Substring(0, 3) + " "
                                + _userTag.Substring(3, 3) + " "
                                + _userTag.Substring(6, 3) + "）";

                JToken tokTarget;
                // Only messages with an "item" entry carry a costume; GetBarItemText returns an
                // empty string for the rest.
                if (subJson.TryGetValue("item", out tokTarget))
                {
                    _cos = new NDCostume();
                    _cos.InitForChat(tokTarget.Value<JObject>());
                }
                else
                {
                    _cos = null;
                }
            }
        }
        catch (Exception exception)
        {
            dLog.Analyze("[NDChat] Init Error", exception);
            throw exception;
        }
    }
    public override void SetValue(JObject json)
    {
        try
        {
        }
        catch (Exception exception)
        {
            dLog.Analyze("[NDChat] SetValue Error", exception);
            throw exception;
        }
    }

    /// <summary>
    /// Leaves the time, tag, costume and register flag untouched, so they keep their defaults or
    /// earlier values.
    /// </summary>
    public void InitUserMsg(string msg)
    {
        _user = NDAccountManager.Instance.MainUser;
        _uId = NDAccountManager.Instance.MainUser.UserId;
        _text = msg;
        _userName = NDAccountManager.Instance.MainUser.UserName;
        _isUser = true;
    }

    public string GetBarItemText()
    {
        string result = string.Empty;

        if (_cos != null)
        {
            // Rich-text color tags highlight the user name and the costume name.
            result = string.Format("<color=#E6C017FF>{0}</color> 様が "
                                    + "<color=#E6C017FF>{1}</color> を 自慢しました!", _userName, _cos.Name);
        }

        return result;
    }
}
