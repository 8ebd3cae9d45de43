using System;
using Unity;

namespace Installer.Helpers
{
    /// <summary>
    /// The application's container, set once at startup by <see cref="Init"/>.
    /// </summary>
    public static class IoCContainer
    {
        private static IUnityContainer _container;

        public static void Init(IUnityContainer container) => _container = container;

        public static T Resolve<T>() => _container.Resolve<T>();

        public static object Resolve(Type type) => _container.Resolve(type);
    }
}
