/*
 * Keeps the mapping from user names to IP addresses that every network path reads. Each method is
 * marked Synchronized, so calls run one at a time under a lock on the type. Logon keeps each
 * address owned by at most one user. GetUser relies on that rule when it calls Single.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;

namespace com.obvevo.XD_Server
{
    public static class UserManager
    {
        private static readonly Dictionary<string, IPAddress> UsersIpAddresses = new Dictionary<string, IPAddress>();

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Logon(string user, IPAddress ipAddress)
        {
            if (user == null)
                throw new System.ArgumentException("user must not be null");

            if (ipAddress == null)
                throw new System.ArgumentException("ipAddress must not be null");

            string userWithGivenIp = UsersIpAddresses.SingleOrDefault(o => ipAddress.Equals(o.Value)).Key;

            if (userWithGivenIp != null)
                UsersIpAddresses.Remove(userWithGivenIp);

            // A user who logs on again from a new address simply replaces the old one.
            UsersIpAddresses[user] = ipAddress;

            // Every logon puts a logon message on the outgoing queue, including a repeated logon
            // from the same address.
            ServerCore.Instance.SendLogonMessage(user);
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void Logoff(string user)
        {
            // An unknown user is ignored.
            if (UsersIpAddresses.ContainsKey(user))
            {
                UsersIpAddresses.Remove(user);
            }
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static IPAddress GetAddress(string user)
        {
            if (!UsersIpAddresses.ContainsKey(user))
            {
                return null;
            }

            return UsersIpAddresses[user];
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static string GetUser(IPAddress address)
        {
            var users = UsersIpAddresses.Where(o => o.Value.Equals(address));

            if (!users.Any())
            {
                return null;
            }

            return users.Single().Key;
        }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public static IEnumerable<string> GetAllUser()
        {
            // Returns a copy, so callers can iterate while other threads log users on or off.
            return UsersIpAddresses.Keys.ToList();
        }
    }
}
