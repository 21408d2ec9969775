/*
 * Declares one Testing call that takes an object and returns an object.
 */
namespace ZendaZa
{
    public interface ITempTest
    {
        object Testing(object args);
    }
}
