/*
 * Builds a challenge stadium from server JSON by creating one NDStage per entry of its stage list,
 * then derives the event list and the count of cleared stages from those stages. SetValue resets
 * every list and counter first, so calling it again replaces the stadium instead of adding to it.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class NDChallengeStadium
{
    public enum STATUS
    {
        NEW, PLAYING, CLEAR
    }

    private List<NDStage.EVENT> _events = new List<NDStage.EVENT>();
    public List<NDStage.EVENT> Events
    {
        get { return _events; }
    }

    private int _stadiumId;
    public int StadiumId
    {
        get { return _stadiumId; }
    }

    private STATUS _status;
    public STATUS Status
    {
        get { return _status; }
    }

    private string _name;
    public string Name
    {
        get { return _name; }
    }

    private string _img;
    public string Img
    {
        get { return _img; }
    }

    private bool _unLock;
    public bool UnLock
    {
        get { return _unLock; }
    }

    private int _achieveCnt;
    public int AchieveCnt
    {
        get { return _achieveCnt; }
    }

    private List<NDStage> _stages = new List<NDStage>();
    public List<NDStage> Stages
    {
        get { return _stages; }
    }

    public void SetValue(JObject json)
    {
        _stadiumId = json["stadiumNum"].Value<int>();
        // Enum.Parse needs the exact name NEW, PLAYING or CLEAR and throws on any other string.
        _status = (STATUS)Enum.Parse(typeof(STATUS), json["status"].Value<string>());
        _name = json["name"].Value<string>();
        _unLock = json["unlock"].Value<bool>();
        // The image path from the JSON is appended to the CDN base.
        _img = dHttpPost.ASSET_CDN + json["img"].Value<string>();

        _achieveCnt = 0;
        _events.Clear();
        _stages.Clear();

        foreach (var stageKeyValue in json["stageList"].Value<JObject>())
        {
            JObject target = stageKeyValue.Value.Value<JObject>();
            // The object key and the stadium id are written into the stage JSON because
            // NDStage.SetValue reads both from there.
            target["stageId"] = int.Parse(stageKeyValue.Key);
            target["stadiumId"] = _stadiumId;

            NDStage stage = new NDStage();
            stage.SetValue(target);

            _stages.Add(stage);

            if (stage.Event != NDStage.EVENT.NORMAL)
            {
                // One entry per non-NORMAL stage, so two EXP2X stages add EXP2X twice.
                _events.Add(stage.Event);
            }

            // Counts only stages that are both unlocked and cleared.
            if (stage.UnLock && stage.Status == NDStage.STATUS.CLEAR)
            {
                _achieveCnt++;
            }
        }

        // Descending by stage id: keys "1", "2", "3" end up ordered 3, 2, 1.
        _stages.Sort((NDStage target1, NDStage target2) =>
        {
            return target2.StageId.CompareTo(target1.StageId);
        });
    }
}
