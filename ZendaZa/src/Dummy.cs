namespace ZendaZa
{
    /// <summary>
    /// Do-nothing delegates used as defaults before a real handler is set.
    /// </summary>
    public static class Dummy
    {
        public static void ProcessUpdate(string message, double percentageComplete) { }
        public static void Action() { }
    }
}
