// Stand-in for Prism's page navigation, which the registry does not serve. A name is segments
// joined by '/', each a registered page; "NavigationPage/X" is a NavigationPage whose root is X.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Navigation
{
    public interface INavigationParameters
    {
        void Add(string key, object value);

        T GetValue<T>(string key);
    }

    public class NavigationParameters : Dictionary<string, object>, INavigationParameters
    {
        /// <summary>
        /// default(T) when the key is absent.
        /// </summary>
        public T GetValue<T>(string key) => TryGetValue(key, out var value) ? (T)value : default;
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationAware
    {
        void OnNavigatedFrom(INavigationParameters parameters);

        void OnNavigatedTo(INavigationParameters parameters);
    }

    public interface IDestructible
    {
        void Destroy();
    }

    public interface INavigationService
    {
        Task NavigateAsync(string name);

        Task NavigateAsync(string name, INavigationParameters parameters);
    }

    /// <summary>
    /// Navigates from one page, or from the application when the page is null.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private readonly PrismApplication application;
        private readonly Page page;

        public PageNavigationService(PrismApplication application, Page page)
        {
            this.application = application;
            this.page = page;
        }

        public Task NavigateAsync(string name) => NavigateAsync(name, null);

        /// <summary>
        /// From the application, or for a name that starts with '/', the new page becomes
        /// MainPage; from a MasterDetailPage it becomes the Detail; from a page inside a
        /// NavigationPage it is pushed onto it; from any other page it is pushed modally.
        /// </summary>
        public async Task NavigateAsync(string name, INavigationParameters parameters)
        {
            parameters ??= new NavigationParameters();
            var created = new List<Page>();
            var target = Create(name.Split('/', StringSplitOptions.RemoveEmptyEntries), 0, created);
            created.ForEach(p => Invoke<IInitialize>(p, v => v.Initialize(parameters)));

            Page left;
            if (page is null || name.StartsWith("/"))
            {
                left = Application.Current.MainPage;
                Application.Current.MainPage = target;
            }
            else if (page is MasterDetailPage masterDetail)
            {
                left = masterDetail.Detail;
                masterDetail.Detail = target;
                masterDetail.IsPresented = false;
            }
            else if (page.Parent is NavigationPage navigationPage)
            {
                left = navigationPage.CurrentPage;
                await navigationPage.PushAsync(target);
            }
            else
            {
                left = page;
                await page.Navigation.PushModalAsync(target);
            }

            Invoke<INavigationAware>(Shown(left), v => v.OnNavigatedFrom(parameters));
            created.ForEach(p => Invoke<INavigationAware>(p, v => v.OnNavigatedTo(parameters)));
        }

        private Page Create(string[] segments, int index, List<Page> created)
        {
            var type = application.Pages[segments[index]];
            if (typeof(NavigationPage).IsAssignableFrom(type) && index + 1 < segments.Length)
            {
                var navigationPage = (NavigationPage)Activator.CreateInstance(type, Create(segments, index + 1, created));
                navigationPage.Popped += OnPopped;
                return navigationPage;
            }

            var newPage = (Page)Activator.CreateInstance(type);
            created.Add(newPage);
            return newPage;
        }

        /// <summary>
        /// The back button: the page now on top is navigated to, the popped one is left and
        /// destroyed.
        /// </summary>
        private static void OnPopped(object sender, NavigationEventArgs e)
        {
            var parameters = new NavigationParameters();
            Invoke<INavigationAware>(e.Page, v => v.OnNavigatedFrom(parameters));
            Invoke<INavigationAware>(((NavigationPage)sender).CurrentPage, v => v.OnNavigatedTo(parameters));
            Invoke<IDestructible>(e.Page, v => v.Destroy());
        }

        private static Page Shown(Page page) => page switch
        {
            NavigationPage navigationPage => Shown(navigationPage.CurrentPage),
            MasterDetailPage masterDetail => Shown(masterDetail.Detail),
            _ => page
        };

        /// <summary>
        /// Only a view model that the locator gave the page, not one it inherits from its parent.
        /// </summary>
        private static void Invoke<T>(Page page, Action<T> action)
        {
            if (page != null && ViewModelLocator.GetAutowireViewModel(page) && page.BindingContext is T viewModel)
            {
                action(viewModel);
            }
        }
    }
}
