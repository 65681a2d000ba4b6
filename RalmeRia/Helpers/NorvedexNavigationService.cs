/*
 * Maps page keys to page types and turns navigation calls into pushes and pops on the
 * NavigationPage given to Initialize, which must be called before any navigation. The page object
 * is built on the caller's thread, while the push or pop is queued to the main thread. NavigateTo
 * therefore returns before the page is shown, but throws right away for an unknown key or an
 * unsuitable parameter. A lock guards the key map against concurrent configuration and lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace RalmeRia.Helpers
{
    /// <summary>
    /// Pushes configured pages onto the detail NavigationPage. A page is built with the constructor
    /// whose single parameter accepts the passed object, or the parameterless one without a parameter.
    /// </summary>
    public class NorvedexNavigationService : INavigationService
    {
        private readonly Dictionary<string, Type> _pagesByKey = new Dictionary<string, Type>();
        private NavigationPage _navigation;

        public string CurrentPageKey
        {
            get
            {
                // This is null before Initialize or with an empty stack. In that case, as for a
                // page type that was never configured, the default pair yields a null key. If two
                // keys share one type, the first one enumerated is returned.
                var pageType = _navigation?.CurrentPage?.GetType();
                lock (_pagesByKey)
                    return _pagesByKey.FirstOrDefault(p => p.Value == pageType).Key;
            }
        }

        public void Configure(string pageKey, Type pageType)
        {
            // A repeated key replaces the earlier type instead of throwing.
            lock (_pagesByKey)
                _pagesByKey[pageKey] = pageType;
        }

        public void Initialize(NavigationPage navigation)
        {
            _navigation = navigation;
        }

        public void GoBack()
        {
            Device.BeginInvokeOnMainThread(async () => await _navigation.PopAsync());
        }

        public void NavigateTo(string pageKey)
        {
            NavigateTo(pageKey, null);
        }

        public void NavigateTo(string pageKey, object parameter)
        {
            var page = CreatePage(pageKey, parameter);
            Device.BeginInvokeOnMainThread(async () => await _navigation.PushAsync(page));
        }

        private Page CreatePage(string pageKey, object parameter)
        {
            Type pageType;
            lock (_pagesByKey)
            {
                if (!_pagesByKey.TryGetValue(pageKey, out pageType))
                    throw new ArgumentException($"No such page: {pageKey}", nameof(pageKey));
            }

            // A null parameter means no argument, so only a parameterless constructor fits. Any
            // other value needs a one-parameter constructor.
            var arguments = parameter == null ? new object[0] : new[] { parameter };
            var constructor = pageType.GetConstructors().FirstOrDefault(c =>
            {
                var parameters = c.GetParameters();
                // The first constructor in reflection order that fits wins. For example, a
                // List<IBleGattDevice> passed for LineManagementMultiDataPage matches its
                // IEnumerable<IBleGattDevice> parameter through IsInstanceOfType.
                return parameters.Length == arguments.Length
                       && (parameter == null || parameters[0].ParameterType.IsInstanceOfType(parameter));
            }) ?? throw new InvalidOperationException($"No suitable constructor found for page {pageKey}");

            return (Page)constructor.Invoke(arguments);
        }
    }
}
