/*
 * A callback-based HTTP contract: each verb takes a url and optional query and header
 * dictionaries, and reports through OnResponseCallback rather than returning a value. Post and Put
 * also take a body, which must be a reference type.
 */
namespace SolneZo.Core
{
    public delegate void OnResponseCallback(HttpClientResponse response);

    public interface IHttpClient
    {
        void Get(string url, OnResponseCallback callback, StringStringDictionary query = null,
            StringStringDictionary headers = null);

        void Post<T>(string url, T postData, OnResponseCallback callback,
            StringStringDictionary query = null, StringStringDictionary headers = null)
            where T : class;

        void Put<T>(string url, T putData, OnResponseCallback callback,
            StringStringDictionary query = null, StringStringDictionary headers = null)
            where T : class;

        void Delete(string url, OnResponseCallback callback, StringStringDictionary query = null,
            StringStringDictionary headers = null);
    }
}
