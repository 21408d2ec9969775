/*
 * Delegates for cached values, taking either an argument array or nothing.
 */
namespace ZendaZa {
    public delegate ReturnType CacheFunctionArgs<ReturnType>(object[] args);
    public delegate ReturnType CacheFunction<ReturnType>();
}
