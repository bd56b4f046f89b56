/*
 * Represents one daily mission parsed from server JSON, with its progress toward a goal and an
 * NDGift reward built from the same JSON object. The JSON passed to Init is kept so that Clone can
 * build a fresh copy by parsing it again.
 */
using Newtonsoft.Json.Linq;
using System;

public class NDDailyMission : NDData, ICloneable
{
    private string _id;
    public string Id
    {
        get { return _id; }
    }

    private int _goal;
    public int Goal
    {
        get { return _goal; }
    }

    private int _current;
    public int Current
    {
        get { return _current; }
    }

    private string _desc;
    public string Desc
    {
        get { return _desc; }
    }

    private int _receiveStatus;
    public int ReceiveStatus
    {
        get
        {
            return _receiveStatus;
        }
        set
        {
            _receiveStatus = value;
        }
    }

    private NDGift _gift;
    public NDGift Gift
    {
        get { return _gift; }
    }

    JObject _setJson;

    public override void Init(JObject json)
    {
        // Stored before parsing, so it is kept even if a later field throws.
        _setJson = json;
        try
        {
            _id = json["id"].Value<string>();
            _goal = json["goal"].Value<int>();
            _current = json["current"].Value<int>();
            _desc = json["desc"].Value<string>();
            _receiveStatus = json["receiveStatus"].Value<int>();

            _gift = new NDGift();
            _gift.Init(json);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }

    /// <summary>
    /// The copy reflects the stored JSON, not later setter changes: after Init with receiveStatus 0
    /// and then ReceiveStatus = 1, the clone reports 0. Clone requires Init to have run first,
    /// since it parses the stored JSON again.
    /// </summary>
    public object Clone()
    {
        NDDailyMission dm = new NDDailyMission();
        dm.Init(this._setJson);
        return dm;
    }

    public override void SetValue(JObject json)
    {
        try
        {
            Init(json);
        }
        catch (Exception exception)
        {
            throw exception;
        }
    }
}
