namespace Moto
{
    internal static class File { }
    internal static class Convert { }
}
