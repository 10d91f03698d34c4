/*
 * Asynchronous HTTP calls against a URL; get, put and post each yield a string, while delete
 * yields only completion.
 */
using System.Threading.Tasks;

namespace DralaNor.Services
{
    public interface IHTTPClientService
    {
        public Task<string> GetContentFromURL(string url);

        public Task<string> PutContentToURL(string url, string content);

        public Task<string> PostContentToURL(string url, string content);

        public Task DeleteContentFromURL(string url);
    }
}
