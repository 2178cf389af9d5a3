using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Nancy.Security;

namespace NancyServer
{
    /// <summary>
    /// Users held in memory; a successful login gets a new identifier that maps back to its user.
    /// </summary>
    public class SimpleNancyUserManager : INancyUserManager
    {
        private readonly ConcurrentDictionary<Guid, UserIdentity> logins = new ConcurrentDictionary<Guid, UserIdentity>();

        public List<UserIdentity> Users { get; } = new List<UserIdentity>();

        /// <summary>
        /// Guid.Empty when the name or the password does not match.
        /// </summary>
        public Guid ValidateUser(string user, string password)
        {
            var identity = this.Users.FirstOrDefault(u => u.UserName == user && u.Password == password);
            if (identity == null)
            {
                return Guid.Empty;
            }

            var guid = Guid.NewGuid();
            this.logins[guid] = identity;
            return guid;
        }

        public IUserIdentity GetUserIdentity(Guid guid)
        {
            UserIdentity identity;
            return this.logins.TryGetValue(guid, out identity) ? identity : null;
        }
    }
}
