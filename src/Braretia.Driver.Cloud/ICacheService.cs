/*
 * Reads and saves typed values keyed by a pair of id and name.
 */
namespace Braretia.Driver.Cloud
{
    public interface ICacheService
    {
        T Read<T>(string id, string name);

        void Save<T>(string id, string name, T value);
    }
}
