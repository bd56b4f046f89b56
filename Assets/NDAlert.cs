/*
 * Tracks a badge count for each alert type, filled from the server's badge and alert objects, for
 * the menu badges. Init writes only the keys present in the JSON and SetCount overwrites single
 * entries. The IsBadge methods read the dictionary and treat a missing key, or a count of zero or
 * less, as no badge.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

public class NDAlert : NDData
{    
    /// <summary>
    /// Keys exist only after Init or SetCount has written them; an absent key means no badge.
    /// </summary>
    Dictionary<Type, int> _dicAlert = new Dictionary<Type, int>();
    
    // クエスト：デイリーミッション
    // 実績：達成可能な実績がある
    // ギフトボックス：受け取っていないギフト無し
    // 支援管理：未設定の支援がある

    public enum Type
    {
        MISSON,
        ACHIEVEMENT,
        GIFT,
        FRIEND_COUNT,
        FRIEND_RECEIVE,
        FRIEND_SEND,
        SUPPORT,
    }

    public NDAlert()
    {}

    public Dictionary<Type, int> DicAlert
    {
        get { return _dicAlert; }
    }

    public override void Init(JObject json)
    {
        try
        {
            JToken token;

            if (json.TryGetValue("badge", out token))
            {
                // ギフト状態
                if (json["badge"].Value<JObject>().TryGetValue("gift", out token))
                {
                    _dicAlert[Type.GIFT] = token.Value<int>();
                }

                // フレンド情報
                if (json["badge"].Value<JObject>().TryGetValue("friend", out token))
                {
                    _dicAlert[Type.FRIEND_RECEIVE] = json["badge"]["friend"]["receiveRequest"].Value<int>();
                    _dicAlert[Type.FRIEND_COUNT] = json["badge"]["friend"]["count"].Value<int>();
                    _dicAlert[Type.FRIEND_SEND] = json["badge"]["friend"]["sendRequest"].Value<int>();
                    _dicAlert[Type.FRIEND_SEND] = 0;
                    _dicAlert[Type.FRIEND_COUNT] = 0;
                }
            }

            if (json.TryGetValue("alert", out token))
            {
                // Each alert flag becomes a count of 1 or 0 so it follows the same rules in
                // IsBadge. If alert is present but one of its three keys is missing, the lookup
                // gets a null token and Init throws.
                if (token.Value<JObject>()["dailyMission"].Value<bool>())
                {
                    _dicAlert[Type.MISSON] = 1;
                }
                else
                {
                    _dicAlert[Type.MISSON] = 0;
                }

                if (token.Value<JObject>()["achivement"].Value<bool>())
                {
                    _dicAlert[Type.ACHIEVEMENT] = 1;
                }
                else
                {
                    _dicAlert[Type.ACHIEVEMENT] = 0;
                }

                if (token.Value<JObject>()["support"].Value<bool>())
                {
                    _dicAlert[Type.SUPPORT] = 1;
                }
                else
                {
                    _dicAlert[Type.SUPPORT] = 0;
                }
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public void SetCount(Type type, int count)
    {
        _dicAlert[type] = count;
    }

    /// <summary>
    /// Example: FRIEND_RECEIVE at 2 gives true, while 0, a negative value or a type never set gives
    /// false.
    /// </summary>
    public bool IsBadge(Type type)
    {
        if (!_dicAlert.ContainsKey(type))
        {
            return false;
        }

        if (_dicAlert[type] <= 0)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only FRIEND_COUNT and FRIEND_RECEIVE are checked, so FRIEND_SEND never raises the friend
    /// menu badge.
    /// </summary>
    public bool IsBadgeFriendMenu()
    {
        if (_dicAlert.Keys.Count <= 0)
        {
            return false;
        }

        bool flg = false;

        if (IsBadge(Type.FRIEND_COUNT))
        {
            flg = true;
        }

        if (IsBadge(Type.FRIEND_RECEIVE))
        {
            flg = true;
        }

        return flg;
    }

    // Menu左下のバッジ表示
    public bool IsBadgeMenu()
    {
        // True when any entry of any type is above zero, so every type, including FRIEND_SEND,
        // feeds the menu badge.
        if (_dicAlert.Keys.Count <= 0)
        {
            return false;
        }

        bool flg = false;

        foreach (KeyValuePair<Type, int> data in _dicAlert)
        {
            if (data.Value > 0)
            {
                flg = true;
            }
        }

        return flg;
    }

    public override void SetValue(JObject json)
    {
        try
        {}
        catch (Exception e)
        {
            throw e;
        }
    }
}
