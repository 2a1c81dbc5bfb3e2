// Stand-in for Prism.Unity.Forms: PrismApplication on the real Unity container; no IUnityContainer exposure, named registrations or resolver-override helpers.
using System;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Unity
{
    public abstract class PrismApplication : PrismApplicationBase
    {
        protected PrismApplication(IPlatformInitializer initializer = null) : base(initializer) { }

        internal override IContainerExtension CreateContainerExtension() => new UnityContainerExtension();
    }

    internal sealed class UnityContainerExtension : IContainerExtension
    {
        readonly IUnityContainer _container = new UnityContainer();

        public void Register(Type from, Type to) => _container.RegisterType(from, to);
        public void RegisterSingleton(Type from, Type to) => _container.RegisterType(from, to, new ContainerControlledLifetimeManager());
        public void RegisterInstance(Type type, object instance) => _container.RegisterInstance(type, instance);
        public object Resolve(Type type) => _container.Resolve(type);
        public object Resolve(Type type, Type overrideType, object overrideValue) => _container.Resolve(type, new DependencyOverride(overrideType, overrideValue));
    }
}
