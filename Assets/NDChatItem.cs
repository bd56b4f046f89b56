/*
 * Extends NDChat with a read-only costume Item that starts null. Init and SetValue call the base
 * parser first; only exceptions raised inside their own empty try blocks would be logged and
 * rethrown, so errors from the base calls pass through unlogged.
 */
using Newtonsoft.Json.Linq;
using System;

public class NDChatItem : NDChat
{
    private NDCostume _item = null;

    public NDCostume Item
    {
        get { return _item; }
    }

    public override void Init(JObject json)
    {
        base.Init(json);
        try
        {
        }
        catch (Exception e)
        {
            dLog.Analyze("[NDChatItem] Init Error", e);
            throw e;
        }
    }

    public override void SetValue(JObject json)
    {
        base.SetValue(json);
        try
        {
        }
        catch (Exception e)
        {
            dLog.Analyze("[NDChatItem] SetValue Error", e);
            throw e;
        }
    }
}
