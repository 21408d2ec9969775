using System.IO;
using Newtonsoft.Json;
using ZendaZa;

namespace BelreLio
{
    /// <summary>
    /// Named JSON files: a name is the file &lt;CommonStorageDir&gt;/&lt;name&gt;.json, unless it is
    /// the path of a file itself.
    /// </summary>
    public class SerializeService : ISerialize
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { Formatting = Formatting.Indented };

        public void Dump(string name, object contents)
        {
            Moto.File.WriteText(PathOf(name), DumpString(contents));
        }

        /// <summary>
        /// The default of the type (null) when nothing is stored under the name.
        /// </summary>
        public ReturnType Load<ReturnType>(string name)
        {
            string path = PathOf(name);
            return File.Exists(path) ? LoadString<ReturnType>(File.ReadAllText(path)) : default(ReturnType);
        }

        public string DumpString(object contents) { return JsonConvert.SerializeObject(contents, Settings); }

        public ReturnType LoadString<ReturnType>(string json) { return JsonConvert.DeserializeObject<ReturnType>(json, Settings); }

        public bool Exists(string name) { return File.Exists(PathOf(name)); }

        public void Delete(string name) { File.Delete(PathOf(name)); }

        private static string PathOf(string name)
        {
            return Path.IsPathRooted(name) && (File.Exists(name) || Path.HasExtension(name)) ? name : Path.Combine(Moto.File.CommonStorageDir, name + ".json");
        }
    }
}
