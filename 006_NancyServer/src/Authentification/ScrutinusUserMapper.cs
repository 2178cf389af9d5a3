/*
 * Maps a forms-authentication identifier to a user identity by resolving INancyUserManager from
 * the current TinyIoC container on each call.
 */
using System;
using Nancy;
using Nancy.Authentication.Forms;
using Nancy.Security;

namespace NancyServer.Authentification
{
	class ScrutinusUserMapper : IUserMapper
	{
		public IUserIdentity GetUserFromIdentifier(Guid identifier, NancyContext context)
		{
            var manager = Nancy.TinyIoc.TinyIoCContainer.Current.Resolve<INancyUserManager>();
		    return manager.GetUserIdentity(identifier);
		}
	}
}
