/*
 * Holds an id, a name and a value of any type, each set once by the constructor.
 */
namespace Braretia.Driver.Cloud.Implementation
{
    public class CacheValue
    {
        public string Id { get; private set; }
        public string Name { get; private set; }
        public object Value { get; private set; }

        public CacheValue(string id, string name, object value)
        {
            Id = id;
            Name = name;
            Value = value;
        }
    }
}
