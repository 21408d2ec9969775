/*
 * Declares object storage by name or as a JSON string, with typed loads, an existence check and
 * deletion.
 */
namespace ZendaZa
{
    public interface ISerialize
    {
        void Dump(string name, object contents);
        ReturnType Load<ReturnType>(string name);
        string DumpString(object contents);
        ReturnType LoadString<ReturnType>(string json);
        bool Exists(string name);
        void Delete(string name);
    }
}
