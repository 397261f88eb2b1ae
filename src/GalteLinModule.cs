/*
 * Sets up a Unity container when Prism loads the module: it registers the membership, role and
 * profile wrappers behind an interception policy, and registers a set of services without one.
 * Initialize first adds the extensions, then defines the policy, then registers each wrapper
 * through RegisterMembershipBasedService. For every call on a proxied wrapper, the call handler
 * lets the call run and then inspects any SqlException it produced. For selected error numbers, or
 * a severity class of 20 or more, it swaps in an exception of a configured type and clears all SQL
 * connection pools.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration.Unity;
using Microsoft.Practices.Composite.Modularity;
using Microsoft.Practices.Unity;
using Microsoft.Practices.Unity.InterceptionExtension;
using Ralsatra.ApplicationFramework.Internationalization;
using Ralsatra.GalteLin.Resources;
using Ralsatra.GalteLin.Services;
using Ralsatra.GalteLin.Wrapper;

namespace Ralsatra.GalteLin
{
    /// <summary>
    /// Configures the dependency injection container to load the necessary dependencies needed for <seealso cref="GalteLinModule"/>
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Auth", Justification = "JD: Spelling is correct.")]
    public class GalteLinModule : IModule
    {
        private readonly IUnityContainer _container;

        /// <summary>
        /// Constructor for Dependency Injection
        /// </summary>
        /// <param name="container">IOC container</param>
        public GalteLinModule(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// Used by the prism framework to initialize the module, loading all services
        /// and wrappers needed for role management, membership management, authentication, and password validation
        /// </summary>
        public void Initialize()
        {
            // Configure<Interception> below only finds the extension once it has been added; the
            // IfNotPresent form avoids adding it twice when the container already has it.
            _container
                .AddNewExtensionIfNotPresent<EnterpriseLibraryCoreExtension>()
                .AddNewExtensionIfNotPresent<Interception>();

            // MatchingRule accepts every member, so the handler wraps every call on intercepted
            // types. Only the interfaces given an interceptor in RegisterMembershipBasedService
            // are intercepted. The exception type is resolved by the name in
            // ErrorMessages.GalteLin_RootPersistenceException, so that name must resolve to a Type
            // before Initialize runs.
            _container
                .Configure<Interception>()
                .AddPolicy("MembershipPolicy")
                .AddMatchingRule(new MatchingRule())
                .AddCallHandler(new MembershipPersistenceExceptionCallHandler(_container.Resolve<Type>(ErrorMessages.GalteLin_RootPersistenceException)));

            RegisterMembershipBasedService<IMembershipWrapper, MembershipWrapper>();
            RegisterMembershipBasedService<IRolesWrapper, RolesWrapper>();
            RegisterMembershipBasedService<IProfileBaseWrapper, ProfileBaseWrapper>();

            // These mappings get no interceptor, so the policy's handler never wraps their calls;
            // with no lifetime manager, each Resolve returns a new instance.
            _container.RegisterType<IUserManagementService, UserManagementService>();
            _container.RegisterType<IAuthenticationService, AuthenticationService>();
            _container.RegisterType<IPasswordHistoryService, PasswordHistoryService>();
            _container.RegisterType<IPinValidationService, PinValidationService>();
            _container.RegisterType<IPasswordGenerator, PasswordGenerator>();
            _container.RegisterType<IDataEncryptionService, DataEncryptionService>();
        }

        /// <summary>
        /// Maps the implementation and gives the interface a TransparentProxyInterceptor, so
        /// resolving the interface yields a proxy that runs the policy's handlers. The constraint
        /// guarantees that the implementation is assignable to the interface.
        /// </summary>
        protected void RegisterMembershipBasedService<TMembershipBasedServiceInterface, TMembershipService>()
            where TMembershipService : TMembershipBasedServiceInterface
        {
            var interceptor = new TransparentProxyInterceptor();
            _container.RegisterType<TMembershipBasedServiceInterface, TMembershipService>();
            _container
                .Configure<Interception>()
                .SetInterceptorFor<TMembershipBasedServiceInterface>(interceptor);
        }

        private class MatchingRule : IMatchingRule
        {
            public bool Matches(MethodBase member)
            {
                return true;
            }
        }

        private class MembershipPersistenceExceptionCallHandler : ICallHandler
        {
            private readonly Type _exceptionType;

            /// <summary>
            /// Chains to the private constructor, so Order is always 0 for handlers built here.
            /// </summary>
            public MembershipPersistenceExceptionCallHandler(Type exceptionType)
                : this(0)
            {
                _exceptionType = exceptionType;
            }

            private MembershipPersistenceExceptionCallHandler(int order)
            {
                Order = order;
            }

            public IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext)
            {

                IMethodReturn methodReturn = default(IMethodReturn);
                SqlException exception;

                if (input == null)
                {
                    throw new ArgumentNullException(ErrorMessages.GalteLin_Input_msg);
                }

                if (getNext == null)
                {
                    throw new ArgumentNullException(ErrorMessages.GalteLin_GetNext_msg);
                }

                // Runs the next handler or the target method; an exception thrown by the target
                // comes back in methodReturn.Exception instead of propagating here.
                methodReturn = getNext()(input, getNext);

                if (methodReturn.Exception != null)
                {
                    exception = methodReturn.Exception as SqlException;

                    if (exception != null)
                    {
                        // Example: Number 4060 is replaced whatever its class; Number 2627 with
                        // Class 14 passes through unchanged, and so does any non-SQL exception.
                        if (exception.Number == 4060 || exception.Number == 17142 || exception.Class >= 20)
                        {
                            // _exceptionType must have a constructor accepting the message and an
                            // inner Exception, otherwise CreateInstance throws here; the original
                            // SqlException is kept as the inner exception.
                            methodReturn.Exception = (Exception)Activator.CreateInstance(_exceptionType, new FixedValueRalsatraMessage(TechnicalMessages.PersistenceError_Exception), methodReturn.Exception);
                            // Clears every pool, so later calls open fresh connections instead of
                            // reusing pooled ones.
                            SqlConnection.ClearAllPools();
                        }
                    }
                }

                // Returns the same return object, so the caller sees the replaced exception when
                // one was set.
                return methodReturn;
            }

            public int Order { get; set; }
        }
    }
    
}
