/*
 * Builds a gift record from one JSON object and gives it a display name. Init reads the optional
 * keys into fields, maps the gift type text to the Type enum, and for costume and material gifts
 * looks up the matching item in NDInventoryManager from the detail fields. The parsed JObject is
 * kept so Clone can build a new instance by running Init again, while SetValue(NDGift) copies
 * another gift's fields into this one. GetGiftName chooses a name by type, from the looked-up item
 * or from the name constants.
 */
using UnityEngine;

using MiniJSON;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;

public class NDGift : NDData, System.ICloneable
{
    protected Type _type;
    protected string _uId;
    protected string _desc;
    protected string _receiveTime;
    protected string _img;
    protected string _detail1 = string.Empty;
    protected string _detail2 = string.Empty;
    protected int _amount;
    protected long _serverTS;
    /// <summary>
    /// Init fills at most one of these two, chosen by the type; for other types both keep what they
    /// held before, which is null on a new instance.
    /// </summary>
    private NDCostume _costume;
    private NDMaterial _material;

    /// <summary>
    /// COSTUME is the first member, so _type holds it on a new instance before Init, and it stays
    /// COSTUME when gifttype is missing or matches none of the expected texts.
    /// </summary>
    public enum Type
    {
        COSTUME,
        MATERIAL,
        FRIEND_POINT,
        GOLD,
        CASH,
        CHALLENGE_TICKET,
        EXP
    }

    public static readonly string NAME_COSTUME = "衣装";
    public static readonly string NAME_FRIEND_POINT = "フレンドポイント";
    public static readonly string NAME_GOLD = "GOLD";
    public static readonly string NAME_CASH = "ジェム";
    public static readonly string NAME_TICKET = "チケット";
    public static readonly string NAME_EXP = "EXP";

    // セットしたデータ保存
    private JObject _setJson;

    public string UId
    {
        get { return _uId; }
    }
    public string Desc
    {
        get { return _desc; }
    }
    public string ReceiveTime
    {
        get { return _receiveTime; }
    }
    public string Img
    {
        get { return _img; }
    }
    public string Detail1
    {
        get { return _detail1; }
    }
    public string Detail2
    {
        get { return _detail2; }
    }
    public Type GiftType
    {
        get { return _type; }
    }
    public int Amount
    {
        get { return _amount; }
    }
    public long ServerTS
    {
        get { return _serverTS; }
    }
    public NDCostume Costume
    {
        get { return _costume; }
    }
    public NDMaterial Material
    {
        get { return _material; }
    }

    /// <summary>
    /// Every key is optional, and a missing key leaves its field unchanged, so running Init twice
    /// on one object mixes old and new values for absent keys. The item lookups at the end need
    /// _type, _detail1 and _detail2 already set, which is why they run last.
    /// </summary>
    public override void Init(JObject json)
    {
        // セットしたデータ保存
        _setJson = json;

        try
        {
            JToken data = null;

            // id
            if (json.TryGetValue("giftid", out data))
            {
                _uId = json["giftid"].Value<string>();
            }
            // 説明
            if (json.TryGetValue("desc", out data))
            {
                _desc = json["desc"].Value<string>();
            }
            // サーバー時間
            if (json.TryGetValue("ts", out data))
            {
                // The timestamp and the amount are taken only when the token is a JSON integer; a
                // string such as "5" is skipped and the field keeps its value.
                if (data.Type == JTokenType.Integer)
                {
                    _serverTS = json["ts"].Value<Int64>();
                }
            }
            // 数量
            if (json.TryGetValue("amount", out data))
            {
                if (data.Type == JTokenType.Integer)
                {
                    _amount = json["amount"].Value<int>();
                }
            }

            // 受取日時
            _receiveTime = "gift";
            // The receive time stays "gift" unless the object has receiveDate and isHistory is
            // true, so only history entries carry an actual date.
            if (json.TryGetValue("receiveDate", out data) && json["isHistory"].Value<bool>())
            {
                _receiveTime = data.Value<string>();
            }

            // type
            if (json.TryGetValue("gifttype", out data))
            {
                string typeStr = json["gifttype"].Value<string>();
                // Matching is exact and case-sensitive, so a value such as "gold" sets no type.
                if (typeStr == "COSTUME")
                {
                    _type = Type.COSTUME;
                }
                else if (typeStr == "MATERIAL")
                {
                    _type = Type.MATERIAL;
                }
                else if (typeStr == "FRIEND_POINT")
                {
                    _type = Type.FRIEND_POINT;
                }
                else if (typeStr == "GOLD")
                {
                    _type = Type.GOLD;
                }
                else if (typeStr == "CASH")
                {
                    _type = Type.CASH;
                }
                else if (typeStr == "CHALLENGE_TICKET")
                {
                    _type = Type.CHALLENGE_TICKET;
                }
                else if (typeStr == "EXP")
                {
                    _type = Type.EXP;
                }
            }

            // 画像パス
            if (json.TryGetValue("img", out data))
            {
                _img = data.Value<string>();
            }

            // 詳細
            if (json.TryGetValue("detail_1", out data))
            {
                _detail1 = data.Value<string>();
            }
            if (json.TryGetValue("detail_2", out data))
            {
                _detail2 = data.Value<string>();
            }

            if (_type == Type.COSTUME)
            {
                _costume = NDInventoryManager.Instance.GetConstCostum(_detail1);
            }
            else if (_type == Type.MATERIAL)
            {
                // Material ids join both details with an underscore: detail_1 "a" and detail_2 "3"
                // give the id "a_3".
                _material = NDInventoryManager.Instance.GetMaterialById(_detail1 + "_" + _detail2);
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public override void SetValue(JObject json)
    {
        try
        {
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public string GetGiftName()
    {
        // A costume gift with no costume found falls back to the generic costume name, but a
        // material gift with no material found gives an empty string; the other types use the name
        // constants.
        if (_type == Type.COSTUME)
        {
            if (_costume == null)
            {
                return NAME_COSTUME;
            }
            return _costume.Name;
        }
        else if (_type == Type.MATERIAL)
        {
            if (_material == null)
            {
                return string.Empty;
            }
            return _material.Name;
        }
        else if (_type == Type.FRIEND_POINT)
        {
            return NAME_FRIEND_POINT;
        }
        else if (_type == Type.CASH)
        {
            return NAME_CASH;
        }
        else if (_type == Type.GOLD)
        {
            return NAME_GOLD;
        }
        else if (_type == Type.EXP)
        {
            return NAME_EXP;
        }
        else if (_type == Type.CHALLENGE_TICKET)
        {
            return NAME_TICKET;
        }

        return string.Empty;
    }

    public object Clone()
    {
        // The copy parses the saved JSON again and so redoes the costume and material lookups;
        // Init must have run on this instance first so that _setJson holds data.
        NDGift clone = new NDGift();
        clone.Init(_setJson);
        return clone;
    }

    public void SetValue(NDGift clone)
    {
        // Unlike Clone, this copies references, so both gifts then share the same JObject, costume
        // and material objects.
        _setJson = clone._setJson;
        _type = clone.GiftType;
        _uId = clone.UId;
        _desc = clone.Desc;
        _receiveTime = clone.ReceiveTime;
        _img = clone.Img;
        _detail1 = clone.Detail1;
        _detail2 = clone.Detail2;
        _amount = clone.Amount;
        _serverTS = clone.ServerTS;
        _costume = clone.Costume;
        _material = clone.Material;
    }

}
