/// <summary>
/// Holds four string-list groups, created once in the constructor and exposed read-only, so callers
/// edit each group's Items and Enabled flag in place. Alongside them are two independent flags,
/// IsPrimaryEnabled and IsSecondaryEnabled, which start false and are never changed by the groups.
/// Each new group starts enabled with an empty list.
/// </summary>
internal class PopupOptions
{
    private StringListOption first;
    private StringListOption second;
    private StringListOption third;
    private StringListOption fourth;
    private bool secondaryEnabled;
    private bool primaryEnabled;

    public PopupOptions()
        : base()
    {
        this.first = new StringListOption();
        this.second = new StringListOption();
        this.third = new StringListOption();
        this.fourth = new StringListOption();
    }

    public StringListOption FirstGroup
    {
        get
        {
            return this.first;
        }
    }

    public StringListOption SecondGroup
    {
        get
        {
            return this.second;
        }
    }

    public StringListOption ThirdGroup
    {
        get
        {
            return this.third;
        }
    }

    public StringListOption FourthGroup
    {
        get
        {
            return this.fourth;
        }
    }

    public bool IsPrimaryEnabled
    {
        get
        {
            return this.primaryEnabled;
        }
        set
        {
            this.primaryEnabled = value;
        }
    }

    public bool IsSecondaryEnabled
    {
        get
        {
            return this.secondaryEnabled;
        }
        set
        {
            this.secondaryEnabled = value;
        }
    }
}
