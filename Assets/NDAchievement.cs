/*
 * Holds one achievement read from a JSON object: its id, description, goal, progress, new and
 * claimable flags, and a reward parsed by NDGift from the same object. Init parses the object and
 * keeps it; Clone rebuilds a copy from that stored object; SetValue re-parses and logs errors
 * instead of throwing them.
 */
using Newtonsoft.Json.Linq;
using System;

public class NDAchievement : NDData, ICloneable
{
    string _id;
    int _goal;
    int _current;
    bool _new;
    bool _receiveEnabled;
    string _desc;
    NDGift _gift;
    JObject _setJson;

    public NDAchievement()
    { }

    public string Id
    {
        get { return _id; }
    }

    public int Goal
    {
        get { return _goal; }
    }

    public int Current
    {
        get { return _current; }
    }

    public bool New
    {
        get { return _new; }
    }

    public bool ReciveEnabled
    {
        get { return _receiveEnabled; }
        set { _receiveEnabled = value; }
    }

    public string Desc
    {
        get { return _desc; }
    }

    public NDGift Gift
    {
        get { return _gift; }
    }

    public override void Init(JObject json)
    {
        // Stored before parsing so Clone can replay it, and kept even when a later field fails.
        _setJson = json;

        try
        {
            JToken value = null;
            // id is optional and stays null when absent; every other key is required, and a
            // missing one makes Init throw.
            if (json.TryGetValue("id", out value))
            {
                _id = json["id"].Value<string>();
            }
            
            _desc = json["desc"].Value<string>();
            _goal = json["goal"].Value<int>();
            _current = json["current"].Value<int>();
            _new = json["new"].Value<bool>();
            _receiveEnabled = json["receiveEnabled"].Value<bool>();

            _gift = new NDGift();
            _gift.Init(json);
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public object Clone()
    {
        NDAchievement data = new NDAchievement();
        // The copy reflects the JSON last passed to Init, so a value set through ReciveEnabled
        // afterwards is not carried over.
        data.Init(_setJson);
        return data;
    }

    public override void SetValue(JObject json)
    {
        try
        {
            Init(json);
        }
        catch (Exception e)
        {
            dLog.Analyze("[NDAchievement] SetValue", e);
        }
    }
}
