/*
 * NDGame variant for the daily bonus. After the base fields are read, each element of the "CASH"
 * array becomes an NDGift collected in Gifts. SetValue only stores the given object.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NDGameDailyBonus : NDGame
{
    public List<NDGift> Gifts { get { return _arrGift; } }

    JObject _json;
    List<NDGift> _arrGift = new List<NDGift>();

    public override void Init(JObject json)
    {
        base.Init(json);

        try
        {
            JToken arr;

            // A "CASH" value that is not an array is skipped, leaving Gifts empty. Every array
            // element must be an object, because the foreach casts each one to JObject.
            if (json.TryGetValue("CASH", out arr) && arr.Type == JTokenType.Array)
            {
                // Gifts are appended to the list, so a second Init adds to the existing ones
                // instead of replacing them.
                foreach (JObject item in arr.Value<JArray>())
                {
                    NDGift gift = new NDGift();
                    gift.Init(item);
                    _arrGift.Add(gift);
                }
            }

        }
        catch (Exception exc)
        {
            throw exc;
        }
    }

    public override void SetValue(JObject json)
    {
        try
        {
            _json = json;
        }
        catch (Exception exc)
        {
            throw exc;
        }
    }



}
