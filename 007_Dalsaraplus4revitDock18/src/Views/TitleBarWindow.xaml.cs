/*
 * Title bar control that shows the themed vendor logo and offers about, update and licence
 * actions. At construction it loads the logo and subscribes to the FilterChanged aggregator event.
 * It then sets its DataContext to each published filter, so its bindings follow the filter
 * selected in the dock pane. BtnReleaseVisible starts from the network-licence setting and raises
 * change notification when it is set.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Dalsara.plus4revitDock18.Controllers;
using Dalsara.plus4revitDock18.Events;
using Dalsara.plus4revitDock18.Models.Filters;
using Dalsara.plus4revitDock18.Utils;
using Prism.Events;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Forms;
using Dalsara.plus4revitDock18.Models.Activation;
using Dalsara.plus4revitDock18.Views.Themes;
using System;
using System.Windows.Input;
using Selnotia.MsiAppInstaller.Models;

namespace Dalsara.plus4revitDock18.Views
{
    /// <summary>
    /// TitleBarWindow
    /// </summary>
    public partial class TitleBarWindow : UserControl, INotifyPropertyChanged
    {
        IEventAggregator _eventAggregator;
        /// <summary>
        /// Read from SettingsModel once, when the control is created; later changes to the setting
        /// reach the UI only through the BtnReleaseVisible setter.
        /// </summary>
        bool _btnReleaseVisible = SettingsModel.UseNetworkLicences;
        public bool BtnReleaseVisible
        {
            get => _btnReleaseVisible;
            set
            {
                _btnReleaseVisible = value;
                OnPropertyChanged(nameof(BtnReleaseVisible));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string name)
        {
            // Copying the delegate to a local keeps an unsubscribe on another thread from nulling
            // it between the check and the call.
            var handler = PropertyChanged;

            handler?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public TitleBarWindow()
        {
            this.InitializeComponent();
            SetVendorInfo();
            _eventAggregator = BootStrapper.EventAggregator;
            SubscribeEvents();
        }

        void SubscribeEvents()
        {
            _eventAggregator.GetEvent<FilterChanged>().Subscribe(FilterChanged);
        }

        public void SetVendorInfo()
        {
            try
            {
                // The theme supplies a relative resource URI and a height. Any exception from
                // either lookup or from loading the image is swallowed, leaving the logo as
                // declared in XAML.
                logoImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(ThemeManager.GetValue("LogoResourceName"), System.UriKind.Relative));
                logoImage.Height = ThemeManager.GetValueInt("LogoResourceHeight");
            }
            catch
            { }
        }

        private void TitleText_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void TitleText_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
        }

        private void Image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opened modeless with Show, so each click opens another about box.
            FormAboutBox frmAbout = new FormAboutBox();
            frmAbout.Show();
        }

        private void textBlockReleaseLic_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // Re-reads licences; any exception is swallowed, so the click gives no feedback on
                // failure.
                ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
            }
            catch (Exception)
            {
            }
        }
        private void UpdateTextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Hover styling: AliceBlue and underlined while the pointer is over the text, restored
            // to white without underline on leave.
            UpdateTextBlock.Foreground = new SolidColorBrush(Colors.AliceBlue);
            UpdateTextBlock.TextDecorations = TextDecorations.Underline;
        }

        private void UpdateTextBlock_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            UpdateTextBlock.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 255));
            UpdateTextBlock.TextDecorations = null;

        }

        private void UpdateTextBlock_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // ShowDialog blocks until the update dialog is closed.
            UpdateDialog updateDialog = new UpdateDialog();
            updateDialog.ShowDialog();
        }

        private void Page_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
        }

        private void buttonReleaseLic_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Same licence re-read as the text-block handler, also swallowing any exception.
                ActivatedAppsController.ValidLicencesSingleton.ReadLicences();
            }
            catch (Exception)
            {
            }
        }

        void FilterChanged(AppFilter filter)
        {
            // Replaces the whole DataContext with the filter, which is null when the dock pane has
            // no visible filter.
            DataContext = filter;
        }
    }
}
