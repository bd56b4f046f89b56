/*
 * Builds a story chapter's data from JSON: the act number, episode identifiers and names, and an
 * NPC list. Init turns each npc entry's DEFAULT object into an NDNPC, giving it an id and an
 * intimacy taken from npc_intimacy, or -1 when the NPC is absent there. PossibleNPC later returns
 * copies of the NPCs whose intimacy is above -1. SetValue only keeps the JSON it receives so that
 * GetValue can return it.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Newtonsoft.Json.Linq;

public class NDGameStory : NDGame
{
    private Type _act;
    public Type Act { get { return _act; } }

    private string _episode;
    public string Episode { get { return _episode; } }

    private string _actName;
    public string ActName { get { return _actName; } }

    private string _episodeName;
    public string EpisodeName { get { return _episodeName; } }

    private List<NDNPC> _arrNPC = new List<NDNPC>();
    public List<NDNPC> NPC { get { return _arrNPC; } }

    private JObject _json;

    public override void Init(JObject json)
    {
        base.Init(json);

        try
        {
            JObject jsonCalc = json.Value<JObject>();
            // npc and npc_intimacy are read directly, so Init throws when either is missing; the
            // other fields are optional.
            JObject npcIntimacy = json["npc_intimacy"].Value<JObject>();
            JObject npcs = json["npc"].Value<JObject>();

            JToken token;
            if (jsonCalc.TryGetValue("episode", out token))
            {
                _episode = token.Value<string>();
            }

            if (jsonCalc.TryGetValue("actName", out token))
            {
                _actName = token.Value<string>();
            }

            if (jsonCalc.TryGetValue("episodeName", out token))
            {
                _episodeName = token.Value<string>();
            }

            if (jsonCalc.TryGetValue("act", out token))
            {
                // Only 1 and 2 are mapped, and any other number leaves _act at its previous value.
                if (token.Value<int>() == 1) {
                    _act = Type.ACT_1;
                } else if (token.Value<int>() == 2) {
                    _act = Type.ACT_2;
                }
            }

            foreach (KeyValuePair<string, JToken> item in npcs)
            {
                JObject row = new JObject();
                // Value<JObject>() returns the same object held in json, so writing id and
                // intimacy below also changes the input JSON.
                row = item.Value.Value<JObject>()["DEFAULT"].Value<JObject>();
                row["id"] = item.Key;

                if (npcIntimacy.TryGetValue(item.Key, out token))
                {
                    row["intimacy"] = npcIntimacy[item.Key].Value<int>();
                }
                else
                {
                    // -1 marks an NPC that is absent from npc_intimacy, and PossibleNPC leaves
                    // such NPCs out.
                    row["intimacy"] = -1;
                }

                NDNPC calc = new NDNPC();
                calc.Init(row);

                _arrNPC.Add(calc);
            }
           
        }
        catch (Exception er)
        {
            throw er;
        }
    }

    public override void SetValue(JObject json)
    {
        try
        {
            _json = json;
        }
        catch (Exception er)
        {
            throw er;
        }
    }

    /// <summary>
    /// Returns null until SetValue has run.
    /// </summary>
    public JObject GetValue()
    {
        return _json;
    }

    public List<NDNPC> PossibleNPC()
    {
        List<NDNPC> list = new List<NDNPC>();
        foreach (NDNPC npc in _arrNPC)
        {
            if (npc.Intimacy > -1) {
                // Adds what Clone returns rather than the stored entry.
                NDNPC clone = npc.Clone() as NDNPC;
                list.Add(clone);
            }
        }
        return list;
    }
}
