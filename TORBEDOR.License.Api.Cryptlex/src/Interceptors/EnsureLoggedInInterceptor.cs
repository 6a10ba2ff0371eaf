using System;
using System.Security.Authentication;
using Castle.DynamicProxy;

namespace TORBEDOR.License.Api.Cryptlex.Interceptors
{
    /// <summary>
    /// Repeats a call once when it fails with a TimeoutException. On an AuthenticationException it
    /// signs in again first and then repeats the call.
    /// </summary>
    public class EnsureLoggedInInterceptor : IInterceptor
    {
        public void Intercept(IInvocation invocation)
        {
            // The target is null when the proxied object isn't an Api.
            var cryptlexApi = GetCryptlexApi(invocation.InvocationTarget);
            try
            {
                invocation.Proceed();
            }
            catch (TimeoutException) // This exception is thrown, if the the Rest call needed longer than our max configured timespan
            {
                // The second attempt is not guarded, so a repeated failure reaches the caller.
                invocation.Proceed();
            }
            catch (AuthenticationException) //If this exception is thrown, our refresh token expired and it needs refreshing
            {
                cryptlexApi.RefreshLogin();
                invocation.Proceed();
            }
        }

        private Api GetCryptlexApi(object invocationTarget)
        {
            return invocationTarget as Api;
        }
    }
}
