// Stand-in for Microsoft.Practices.Unity (Unity 2), which no registry serves: the members that the
// module and its host call. The container work is handed on to the served Unity 5.11.10.
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Unity.InterceptionExtension;

namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer
    {
        IUnityContainer RegisterType<TFrom, TTo>() where TTo : TFrom;

        IUnityContainer RegisterInstance<T>(T instance);

        IUnityContainer RegisterInstance<T>(string name, T instance);

        T Resolve<T>();

        T Resolve<T>(string name, params ResolverOverride[] resolverOverrides);

        IUnityContainer AddNewExtensionIfNotPresent<TExtension>() where TExtension : UnityContainerExtension, new();

        /// <summary>
        /// Returns the extension of that type, or null where it was never added.
        /// </summary>
        TExtension Configure<TExtension>() where TExtension : UnityContainerExtension;
    }

    /// <summary>
    /// Resolves through Unity 5; an interface given an interceptor by the Interception extension
    /// comes back as its proxy. The container is registered as this IUnityContainer, so that the
    /// constructors that take one get it.
    /// </summary>
    public class UnityContainer : IUnityContainer
    {
        private readonly global::Unity.IUnityContainer container = new global::Unity.UnityContainer();

        private readonly List<UnityContainerExtension> extensions = new List<UnityContainerExtension>();

        public UnityContainer()
        {
            this.RegisterInstance<IUnityContainer>(this);
        }

        public IUnityContainer RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            this.container.RegisterType(typeof(TFrom), typeof(TTo), null, null);
            return this;
        }

        public IUnityContainer RegisterInstance<T>(T instance)
        {
            return this.RegisterInstance(null, instance);
        }

        public IUnityContainer RegisterInstance<T>(string name, T instance)
        {
            this.container.RegisterInstance(typeof(T), name, instance, null);
            return this;
        }

        public T Resolve<T>()
        {
            return this.Resolve<T>(null);
        }

        public T Resolve<T>(string name, params ResolverOverride[] resolverOverrides)
        {
            object resolved = this.container.Resolve(typeof(T), name, resolverOverrides);
            Interception interception = this.Configure<Interception>();
            return (T)(interception == null ? resolved : interception.Intercept(typeof(T), resolved));
        }

        public IUnityContainer AddNewExtensionIfNotPresent<TExtension>() where TExtension : UnityContainerExtension, new()
        {
            if (this.Configure<TExtension>() == null)
            {
                this.extensions.Add(new TExtension());
            }

            return this;
        }

        public TExtension Configure<TExtension>() where TExtension : UnityContainerExtension
        {
            return this.extensions.OfType<TExtension>().FirstOrDefault();
        }
    }

    /// <summary>
    /// The extensions that the module adds configure the container through their own members.
    /// </summary>
    public abstract class UnityContainerExtension
    {
    }

    /// <summary>
    /// Overrides are Unity 5's own, handed on as they are.
    /// </summary>
    public abstract class ResolverOverride : global::Unity.Resolution.ResolverOverride
    {
        protected ResolverOverride(string name)
            : base(name)
        {
        }
    }
}
