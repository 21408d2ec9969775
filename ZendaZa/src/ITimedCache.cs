namespace ZendaZa
{
    /// <summary>
    /// A cache whose entries expire; only MotoLink.newtimedcache names it.
    /// </summary>
    public partial interface ITimedCache : ICache
    {
    }
}
