// Stand-in for Prism's PrismApplication, which the registry does not serve: it creates the
// container (the served Unity package does the container's work), lets the application register
// its services and pages, and then starts it.
using System;
using System.Collections.Generic;
using Prism.Navigation;
using Unity;
using Xamarin.Forms;

namespace Prism
{
    public interface IContainerRegistry
    {
        /// <summary>
        /// The page is opened by its type's name.
        /// </summary>
        void RegisterForNavigation<TView>() where TView : Page;

        void RegisterInstance<TInterface>(TInterface instance);

        void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
    }

    public abstract class PrismApplication : Application, IContainerRegistry
    {
        protected PrismApplication()
        {
            NavigationService = new PageNavigationService(this, null);
            RegisterTypes(this);
            OnInitialized();
        }

        internal IUnityContainer Container { get; } = new UnityContainer();

        internal Dictionary<string, Type> Pages { get; } = new Dictionary<string, Type>();

        protected INavigationService NavigationService { get; }

        protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

        protected abstract void OnInitialized();

        void IContainerRegistry.RegisterForNavigation<TView>() => Pages[typeof(TView).Name] = typeof(TView);

        void IContainerRegistry.RegisterInstance<TInterface>(TInterface instance) => Container.RegisterInstance(instance);

        void IContainerRegistry.RegisterSingleton<TFrom, TTo>() => Container.RegisterSingleton<TFrom, TTo>();
    }
}
