/*
 * Extends NDAccount with friend-list data parsed from server JSON. Init fills the inherited
 * account fields and the friend fields from mostly optional keys. It also reads the stats for the
 * current NDApplication code and builds or updates the main unit from them. GetLastLoginTime turns
 * the stored login timestamp into a Japanese relative-time label.
 */
using System;
using Newtonsoft.Json.Linq;

public class NDFriend : NDAccount
{
    protected string _friendListId;
    // 친구 리스트 Id
    public string FriendListId
    {
        get { return _friendListId; }
    }

    protected string _mscode = string.Empty;
    public string FriendMscode
    {
        get { return _mscode; }
    }

    protected int _getFriendPoint;
    public int GetFriendPoint
    {
        get { return _getFriendPoint; }
    }

    protected bool _isFriend = false;
    public bool IsFriend
    {
        get { return _isFriend; }
    }

    protected bool _isFemale;
    public bool IsFemale
    {
        get { return _isFemale; }
    }

    public override void Init(JObject json)
    {
        try
        {
            JToken tok;
            // Both keys write the user id; when both are present, "friendid" wins because it is
            // read second.
            if (json.TryGetValue("userid", out tok))
            {
                _userId = tok.Value<string>();
            }
            if (json.TryGetValue("friendid", out tok))
            {
                _userId = tok.Value<string>();
            }
            if (json.TryGetValue("friendlistuid", out tok))
            {
                // 친구목록 ID 초기화
                _friendListId = tok.Value<string>();
            }

            // Inside "profile", nick, comment and level are required and cost is optional.
            if (json.TryGetValue("profile", out tok))
            {
                _userName = tok["nick"].Value<string>();
                _userComment = tok["comment"].Value<string>();
                _level = tok["level"].Value<int>();
                JToken tokTarget;
                if (tok.Value<JObject>().TryGetValue("cost", out tokTarget))
                {
                    _cost = tok["cost"].Value<int>();
                }
            }

            // "stats" must be present. Only the entry for the current application code is used,
            // and without that entry the login time, gender flag and main unit keep their earlier
            // values.
            if (json["stats"].Value<JObject>().TryGetValue(NDApplication.Instance.Code, out tok))
            {
                JObject profile = tok.Value<JObject>()["profile"].Value<JObject>();
                _mscode = NDApplication.Instance.Code;
                _lastLoginTime = profile["lastLoginedTs"].Value<long>();
                _isFemale = profile["femail"].Value<bool>();

                // The unit is created once and updated on later calls.
                if (_mainUnit == null)
                    _mainUnit = new NDUnit();

                _mainUnit.SetValue(tok.Value<JObject>());
                _mainUnit.Face = NDInventoryManager.Instance.GetConstFace(profile["face"].Value<string>());
            }

            // These keys are optional; a missing key leaves the earlier value, so parsing a
            // smaller JSON again keeps the old rank or friend data.
            if (json.TryGetValue("is_friend", out tok))
            {
                _isFriend = tok.Value<bool>();
            }

            if (json.TryGetValue("friend_point", out tok))
            {
                _getFriendPoint = tok.Value<int>();
            }

            if (json.TryGetValue("rank", out tok))
            {
                _rank = tok.Value<int>();
            }
            if (json.TryGetValue("fan", out tok))
            {
                _rankFan = tok.Value<int>();
            }
            if (json.TryGetValue("percentage", out tok))
            {
                _rankPercent = tok.Value<float>();
            }
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    public override void SetValue(JObject json)
    {
        // Runs outside the try, so parsing is all SetValue does.
        Init(json);
        try
        {
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    public string GetLastLoginTime()
    {
        // Seconds elapsed between the account manager's real time and the last login.
        double timeGap = NDAccountManager.Instance.RealTime - _lastLoginTime;
        TimeSpan ts = TimeSpan.FromSeconds(timeGap);
        string strDate = string.Empty;
        // Only the largest non-zero unit is shown: a gap of 90000 seconds is 1 day and 1 hour and
        // reads as 1 day, while 3700 seconds reads as 1 hour. Gaps under one minute, and negative
        // gaps, fall through to the zero-minute label.
        if (ts.Days > 0)   // 하루 경과
            strDate = string.Format("{0}日 前\nにログイン", ts.Days);
        else if (ts.Hours > 0)  // 한시간 경과
            strDate = string.Format("{0}時間 前\nにログイン", ts.Hours);
        else if (ts.Minutes > 0)   // 분 경과
            strDate = string.Format("{0}分 前\nにログイン", ts.Minutes);
        else
            strDate = string.Format("0分 前\nにログイン");
        return strDate;
    }
}
