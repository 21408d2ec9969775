namespace ZendaZa {
    /// <summary>
    /// Optional interface to provide caching and persistence
    /// </summary>
    public interface IAppOptions {
        ICache Cache { get; }
        /// <summary>
        /// Persists the options. Cache gives access to the cached settings.
        /// </summary>
        void Save();
    }
}
