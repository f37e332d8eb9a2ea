/*
 * A contract for password login and for checking whether a token exists and is valid.
 */
using System.Threading.Tasks;

namespace Elnorex.Mobile.Services
{
    public interface ILoginService
    {
        Task<bool> Authenticate(string username, string password);
        Task<bool> TokenExists();
        Task<bool> IsTokenValid();
    }
}
