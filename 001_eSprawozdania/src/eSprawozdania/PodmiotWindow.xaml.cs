/*
 * Window that loads a ReportModel by report code through ReportsList and binds it as the
 * DataContext. Saving sends that model to ReportsList.SaveData and closes the window, while
 * cancelling only closes it.
 */
using System.Windows;
using System.Windows.Controls;
using JPK.Helpers;
using JPK.Models;

namespace eSprawozdania
{
    public partial class PodmiotWindow : Window
    {
        internal ReportModel model;

        private void PrepareDemo()
        {
            Title += " (Demo)";
        }

        void PrepareFullVersion()
        {
        }

        void SetLanguage()
        {
        }

        public PodmiotWindow(string reportCode)
        {
            // Has to come before the title changes, since they append to the title it sets; for
            // example "T" becomes "T 1.2" and then "T 1.2 (Demo)" for a demo client.
            InitializeComponent();

            SetLanguage();

            // Wersja
            Title += " " + AppConfig.version;

            if (AppConfig.Client.IsDemo)
            {
                PrepareDemo();
            }
            else
            {
                PrepareFullVersion();
            }

            // Pobierz dane klienta
            ReportsList reportsList = new ReportsList();
            // model must be set before DataContext, and it is kept in a field so the save handler
            // can pass the same object back.
            model = reportsList.GetData(reportCode);
            this.DataContext = model;
        }

        // Zapisz
        private void zapisz_button_Click(object sender, RoutedEventArgs e)
        {
            ReportsList rs = new ReportsList();
            rs.SaveData(model);

            this.Close();
        }

        // Anuluj
        private void anuluj_button_Click(object sender, RoutedEventArgs e)
        {
            // Closes without calling SaveData.
            this.Close();
        }
    }
}
