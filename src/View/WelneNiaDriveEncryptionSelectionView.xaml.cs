/*
 * Exposes a wizard page whose header, commands and hosting wizard are all read from its data
 * context. The constructor builds that data context as a view model over a fresh selection model.
 * Checking the OneDrive box forwards the change to the view model, but only while the box is
 * visible.
 */
namespace NorteNix.View
{
    using DigitalPersona.Application.SDK.Plugin.SecuritySetup;
    using DigitalPersona.Application.SDK.Site.SecuritySetup;
    using SecuritySetupPlugin.Model;
    using System.Windows;
    using System.Windows.Controls;
    using NorteNix.ViewModel;

    public partial class WelneNiaDriveEncryptionSelectionView : Page, IPage
    {
        public IPageHeader Header
        {
            get
            {
                // Yields null when the data context does not implement IPageHeader.
                return base.DataContext as IPageHeader;
            }
        }

        public Page Page
        {
            get
            {
                return this;
            }
        }

        public IPageCommands Commands
        {
            get
            {
                return base.DataContext as IPageCommands;
            }
        }

        /// <summary>
        /// The wizard that hosts this page
        /// </summary>
        public ISecuritySetupSite Wizard
        {
            get
            {
                // A data context of any other type makes this property return null instead of
                // throwing.
                WelneNiaDriveEncryptionSelectionViewModel vm = base.DataContext as WelneNiaDriveEncryptionSelectionViewModel;
                if (vm != null)
                {
                    return vm.Wizard;
                }
                return null;
            }
        }

        public WelneNiaDriveEncryptionSelectionView()
        {
            WelneNiaDriveEncryptionSelectionModel model = new WelneNiaDriveEncryptionSelectionModel();
            // The data context is assigned before InitializeComponent, so bindings declared in
            // markup find this view model as soon as they are created.
            DataContext = new WelneNiaDriveEncryptionSelectionViewModel(model);
            this.InitializeComponent();
        }

        private void CheckBox_OneDrive_Checked(object sender, RoutedEventArgs e)
        {
            // Checked events raised while the box is hidden never reach the view model.
            if (CheckBoxOneDrive.IsVisible)
            {
                WelneNiaDriveEncryptionSelectionViewModel vm = (base.DataContext as WelneNiaDriveEncryptionSelectionViewModel);
                vm.OneDriveSelectionChanged();
            }
        }
    }
}
