using System;

namespace SELNERIO.Tests.Service
{
    /// <summary>
    /// Code that runs in its own application domain, as in its own service process, so that the
    /// service's singletons (DeviceManager, its controllers, the web host) are not those of other
    /// tests.
    /// </summary>
    public class ServiceDomain : MarshalByRefObject
    {
        public static T create<T>() where T : ServiceDomain
        {
            var domain = TestData.newDomain(typeof(T).Name);
            return (T)domain.CreateInstanceAndUnwrap(typeof(T).Assembly.FullName, typeof(T).FullName);
        }

        public static bool waitFor(Func<bool> done)
        {
            for (int i = 0; i < 300 && !done(); i++)
                System.Threading.Thread.Sleep(100);
            return done();
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
