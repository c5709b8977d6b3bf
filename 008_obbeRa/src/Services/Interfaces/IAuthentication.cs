using System;
using System.Threading.Tasks;

namespace obbeRa.Services.Interfaces
{
    /// <summary>
    /// Interface defining requirements for a vehicle bound authentication task.
    /// </summary>
    public interface IAuthentication
    {
        /// <summary>
        /// Check if the entered username, password and company code is valid.
        /// It users the default login service to connect to the management server.
        /// If login fails, it attempts to clear UI cookies to make the login work.
        /// This solves the problem of cookies being clobbered when switching companies.
        /// It is not possible to clear cookies in an ATS bound app, so they have to be
        /// cleared in the UI.
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="companyCode"></param>
        /// <returns></returns>
        Task<Tuple<bool, string>> CheckLogin(string userName, string password, string companyCode, bool forceCheck = false);
    }
}
