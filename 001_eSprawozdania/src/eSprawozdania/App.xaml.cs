/*
 * Sets up the WPF application. The constructor hooks an AppDomain-wide handler that shows a
 * CrashReport dialog for any unhandled exception, and registers the crash-report web service with
 * a version string that gets " (Demo)" appended for demo clients. OnStartup then creates and shows
 * MainWindow, makes it its own DataContext, and switches the thread culture to pl-PL when that
 * culture can be created.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using CrashHandler;

namespace eSprawozdania
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    /// 
    public partial class App : Application
    {
        public App()
        {
            // Registered in the constructor, so the handler is already in place before OnStartup
            // builds any window.
            AppDomain.CurrentDomain.UnhandledException += MyHandler;
            WebServiceConfig.RegisterDefault(
                "https://crashreports.vendor.example/crashes/report",
                "<CRASH_REPORTS_APP_ID>",
                "GaldeVo",
                AppConfig.version + (AppConfig.Client.IsDemo ? " (Demo)" : ""), 
                "GaldeVo e-Sprawozdania");
        }
        MainWindow mainView;

        private static void MyHandler(object sender, UnhandledExceptionEventArgs args)
        {
            Exception e = (Exception)args.ExceptionObject;
            new CrashReport("Błąd", e).ShowDialog();

        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // converting the numbers to strings using "pl" culture
            System.Globalization.CultureInfo currentCulture = System.Globalization.CultureInfo.CurrentUICulture;
            // If pl-PL cannot be created, the empty catch keeps the current UI culture as the
            // fallback.
            try { currentCulture = new System.Globalization.CultureInfo("pl-PL"); }
            catch { }

            try
            {
                mainView = new MainWindow();
                mainView.Show();
                mainView.DataContext = mainView;
            }
            catch (System.Exception ex)
            {
                new CrashReport("Błąd", ex).ShowDialog();
                // A failed window construction shuts the application down once the report dialog
                // is closed.
                Shutdown();
            }

            Thread.CurrentThread.CurrentCulture = currentCulture;
            Thread.CurrentThread.CurrentUICulture = currentCulture;
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // mainView stays null if its construction threw in OnStartup, so the empty catch
                // also absorbs that case.
                mainView.Close();
            }
            catch { }
            base.OnExit(e);
        }

    }
}
