/*
 * Parses an attendance schedule. NDAttendance reads the current count, a month and day label and a
 * schedule object, and builds one NDAttendanceDay for each schedule entry. Each day maps its type
 * string to an NDGift.Type. For costume or material rewards it also looks the item up in
 * NDInventoryManager, so inventory data must be loaded before parsing.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

public class NDAttendanceDay : NDData
{
    NDGift.Type _type;
    int _day;
    int _amount;
    string _img = string.Empty;
    string _detail1 = string.Empty;
    string _detail2 = string.Empty;
    NDCostume _costume;
    NDMaterial _material;

    public NDAttendanceDay()
    {}

    public NDGift.Type Type
    {
        get { return _type; }
    }

    public int Day
    {
        get { return _day; }
    }

    public int Amount
    {
        get { return _amount; }
    }

    public string Img
    {
        get { return _img; }
    }

    public NDCostume Costume
    {
        get { return _costume; }
    }

    public NDMaterial Material
    {
        get { return _material; }
    }

    public override void Init(JObject json)
    {
        try
        {
            JToken token;

            // 材料かコスチュームか
            if (json.TryGetValue("type", out token))
            {
                // Matching is exact and case-sensitive; an unlisted string, or a missing type key,
                // leaves _type at its previous value.
                string type = json["type"].Value<string>();
                if (type == "COSTUME")
                {
                    _type = NDGift.Type.COSTUME;
                }
                else if (type == "MATERIAL")
                {
                    _type = NDGift.Type.MATERIAL;
                }
                else if (type == "FRIEND_POINT")
                {
                    _type = NDGift.Type.FRIEND_POINT;
                }
                else if (type == "GOLD")
                {
                    _type = NDGift.Type.GOLD;
                }
                else if (type == "CASH")
                {
                    _type = NDGift.Type.CASH;
                }
                else if (type == "CHALLENGE_TICKET")
                {
                    _type = NDGift.Type.CHALLENGE_TICKET;
                }
                else if (type == "EXP")
                {
                    _type = NDGift.Type.EXP;
                }
            }
            // day is required; for schedule entries, NDAttendance writes it from the schedule key
            // before calling Init.
            _day = json["day"].Value<int>();
            _amount = json["amount"].Value<int>();
            if (json.TryGetValue("img", out token))
            {
                _img = json["img"].Value<string>();
            }
            if (json.TryGetValue("detail_1", out token))
            {
                _detail1 = json["detail_1"].Value<string>();
            }
            if (json.TryGetValue("detail_2", out token))
            {
                _detail2 = json["detail_2"].Value<string>();
            }

            // コスチュームデータ取得
            if (_type == NDGift.Type.COSTUME)
            {
                // For COSTUME rewards, detail_1 holds the costume id.
                _costume = NDInventoryManager.Instance.GetConstCostum(_detail1);
            }
            else if (_type == NDGift.Type.MATERIAL)
            {
                // 材料データ取得
                _material = NDInventoryManager.Instance.GetMaterialById(_detail1 + "_" + _detail2);
            }
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    /// <summary>
    /// Returns the empty string unless the reward is a costume.
    /// </summary>
    public string GetCostumeId()
    {
        string id = string.Empty;
        if (_type == NDGift.Type.COSTUME)
        {
            id = _detail1;
        }
        return id;
    }

    /// <summary>
    /// Material ids join detail_1 and detail_2 with an underscore, the same key Init uses for the
    /// lookup. For example, detail_1 wood and detail_2 3 give wood_3; rewards that are not
    /// materials return the empty string.
    /// </summary>
    public string GetMaterialId()
    {
        string id = string.Empty;
        if (_type == NDGift.Type.MATERIAL)
        {
            id = _detail1 + "_" + _detail2;
        }
        return id;
    }

    public override void SetValue(JObject json)
    {
        try
        { }
        catch (Exception e)
        {
            throw e;
        }
    }
}


public class NDAttendance : NDData
{
    int _curDay;
    string _dayInfo = string.Empty;
    List<NDAttendanceDay> _arrDay = new List<NDAttendanceDay>();

    public NDAttendance()
    { }

    public int CurDay
    {
        get { return _curDay; }
    }

    public string DayInfo
    {
        get { return _dayInfo; }
    }

    public List<NDAttendanceDay> ArrDay
    {
        get { return _arrDay; }
    }

    public override void Init(JObject json)
    {
        try
        {
            // cnt becomes a zero-based index. A cnt of 3 gives _curDay 2, which points at the
            // third entry of ArrDay when the schedule is listed in day order.
            _curDay = json["cnt"].Value<int>();
            _curDay -= 1;
            // Builds a label such as 4月 12日 from the month and day strings.
            _dayInfo = string.Format("{0}月 {1}日", json["month"].Value<string>(), json["day"].Value<string>());

            // Entries are added in the schedule object's property order. The list is not cleared
            // first, so a second Init appends another full set of days.
            foreach (var target in json["schedule"].Value<JObject>())
            {
                // This writes the key into the caller's JSON, so parsing changes the input object.
                target.Value.Value<JObject>()["day"] = target.Key;
                NDAttendanceDay tmp = new NDAttendanceDay();
                tmp.Init(target.Value.Value<JObject>());
                _arrDay.Add(tmp);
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
        { }
        catch (Exception e)
        {
            throw e;
        }
    }
}
