namespace ZendaZa
{
    /// <summary>
    /// A zip extracted to a temporary folder (IZip.ExtractTemp); Dispose removes the folder.
    /// </summary>
    public partial interface ITempZip : System.IDisposable
    {
        string Folder { get; }
    }
}
