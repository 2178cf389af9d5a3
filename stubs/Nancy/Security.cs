// Stand-in for Nancy 1.x: the user identity and user mapper of forms authentication, and the TinyIoC
// container's global instance in which the host registers its services.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Nancy.Security
{
    public interface IUserIdentity
    {
        string UserName { get; }

        IEnumerable<string> Claims { get; }
    }
}

namespace Nancy.Authentication.Forms
{
    using Nancy.Security;

    public interface IUserMapper
    {
        IUserIdentity GetUserFromIdentifier(Guid identifier, NancyContext context);
    }
}

namespace Nancy.TinyIoc
{
    public sealed class TinyIoCContainer
    {
        private readonly ConcurrentDictionary<Type, object> instances = new ConcurrentDictionary<Type, object>();

        public static TinyIoCContainer Current { get; } = new TinyIoCContainer();

        public void Register<RegisterType>(RegisterType instance) where RegisterType : class
        {
            this.instances[typeof(RegisterType)] = instance;
        }

        public ResolveType Resolve<ResolveType>() where ResolveType : class
        {
            object instance;
            // An unregistered type throws InvalidOperationException in this stub, unlike TinyIoC,
            // which tries to construct a concrete type itself.
            if (!this.instances.TryGetValue(typeof(ResolveType), out instance))
            {
                throw new InvalidOperationException("Unable to resolve type: " + typeof(ResolveType).FullName);
            }

            return (ResolveType)instance;
        }
    }
}
