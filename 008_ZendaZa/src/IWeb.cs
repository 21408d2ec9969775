namespace ZendaZa
{
    /// <summary>
    /// The back-office web session: who is logged in and how the services are reached.
    /// </summary>
    public partial interface IWeb
    {
        Login Login { get; set; }
        ServiceAccessType AccessType { get; set; }
        string TokenIp { get; }
    }
}
