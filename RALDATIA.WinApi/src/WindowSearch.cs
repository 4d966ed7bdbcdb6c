namespace RALDATIA.WINAPI;

public class WindowInfoOffsetPattern
{
    /// <summary>
    /// The offset counts from the window found by relative.
    /// </summary>
    public WindowInfoOffsetPattern(int offset, WindowSearch relative)
    {
        Offset = offset;
        Relative = relative;
    }

    public int Offset { get; }

    /// <summary>
    /// Найти окно от родительского окна который задается смещением
    /// </summary>
    public WindowSearch Relative { get; }
}

public class WindowInfoTextPattern
{
    /// <summary>
    /// Any of the captions may match.
    /// </summary>
    public WindowInfoTextPattern(string windowClass, WindowSearch parent, params string[] windowCaptions)
    {
        Class = windowClass;
        Parent = parent;
        Captions = windowCaptions;
    }

    /// <summary>
    /// Класс окна для поиска
    /// </summary>
    public string Class { get; }

    /// <summary>
    /// Название окна для поиска
    /// </summary>
    public string[] Captions { get; }

    /// <summary>
    /// Parent window
    /// </summary>
    public WindowSearch Parent { get; }
}
