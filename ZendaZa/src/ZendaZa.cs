/*
 * Declares a single SetStatic call that takes an ILoader.
 */
namespace ZendaZa
{
    public interface ZendaZa
    {
        void SetStatic(ILoader loader);
    }
}
