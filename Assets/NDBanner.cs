/*
 * Holds a banner's image and index, both read as strings from the img and idx keys; Init throws if
 * either key is missing, and SetValue does nothing.
 */
using Newtonsoft.Json.Linq;
using System;

public class NDBanner : NDData
{
    string _img;
    string _idx;

    public NDBanner() 
    {}

    public string Img
    {
        get { return _img; }
    }

    public string Idx
    {
        get { return _idx; }
    }

    public override void Init(JObject json)
    {
        try
        {
            _img = json["img"].Value<string>();
            _idx = json["idx"].Value<string>();
        }
        catch (Exception e)
        {
            throw e;
        }
    }

    public override void SetValue(JObject json)
    {}
}
