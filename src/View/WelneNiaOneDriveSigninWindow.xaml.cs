/*
 * Hosts an embedded web browser for OneDrive sign-in and connects it to a view model. The view
 * model gets a delegate that drives the browser and a reference to this window. Each completed
 * page load reports its address back to the view model, and the load handler starts the
 * connection.
 */
using System;
using System.Windows;
using NorteNix.ViewModel;
using System.Windows.Navigation;

namespace NorteNix.View
{
    /// <summary>
    /// Interaction logic for WelneNiaOneDriveSigninWindow.xaml
    /// </summary>
    public partial class WelneNiaOneDriveSigninWindow : Window
    {
        public WelneNiaOneDriveSigninWindow()
        {
            // The view model's navigate delegate uses the webBrowser field, which
            // InitializeComponent assigns, so the delegate must not run before that call.
            base.DataContext = this.BuildDataContext();
            this.InitializeComponent();
        }

        private WelneNiaOneDriveSigninViewModel BuildDataContext()
        {
            return new WelneNiaOneDriveSigninViewModel()
            {
                NavigateToUri = this.NavigateToUri,
                View = this
            };
        }

        private void NavigateToUri(Uri target)
        {
            this.webBrowser.Navigate(target);
        }

        private void webBrowser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            WelneNiaOneDriveSigninViewModel vm = (base.DataContext as WelneNiaOneDriveSigninViewModel);
            // Hands the finished page's address back so the view model can react to it.
            vm.OnNavigatedToUri(e.Uri);
        }

        private void OneDriveSignin_Loaded(object sender, RoutedEventArgs e)
        {
            WelneNiaOneDriveSigninViewModel vm = (base.DataContext as WelneNiaOneDriveSigninViewModel);
            vm.ConnectToOneDrive();
        }
    }
}
