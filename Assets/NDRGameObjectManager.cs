/// <summary>
/// Lazily created singleton with no state of its own; Release only clears the static reference, so
/// the next Instance access creates a new object.
/// </summary>
public class NDRGameObjectManager
{
    public NDRGameObjectManager()
    {

    }

    private static NDRGameObjectManager _instance = null;

    public static NDRGameObjectManager Instance { get { if (_instance == null) _instance = new NDRGameObjectManager(); return _instance; } }

    ~NDRGameObjectManager()
    {

    }

    public void Release()
    {
        _instance = null;
    }
}
