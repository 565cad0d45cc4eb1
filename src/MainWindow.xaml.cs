/*
 * Sets up the main window. The constructor fills the master and microphone labels and sliders from
 * VolumeController, then sends each later slider move back to it. It then gives XSWebClass this
 * window and the web view and starts InitWebView without waiting for it. InitWebView finishes
 * after the constructor has returned: it registers xsWeb with page script as "xs" and navigates to
 * the configured start page.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace XSapp_WPF
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Culture of every grammar that SrStart builds; it must match the engine's en-US.
        /// </summary>
        public CultureInfo sre_lang = new CultureInfo("en-US");

        private XSWebClass xsWeb = new XSWebClass();
        private VolumeController volumeController = new VolumeController();

        public MainWindow()
        {
            InitializeComponent();

            masterName.Text = volumeController.GetMasterName();
            masterVolume.Value = volumeController.GetMasterVolume();
            // Value is assigned before the handler is attached, so filling in the current level
            // does not call SetMasterVolume.
            masterVolume.ValueChanged += (s, e) => volumeController.SetMasterVolume((float)e.NewValue);

            microphoneName.Text = volumeController.GetMicrophoneName();
            microphoneVolume.Value = volumeController.GetMicrophoneVolume();
            microphoneVolume.ValueChanged += (s, e) => volumeController.SetMicrophoneVolume((float)e.NewValue);

            // Both fields are set before InitWebView registers xsWeb, so page script never reaches
            // an object without its window or view.
            xsWeb.mw = this;
            xsWeb.iwebView = webView;
            InitWebView();
        }

        // 페이지 스크립트에 XSWebClass 를 "xs" 로 등록하고 시작 페이지로 이동
        private async void InitWebView()
        {
            await webView.EnsureCoreWebView2Async();
            webView.CoreWebView2.AddHostObjectToScript("xs", xsWeb);

            string page = Properties.Settings.Default.startpage;
            // An absolute URI is used as it stands; anything else is taken as a path under the app
            // folder, so "index.html" becomes BaseDirectory\index.html.
            webView.Source = Uri.TryCreate(page, UriKind.Absolute, out Uri uri) ? uri : new Uri(System.IO.Path.Combine(AppContext.BaseDirectory, page));
        }

        public void SetStatusIcon(string kind, string color)
        {
            // An unknown icon name makes Enum.Parse throw, and so does a colour string that
            // BrushConverter cannot read.
            statusIcon.Kind = Enum.Parse<PackIconKind>(kind);
            statusIcon.Foreground = (Brush)new BrushConverter().ConvertFromString(color);
        }

        public void AlertOpen(string message, string title)
        {
            MessageBox.Show(this, message, title);
        }
    }
}
