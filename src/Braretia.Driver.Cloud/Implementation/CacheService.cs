/*
 * Stores typed values in a single JSON file, as a list of entries keyed by id and name. Every Save
 * and Read loads and parses the whole file, and each Save rewrites the file in full.
 */
using Braretia.Driver.Helper.FileWrapper;
using Braretia.Driver.Helper.Logger;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using static Newtonsoft.Json.JsonConvert;

namespace Braretia.Driver.Cloud.Implementation
{
    public class CacheService : ICacheService
    {
        private readonly ILogger _logger;
        private readonly FileService _fileService;
        private readonly string _path;

        /// <summary>
        /// Makes sure the file exists and holds at least an empty JSON list, so that ReadAllValue
        /// always has a list to parse.
        /// </summary>
        public CacheService(string path, ILogger logger)
        {
            _path = path;
            _logger = logger;

            _fileService = new FileService(logger);
            if (!_fileService.IsFileExist(_path))
            {
                _fileService.CreateFile(_path);
            }

            if (_fileService.IsFileEmpty(_path))
            {
                _fileService.WriteFile(path, SerializeObject(new List<CacheValue>()));
            }
        }

        /// <summary>
        /// Replaces any entry with the same id and name, so each pair holds one value. For example,
        /// saving ("t1","mode",21) and then ("t1","mode",22) leaves only 22.
        /// </summary>
        public void Save<T>(string id, string name, T value)
        {
            var ls = ReadAllValue();

            ls.RemoveAll(v => v.Id == id && v.Name == name);
            ls.Add(new CacheValue(id, name, value));

            _fileService.WriteFile(_path, SerializeObject(ls));
        }

        /// <summary>
        /// Returns default(T) when no entry matches, such as 0 for int or null for a class.
        /// ReadAllValue parses entries without knowing T, so the matched value is serialized again
        /// and parsed as T to convert it.
        /// </summary>
        public T Read<T>(string id, string name)
        {
            var cacheValue = ReadAllValue().FirstOrDefault(v => v.Id == id && v.Name == name);
            if (cacheValue == null)
            {
                return default(T);
            }
            return DeserializeObject<T>(SerializeObject(cacheValue.Value));
        }

        private List<CacheValue> ReadAllValue()
        {
            return DeserializeObject<List<CacheValue>>(_fileService.ReadFile(_path));
        }
    }
}
