/// <summary>
/// Property bag with six read/write properties backed by private fields. ID and Time have only
/// getters, and no member of the class assigns _iD or _time, so they read 0 and DateTime.MinValue.
/// MyData holds whatever DataTable reference a caller assigns. The constructor sets nothing, so
/// string properties start as null and numeric ones as 0.
/// </summary>
public class Test
{
    private string _name;
    private string _autoName;
    private int _userid;
    private System.Data.DataTable _myData;
    private string _key;
    private int _autoID;
    private int _iD;
    private System.DateTime _time;

    public Test()
    {}

    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }
    public string AutoName
    {
        get
        {
            return _autoName;
        }
        set
        {
            _autoName = value;
        }
    }
    public int Userid
    {
        get
        {
            return _userid;
        }
        set
        {
            _userid = value;
        }
    }
    public System.Data.DataTable MyData
    {
        get
        {
            return _myData;
        }
        set
        {
            _myData = value;
        }
    }
    public string Key
    {
        get
        {
            return _key;
        }
        set
        {
            _key = value;
        }
    }
    public int AutoID
    {
        get
        {
            return _autoID;
        }
        set
        {
            _autoID = value;
        }
    }
    public int ID
    {
        get
        {
            return _iD;
        }
    }
    public System.DateTime Time
    {
        get
        {
            return _time;
        }
    }
}
