/*
 * Validates credentials into a Guid and turns that Guid back into a user identity.
 */
using Nancy.Security;
using System;

namespace NancyServer
{
    using DataModel.Models;

    using Nancy.Authentication.Forms;

    public interface INancyUserManager
    {
        Guid ValidateUser(string user, string password);
        IUserIdentity GetUserIdentity(Guid guid);
    }
}
