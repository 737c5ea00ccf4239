/*
 * Dialog shown after a failure, displaying a message and the exception text. The user can expand a
 * details panel, close the dialog, or send the stored exception and message through CrashHandler
 * before it closes. The constructor keeps both values in fields so the send handler can use them
 * later.
 */
using System;
using CrashHandler;
using System.Windows;
using System.Windows.Controls;

namespace eSprawozdania
{
    /// <summary>
    /// Interaction logic for CrashReport.xaml
    /// </summary>
    public partial class CrashReport : Window
    {
        Exception exception;
        string message;

        public CrashReport(string message, Exception ex)
        {
            InitializeComponent();

            Title = "Vendor e-Sprawozdania " + AppConfig.version;
            
            if (AppConfig.Client.IsDemo)
            {
                Title += " (Demo)";
            }

            exception = ex;
            this.message = message;
            this.message_label.Text = message;
            // ex.ToString() throws NullReferenceException when ex is null, so callers must pass an
            // exception.
            details.Text = ex.ToString();
        }

        private void details_button_Click(object sender, RoutedEventArgs e)
        {
            // Switches between a compact height of 190 with details hidden and a height of 400
            // with details shown, and swaps the hint text to match.
            if (details.Visibility == Visibility.Hidden)
            {
                this.Height = 400;
                details.Visibility = Visibility.Visible;
                details_buttonLabel.Text = "Ukryj szczegóły raportu.";
            }
            else
            {
                this.Height = 190;
                details.Visibility = Visibility.Hidden;
                details_buttonLabel.Text = "Aby sprawdzić, co jest zawarte w raporcie, kliknij tutaj.";
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Any exception from creating or sending the report is ignored, and the finally
                // block still closes the window.
                CrashHandler.Crash.Create(exception, message, null).Send();
            }
            catch
            {
            }
            finally
            {
                this.Close();
            }
        }
    }
}
