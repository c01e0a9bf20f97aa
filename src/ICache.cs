/*
 * Declares an asynchronous store of objects by string key: insert, read and remove.
 */
using System.Threading.Tasks;

namespace DemoMobileApp
{
    public interface ICache
    {
        Task RemoveObject(string key);

        Task<T> GetObject<T>(string key);

        Task InsertObject<T>(string key, T value);
    }
}
