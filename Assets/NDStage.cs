/*
 * Describes one stage of a challenge stadium, parsed from the stage JSON that NDChallengeStadium
 * prepares. SetValue works out the banner image from the game type, then the event and ticket
 * cost, the clear status and the drop lists. Costumes and materials are looked up by id in
 * NDInventoryManager. The drop lists are cleared on each call, so parsing again replaces them.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class NDStage
{
    public enum EVENT
    {
        NORMAL, EXP2X, COIN2X, DROP2X, FREEPLAY, PLUSSTAT
    }

    public enum STATUS
    {
        PLAYING,
        CLEAR
    }

    private int _stadiumId;

    private int _stageId;
    public int StageId
    {
        get { return _stageId; }
    }

    public int StadiumId
    {
        get { return _stadiumId; }
    }

    private NDGame.Type _gameType;
    public NDGame.Type GameType
    {
        get { return _gameType; }
    }

    private string _name = string.Empty;
    public string Name
    {
        get { return _name; }
    }

    private string _desc = string.Empty;
    public string Desc
    {
        get { return _desc; }
    }

    private STATUS _status;
    public STATUS Status
    {
        get { return _status; }
    }

    private EVENT _event;
    public EVENT Event
    {
        get { return _event; }
    }

    private int _ticket;
    public int Ticket
    {
        get { return _ticket; }
    }

    private bool _unLock;
    public bool UnLock
    {
        get { return _unLock; }
    }

    private bool _NClear;
    public bool NClear
    {
        get { return _NClear; }
    }
    private bool _SClear;
    public bool SClear
    {
        get { return _SClear; }
    }

    private string _img;
    public string Img
    {
        get { return _img; }
    }

    private List<NDItem> _dropCostumes = new List<NDItem>();
    public List<NDItem> DropCostumes
    {
        get { return _dropCostumes; }
    }

    private List<NDItem> _dropMaterial = new List<NDItem>();
    public List<NDItem> DropMaterial
    {
        get { return _dropMaterial; }
    }

    public void SetValue(JObject json)
    {
        // Both ids are written into the JSON by NDChallengeStadium rather than sent inside the
        // stage object.
        _stadiumId = json["stadiumId"].Value<int>();
        _stageId = json["stageId"].Value<int>();
        _gameType = (NDGame.Type)Enum.Parse(typeof(NDGame.Type), json["gameType"].Value<string>());
        // The banner path comes from NDGameManager's table keyed by game type and is prefixed with
        // the CDN base.
        _img = dHttpPost.ASSET_CDN + NDGameManager.Instance.DicBanner[_gameType];
        string eventname = json["event"].Value<string>();
        // A JSON null event yields a null string and maps to NORMAL; any other value must name an
        // EVENT member exactly.
        if (eventname == null)
        {
            _event = EVENT.NORMAL;
        }
        else {
            _event = (EVENT)Enum.Parse(typeof(EVENT), eventname);
        }

        // FREEPLAY stages cost no ticket and do not read the "ticket" key.
        if (_event == EVENT.FREEPLAY)
            _ticket = 0;
        else
        {
            _ticket = json["ticket"].Value<int>();
        }

        _status = (STATUS)Enum.Parse(typeof(STATUS), json["status"].Value<string>());

        _name = json["name"].Value<string>();
        _desc = json["desc"].Value<string>();
        _unLock = json["unlock"].Value<bool>();

        _dropCostumes.Clear();
        _dropMaterial.Clear();

        JToken tok = null;
        // Drops are optional, but when present both the "costume" and "material" arrays must
        // exist.
        if (json.TryGetValue("drops", out tok))
        {
            foreach (JToken item in tok["costume"].Value<JArray>())
            {
                string costumeId = item.Value<string>();
                // Each id is resolved through the inventory manager, and the result is added to
                // the drop list as an NDItem.
                NDCostume costume = NDInventoryManager.Instance.GetConstCostum(costumeId);
                _dropCostumes.Add(costume);
            }

            foreach (JToken item in tok["material"].Value<JArray>())
            {
                string materialId = item.Value<string>();
                NDMaterial material = NDInventoryManager.Instance.GetMaterialById(materialId);
                _dropMaterial.Add(material);
            }
        }

        // The normal and S-grade clear flags are both required under clearLog.stage.
        _NClear = json["clearLog"]["stage"]["normal"].Value<bool>();
        _SClear = json["clearLog"]["stage"]["S_grade"].Value<bool>();
    }
}
