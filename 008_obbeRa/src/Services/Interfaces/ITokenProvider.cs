/*
 * Declares fetching a token for a named identity or for the last identity used.
 */
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    public interface ITokenProvider
    {
      Task<string> GetTokenWithLastIdentityUsed();
      Task<string> GetToken(string identity);
    }
}
