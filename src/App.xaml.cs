/*
 * Enforces a single running instance of the program and catches exceptions thrown on the UI
 * thread. The constructor names a mutex after the process and takes it without waiting; only the
 * first instance loads App.xaml through InitializeComponent. The exception handler first checks
 * for Microsoft.Speech.dll beside the executable and exits with code 1 if it is missing. Otherwise
 * it shows the exception's message and marks it handled so the application keeps running.
 */
using MaterialDesignThemes.Wpf;
using System;
using System.Diagnostics;
using System.Windows;

namespace XSapp_WPF
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Assigned in Duplicate_execution; the field keeps a reference to the mutex after the
        /// constructor returns.
        /// </summary>
        private System.Threading.Mutex mutex = null;

        [STAThread]
        public static void Main()
        {
            new App().Run();
        }

        public App()
        {
            // Two copies of the same executable get the same name and so share the mutex; a copy
            // run under another file name gets its own.
            string mutexName = Process.GetCurrentProcess().ProcessName;

            Duplicate_execution(mutexName);

            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            bool is_runtime_error = false;

            try
            {
                // Checked in the program's own folder, whatever the current working directory.
                if (!System.IO.File.Exists(System.IO.Path.Combine(AppContext.BaseDirectory, "Microsoft.Speech.dll")))
                {
                    // Thrown only to reach the catch just below, so a missing runtime always takes
                    // the one path that alerts and exits.
                    throw new System.IO.FileNotFoundException("필수 음성인식 런타임이 설치되어 있지 않습니다. 설치 후 다시 시도하십시오.");
                }
            }
            catch(System.IO.FileNotFoundException ex)
            {
                is_runtime_error = true;
                MessageBox.Show("필수 음성인식 런타임을 설치하십시오.\n" + ex.Message);

                // Ends the process with exit code 1, so the rest of this handler does not run in
                // this case.
                Environment.Exit(1);
            }

            // Process unhandled exception
            if(!is_runtime_error)
            {
                // Any other UI-thread exception is only reported; setting e.Handled below keeps
                // the application running.
                MessageBox.Show("An error occurred: " + e.Exception.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Prevent default unhandled exception processing
            e.Handled = true;
        }

        private void Duplicate_execution(string mutexName)
        {
            try
            {
                mutex = new System.Threading.Mutex(false, mutexName);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                System.Windows.Application.Current.Shutdown();

            }
            // A zero timeout tests the mutex without blocking: true if this process now owns it,
            // false at once if another instance holds it.
            if (mutex.WaitOne(0, false))
            {
                InitializeComponent();
            }
            else
            {
                MessageBox.Show("극한스피킹 프로그램이 이미 실행 중입니다.");
                System.Windows.Application.Current.Shutdown(); return;
            }
        }


    }
}
