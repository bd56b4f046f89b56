/*
 * Read-only record of a stadium's id, name and description, all set once in the constructor.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class NDStadium
{
    /// <summary>
    /// Stadium 이름
    /// </summary>
    public string Name { get { return _name; } }
    /// <summary>
    /// Stadium 설명
    /// </summary>
    public string Desc { get { return _desc; } }

    protected string _name;
    protected string _desc;
    protected int _uid;

    /// <summary>
    /// The arguments are stored as given; nothing checks for null or empty values.
    /// </summary>
    public NDStadium(int uid, string name, string desc)
    {
        _uid = uid;
        _name = name;
        _desc = desc;
    }

    public int UID
    {
        get
        {
            return _uid;
        }
    }

}
