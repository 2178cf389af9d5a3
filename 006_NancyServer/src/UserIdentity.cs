/*
 * A Nancy user identity: login name, password matched on login, and claims.
 */
using System.Collections.Generic;
using Nancy.Security;

namespace NancyServer
{
    public class UserIdentity : IUserIdentity
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public IEnumerable<string> Claims { get; set; }
    }
}
