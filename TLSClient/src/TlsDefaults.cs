/// <summary>
/// Holds one process-wide set of settings in static fields: a name, a label, a key byte array, a
/// Handler and an enabled flag. Each property reads or writes its field directly without checks, so
/// every caller shares the same values.
/// </summary>
internal abstract class TlsDefaults
{
    private static string name;
    private static string label;
    private static byte[] key;
    private static Handler handler;
    private static bool isEnabled;

    internal static string Name
    {
        get { return name; }
        set { name = value; }
    }

    internal static string Label
    {
        get { return label; }
        set { label = value; }
    }

    internal static byte[] Key
    {
        get { return key; }
        set { key = value; }
    }

    internal static Handler Handler
    {
        get { return handler; }
        set { handler = value; }
    }

    internal static bool IsEnabled
    {
        get { return isEnabled; }
        set { isEnabled = value; }
    }
}
