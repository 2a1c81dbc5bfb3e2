/*
 * Backs the about page with two commands that open fixed web addresses in the platform browser
 * through Device.OpenUri, and a version string built from a localized title plus the app's version
 * and build numbers; its navigation callbacks do nothing.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using Cyrivia.Properties;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Cyrivia.ViewModels
{
    public class AboutPageViewModel : BindableBase, INavigationAware
    {
        #region Конструкторы

        public AboutPageViewModel()
        {
            WebsiteCommand = new DelegateCommand(() => Device.OpenUri(new Uri("https://www.fanmaker.example")));

            SupportVideoCommand = new DelegateCommand(() =>
                Device.OpenUri(new Uri("https://www.fanmaker.example/assistance/")));
        }

        #endregion

        #region Свойства

        public ICommand WebsiteCommand { get; }

        public ICommand SupportVideoCommand { get; }

        /// <summary>
        /// The string is built again on each read; for example, title T, version 1.2.0 and build 45
        /// give "T 1.2.0 b.45".
        /// </summary>
        public string Version
            => $@"{Resources.VersionTitle} {AppInfo.VersionString} b.{AppInfo.BuildString}";

        #endregion

        #region Методы

        public void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public void OnNavigatingTo(INavigationParameters parameters)
        {
        }

        #endregion
    }
}
