// Stand-in for Microsoft.Practices.Unity.InterceptionExtension (Unity 2 interception), which no
// registry serves: policies of matching rules and call handlers, and a transparent proxy
// (RealProxy) that runs them in front of an interface's registered implementation.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Microsoft.Practices.Unity.InterceptionExtension
{
    public delegate IMethodReturn InvokeHandlerDelegate(IMethodInvocation input, GetNextHandlerDelegate getNext);

    public delegate InvokeHandlerDelegate GetNextHandlerDelegate();

    public interface IMatchingRule
    {
        bool Matches(MethodBase member);
    }

    public interface ICallHandler
    {
        int Order { get; set; }

        IMethodReturn Invoke(IMethodInvocation input, GetNextHandlerDelegate getNext);
    }

    /// <summary>
    /// A call on a proxy: the interface method, its arguments (out parameters are written back
    /// here) and the object that the call goes to.
    /// </summary>
    public interface IMethodInvocation
    {
        MethodBase MethodBase { get; }

        object[] Arguments { get; }

        object Target { get; }
    }

    /// <summary>
    /// The outcome of a call: an exception that the target threw is kept here instead of
    /// propagating.
    /// </summary>
    public interface IMethodReturn
    {
        object ReturnValue { get; }

        Exception Exception { get; set; }
    }

    public class Interception : UnityContainerExtension
    {
        private readonly List<PolicyDefinition> policies = new List<PolicyDefinition>();

        private readonly Dictionary<Type, TransparentProxyInterceptor> interceptors = new Dictionary<Type, TransparentProxyInterceptor>();

        public PolicyDefinition AddPolicy(string policyName)
        {
            PolicyDefinition policy = new PolicyDefinition();
            this.policies.Add(policy);
            return policy;
        }

        public Interception SetInterceptorFor<T>(TransparentProxyInterceptor interceptor)
        {
            this.interceptors[typeof(T)] = interceptor;
            return this;
        }

        /// <summary>
        /// Returns the proxy in front of target where type was given an interceptor, else target.
        /// </summary>
        internal object Intercept(Type type, object target)
        {
            TransparentProxyInterceptor interceptor;
            return this.interceptors.TryGetValue(type, out interceptor) ? interceptor.CreateProxy(type, target, this.policies) : target;
        }
    }

    public class PolicyDefinition
    {
        private readonly List<IMatchingRule> matchingRules = new List<IMatchingRule>();

        private readonly List<ICallHandler> callHandlers = new List<ICallHandler>();

        public PolicyDefinition AddMatchingRule(IMatchingRule rule)
        {
            this.matchingRules.Add(rule);
            return this;
        }

        public PolicyDefinition AddCallHandler(ICallHandler handler)
        {
            this.callHandlers.Add(handler);
            return this;
        }

        /// <summary>
        /// The call handlers that apply to member: those of a policy whose matching rules all
        /// accept it.
        /// </summary>
        internal IEnumerable<ICallHandler> HandlersFor(MethodBase member)
        {
            return this.matchingRules.All(rule => rule.Matches(member)) ? this.callHandlers : Enumerable.Empty<ICallHandler>();
        }
    }

    public class TransparentProxyInterceptor
    {
        internal object CreateProxy(Type type, object target, IEnumerable<PolicyDefinition> policies)
        {
            return new InterceptingProxy(type, target, policies).GetTransparentProxy();
        }

        private class InterceptingProxy : RealProxy
        {
            private readonly object target;

            private readonly IEnumerable<PolicyDefinition> policies;

            public InterceptingProxy(Type type, object target, IEnumerable<PolicyDefinition> policies)
                : base(type)
            {
                this.target = target;
                this.policies = policies;
            }

            /// <summary>
            /// Runs the call handlers in Order, then the target; throws the exception that the
            /// pipeline returns, or else hands back the return value and the out parameters.
            /// </summary>
            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                MethodInvocation input = new MethodInvocation(call.MethodBase, call.Args, this.target);
                List<ICallHandler> handlers = this.policies.SelectMany(policy => policy.HandlersFor(call.MethodBase)).OrderBy(handler => handler.Order).ToList();
                int next = 0;
                GetNextHandlerDelegate getNext = () => next < handlers.Count ? handlers[next++].Invoke : (InvokeHandlerDelegate)InvokeTarget;

                IMethodReturn result = getNext()(input, getNext);

                if (result.Exception != null)
                {
                    return new ReturnMessage(result.Exception, call);
                }

                return new ReturnMessage(result.ReturnValue, input.Arguments, input.Arguments.Length, call.LogicalCallContext, call);
            }

            private static IMethodReturn InvokeTarget(IMethodInvocation input, GetNextHandlerDelegate getNext)
            {
                try
                {
                    return new MethodReturn(input.MethodBase.Invoke(input.Target, input.Arguments), null);
                }
                catch (TargetInvocationException e)
                {
                    return new MethodReturn(null, e.InnerException);
                }
            }
        }

        private class MethodInvocation : IMethodInvocation
        {
            public MethodInvocation(MethodBase methodBase, object[] arguments, object target)
            {
                this.MethodBase = methodBase;
                this.Arguments = arguments;
                this.Target = target;
            }

            public MethodBase MethodBase { get; private set; }

            public object[] Arguments { get; private set; }

            public object Target { get; private set; }
        }

        private class MethodReturn : IMethodReturn
        {
            public MethodReturn(object returnValue, Exception exception)
            {
                this.ReturnValue = returnValue;
                this.Exception = exception;
            }

            public object ReturnValue { get; private set; }

            public Exception Exception { get; set; }
        }
    }
}
