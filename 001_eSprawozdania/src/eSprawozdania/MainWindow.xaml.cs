/*
 * Main window of the report tool. The report type chosen in sprawozdanie_comboBox is passed around
 * as text and drives the create, open, export and Podmiot-editing actions. Creating a template
 * writes a new .xlsx through TemplateCreator. Opening a workbook launches it in its associated
 * program. Exporting runs a Writer on the workbook, checks the resulting XML with the matching
 * Validator and lets the user save it. Workbooks that are opened or created are recorded in
 * RecentFileList under the current report type, and LoadRecentFiles rebuilds both split-button
 * menus from that list. Licence data from AppConfig.Client decides which controls are usable.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using eSprawozdania;
using eSprawozdania.Xml.Validators;
using eSprawozdania.Xml.Writers;
using eSprawozdania.Templates;
using JPK.Helpers;
using JPK.Models;
using CrashHandler;
using System.Linq;

namespace eSprawozdania
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Methods
        /// <summary>
        /// Sets the purchase-link text and replaces the window title outright, so the version
        /// suffix added in the constructor just before this call is overwritten. It then branches
        /// on AppConfig.Client.IsDemo into the demo layout or the full-version licence checks.
        /// </summary>
        private void SetLanguage()
        {
            appLink_Label.Text = "Kup pełną wersję programu na " + AppConfig.Client.Distributor.UrlLabel;
            if (AppConfig.Client.IsDemo)
            {
                PrepareDemo();
                Title = "GaldeVo - e-Sprawozdania Creator " + AppConfig.version + " (Demo)";
            }
            else
            {
                PrepareFullVersion();
                Title = "GaldeVo - e-Sprawozdania Creator " + AppConfig.version + " - Licencja dla " + AppConfig.Client.Name;
            }
        }

        /// <summary>
        /// Demo mode only makes the purchase-link button visible.
        /// </summary>
        public void PrepareDemo()
        {
            appLink_button.Visibility = Visibility.Visible;

        }

        /// <summary>
        /// Dates are compared without the time of day. An expired licence disables the
        /// Podmiot-edit, open, template and export controls. Otherwise the label shows the days
        /// left, and a renewal link is offered during the last two weeks.
        /// </summary>
        public void PrepareFullVersion()
        {
            license_label.Visibility = Visibility.Visible;

            DateTime limitDate = AppConfig.Client.LicenseEndDate.Date;
            // Only an end date strictly before today counts as expired, so a licence ending today
            // is still usable.
            if (limitDate < DateTime.Now.Date)
            {
                license_label.Content = "Twoja licencja wygasła.";
                appLink_Label.Text = "Kup nową licencję";
                appLink_button.Visibility = Visibility.Visible;

                podmiotEdit_button.IsEnabled = false;
                openFile_SplitButton.IsEnabled = false;
                openTemplate_Button.IsEnabled = false;
                excelToXML_SplitButton.IsEnabled = false;
            }
            else
            {
                // The +1 counts today as a valid day. An end date of today gives 0 + 1 = 1, which
                // uses the singular wording. An end date of tomorrow gives 2.
                int daysToExpire = (int)(AppConfig.Client.LicenseEndDate.Date.Subtract(DateTime.Now.Date).TotalDays) + 1;
                license_label.Content = "Twoja licencja jest ważna jeszcze przez " + daysToExpire + (daysToExpire == 1 ? " dzień." : " dni.");

                // The renewal prompt appears once the end date minus 14 days is before today. An
                // end date 10 days away qualifies (limit 4 days ago); one 20 days away does not
                // (limit 6 days ahead).
                limitDate = AppConfig.Client.LicenseEndDate.AddDays(-14);
                if (limitDate.Date < DateTime.Now.Date)
                {
                    appLink_Label.Text = "Kup nową licencję";
                    appLink_button.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// The order matters here. The controls must exist before SetLanguage touches them, and the
        /// combo box needs its items and a selection before LoadRecentFiles reads SelectedItem. Any
        /// failure is reported and the window closes itself.
        /// </summary>
        public MainWindow()
        {
            try
            {
                InitializeComponent();
                Title += " " + AppConfig.version;
                SetLanguage();

                sprawozdanie_comboBox.ItemsSource = new ReportsList().GetNames();
                sprawozdanie_comboBox.SelectedIndex = 0;
                LoadRecentFiles();
            }
            catch (Exception ex)
            {
                new CrashReport("Błąd", ex) { Owner = this }.ShowDialog();
                this.Close();
            }
        }

        /// <summary>
        /// Asks for a workbook and hands its path to exportToXML; cancelling the dialog ends
        /// without exporting. No file filter is set here, unlike in openFile_SplitButton_Click.
        /// </summary>
        private void excelToXML_Button_Click(object sender, RoutedEventArgs e)
        {
            string excelFilePath = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();

            if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) != null)
            {
                openFileDialog.InitialDirectory = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\JPK.guru\Creator\");
            }
            openFileDialog.DefaultExt = ".xlsx";
            if (openFileDialog.ShowDialog() == true)
            {
                excelFilePath = openFileDialog.FileName;
            }
            else
            {
                return;
            }

            exportToXML(excelFilePath);
        }

        /// <summary>
        /// The whole export for one workbook. It checks that the file exists and can be opened
        /// exclusively, then picks a Writer from the selected report text and writes the XML. That
        /// XML is validated by the Validator for the same text and, if valid, saved where the user
        /// chooses. Invalid XML is reported with the validator's message, and the file at
        /// writer.GetXmlPath() is deleted. Once the try is reached, the finally block always
        /// disposes the writer and restores the cursor.
        /// </summary>
        private void exportToXML(string excelFilePath)
        {
            string formText = sprawozdanie_comboBox.SelectedItem.ToString();

            if (!File.Exists(excelFilePath))
            {
                MessageBox.Show("Plik nie istnieje.");
                return;
            }

            FileInfo fi = new FileInfo(excelFilePath);

            // A workbook that is open in another program fails the exclusive open and is turned
            // away here, before the wait cursor is set.
            if (IsFileLocked(fi))
            {
                var dr = MessageBox.Show("Problem z odczytem pliku .xlsx (Excel) ze wskazanej lokalizacji. Sprawdź czy plik istnieje, czy masz do niego dostęp oraz czy nie jest otwarty w innym oknie.", "Błąd", MessageBoxButton.OK);
                if (dr == MessageBoxResult.OK)
                    return;
            }

            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;


            Writer writer;
            // The order of the Contains checks matters. Each "(w Tys.)" variant must be tested
            // before its plain name, because "Jednostka Inna (w Tys.)" also contains "Jednostka
            // Inna". The second argument selects "tys" or "zl", and any unmatched text falls back
            // to the demo bank writer.
            if (formText.Contains("Jednostka Inna (w Tys.)"))
                writer = new JednostkaInnaWriter(excelFilePath, "tys");
            else if (formText.Contains("Jednostka Inna"))
                writer = new JednostkaInnaWriter(excelFilePath, "zl");
            else if (formText.Contains("Jednostka Mała (w Tys.)"))
                writer = new JednostkaMalaWriter(excelFilePath, "tys");
            else if (formText.Contains("Jednostka Mała"))
                writer = new JednostkaMalaWriter(excelFilePath, "zl");
            else if (formText.Contains("Zakład Ubezpieczeń"))
                writer = new ZakladUbezpieczenWriter(excelFilePath, "zl");
            else if (formText.Contains("Jednostka OP (w Tys.)"))
                writer = new JednostkaOPWriter(excelFilePath, "tys");
            else if (formText.Contains("Jednostka OP"))
                writer = new JednostkaOPWriter(excelFilePath, "zl");
            else
                writer = new BankWZlotychDemoWriter(excelFilePath);
            try
            {
                if (writer != null && writer.Write())
                {
                    Validator validator;
                    // This chain has to mirror the writer chain above, so that each XML is checked
                    // by the validator for the same report type and unit.
                    if (formText.Contains("Jednostka Inna (w Tys.)"))
                        validator = new JednostkaInnaWTysiacach(excelFilePath);
                    else if (formText.Contains("Jednostka Inna"))
                        validator = new JednostkaInna(excelFilePath);
                    else if (formText.Contains("Jednostka Mała (w Tys.)"))
                        validator = new JednostkaMalaWTysiacach(excelFilePath);
                    else if (formText.Contains("Jednostka Mała"))
                        validator = new JednostkaMala(excelFilePath);
                    else if (formText.Contains("Zakład Ubezpieczeń"))
                        validator = new ZakladUbezpieczen(excelFilePath);
                    else if (formText.Contains("Jednostka OP (w Tys.)"))
                        validator = new JednostkaOPWTysiacach(excelFilePath);
                    else if (formText.Contains("Jednostka OP"))
                        validator = new JednostkaOP(excelFilePath);
                    else
                        validator = new BankWZlotych(excelFilePath);

                    // IsValid is given the path of the XML the writer produced.
                    if (validator.IsValid(writer.GetXmlPath()))
                    {
                        // Plik spełnia wszystkie wymagania XSD
                        SaveFileDialog saveFileDialog = new SaveFileDialog();

                        if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) != null)
                        {
                            saveFileDialog.InitialDirectory = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\JPK.guru\Sprawozdania\Pliki\");
                        }

                        // FileHelper proposes the file name from the target folder and the report
                        // text.
                        saveFileDialog.FileName = FileHelper.GetDefaultXmlName(saveFileDialog.InitialDirectory, formText);
                        saveFileDialog.DefaultExt = ".xml";
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            // Cancelling the save returns from inside the try, so the finally
                            // block still disposes the writer and resets the cursor.
                            writer.SaveXml(saveFileDialog.FileName);
                        }
                        else
                        {
                            return;
                        }

                        MessageBoxResult msgRes;
                        msgRes = MessageBox.Show("Poprawnie wygenerowano " + formText + ". Czy chcesz otworzyć lokalizację?", "Otwieranie pliku", MessageBoxButton.YesNo);
                        if (msgRes == MessageBoxResult.Yes)
                        {
                            try
                            {
                                // Opens the folder that holds the saved file; a failure only
                                // produces a message.
                                Process.Start(Path.GetDirectoryName(saveFileDialog.FileName));
                            }
                            catch
                            {
                                MessageBox.Show("Nie można otworzyć lokalizacji: " + saveFileDialog.FileName, "Otwieranie pliku", MessageBoxButton.OK);
                            }
                        }
                    }
                    else
                    {
                        MessageBoxResult result = MessageBox.Show("W pliku znajdują się błędy: \n" + validator.validationErrorMessage, "Błędy w pliku", MessageBoxButton.OK);
                        if (result == MessageBoxResult.OK)
                        {
                            try
                            {
                                // Deletion errors are swallowed; the validation errors have
                                // already been shown to the user.
                                File.Delete(writer.GetXmlPath());
                            }
                            catch
                            {

                            }
                        }
                    }
                }
            }
            catch (ExcelWorksheetException)
            {
                MessageBox.Show("Arkusz excel niezgodny");
            }
            catch (NipException)
            {
                MessageBox.Show("Użyty NIP nie został objęty licencją.");
            }
            catch (Exception ex)
            {
                // The cursor is reset before the modal crash dialog opens, because the finally
                // block runs only after that dialog closes.
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                new CrashReport("Błąd", ex) { Owner = this }.ShowDialog();
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// Tries to open the file for read/write with no sharing. Any IOException, whether from a
        /// file held by another program or one that has disappeared, counts as locked.
        /// UnauthorizedAccessException is not an IOException, so it reaches the caller.
        /// </summary>
        protected bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;
            try
            {
                stream = file.Open(FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                // The probe stream is closed at once, so the check holds no lock and the file's
                // state can change before it is actually read.
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }
        #endregion

        #region Event methods

        #region Standard event methods and empty methods action listeners

        /// <summary>
        /// Closing this window shuts down the whole application.
        /// </summary>
        private void main_window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Application.Current.Shutdown();
        }


        #endregion

        #region Event methods

        /// <summary>
        /// Failures to launch the link are swallowed silently.
        /// </summary>
        private void helpLink_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://vendor.example/esprawozdania");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Failures to launch the link are swallowed silently.
        /// </summary>
        private void appLink_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("http://vendor.example/sklep");
            }
            catch
            {
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// Maps the selected report text to a JpkType, testing the "(w Tys.)" variants first as
        /// exportToXML does. It proposes a name from JpkProp and FileHelper and checks the chosen
        /// folder and name. It then writes a new template with TemplateCreator, records it in the
        /// recent list and refreshes the menus.
        /// </summary>
        private void openTemplate_Button_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string saveFileDir = "";
                string saveFileName = "";

                JpkType jpkType;
                if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka Inna (w Tys.)"))
                    jpkType = JpkType.JednostkaInnaWTysiacach;
                else if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka Inna"))
                    jpkType = JpkType.JednostkaInna;
                else if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka Mała (w Tys.)"))
                    jpkType = JpkType.JednostkaMalaWTysiacach;
                else if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka Mała"))
                    jpkType = JpkType.JednostkaMala;
                else if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Zakład Ubezpieczeń"))
                    jpkType = JpkType.ZakladUbezpieczen;
                else if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka OP (w Tys.)"))
                    jpkType = JpkType.JednostkaOPWTysiacach;
                else if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka OP"))
                    jpkType = JpkType.JednostkaOP;
                else jpkType = JpkType.BankWZlotychDemo;

                var defaultFileName = JpkProp.Values[jpkType].DefaultFileName;

                System.Windows.Forms.SaveFileDialog dlg = new System.Windows.Forms.SaveFileDialog();

                if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) != null)
                {
                    dlg.InitialDirectory = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\JPK.guru\Sprawozdania\");
                }


                // This assignment is overwritten below by GetDefaultExcelName, which builds the
                // name from the initial folder and the JpkType's default name.
                dlg.FileName = defaultFileName; // Default file name
                dlg.DefaultExt = ".xlsx"; // Default file extension
                dlg.Filter = "Skoroszyt programu Excel (*.xlsx)|*.xlsx"; // Filter files by extension

                dlg.FileName = FileHelper.GetDefaultExcelName(dlg.InitialDirectory, defaultFileName);// Set default file name

                if (dlg.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                if (dlg.FileName != null && dlg.FileName != "")
                {
                    saveFileDir = Path.GetDirectoryName(dlg.FileName);
                    saveFileName = Path.GetFileNameWithoutExtension(dlg.FileName);
                }

                if (saveFileDir == "")
                {
                    MessageBox.Show("Podaj lokalizację zapisu pliku", "", MessageBoxButton.OK);
                    return;
                }

                if (saveFileName == "")
                {
                    MessageBox.Show("Podaj nazwę pliku", "", MessageBoxButton.OK);
                    return;
                }

                string path = saveFileDir + "\\" + saveFileName;
                // Removing the root keeps the drive colon from failing the ':' check below. For
                // "C:\Raporty\rok" only "Raporty\rok" is checked.
                path = path.Replace(Path.GetPathRoot(path), string.Empty);  // Remove root part of a file path if present
                // Rejects invalid path characters, then wildcard, quote, angle-bracket, pipe and
                // colon characters anywhere after the root, and invalid file-name characters in
                // the name alone.
                if (path.IndexOfAny(System.IO.Path.GetInvalidPathChars()) >= 0 ||
                    path.IndexOfAny("*?\"<>|:".ToCharArray()) > -1 ||
                    saveFileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0)
                {
                    MessageBox.Show("Podany folder albo nazwa pliku jest niepoprawna.", "", MessageBoxButton.OK);
                    return;
                }

                // The name was taken without its extension, so whatever extension was typed is
                // replaced: "raport.xls" becomes "raport.xlsx".
                saveFileName = saveFileName + ".xlsx"; //poprawiony o wszelkie rozszerzenia
                string saveFilePath = saveFileDir + "\\" + saveFileName;




                TemplateCreator templateCreator = new TemplateCreator();
                templateCreator.CreateNewFile(sprawozdanie_comboBox.SelectedItem.ToString(), jpkType, saveFilePath, true);
                new RecentFileList().AddFile(saveFilePath, sprawozdanie_comboBox.SelectedItem.ToString(), "xlsx");

                LoadRecentFiles();
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
                new CrashReport("Błąd", ex) { Owner = this }.ShowDialog();
            }
        }


        /// <summary>
        /// Picks the Podmiot window by report type. Both the Jednostka Inna and Jednostka Mała
        /// variants, with or without "(w Tys.)", share PodmiotJednostkaInnaWindow, and unmatched
        /// text gets PodmiotWindow. Every dialog receives the full selected text.
        /// </summary>
        private void podmiotEdit_button_Click(object sender, RoutedEventArgs e)
        {
            if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka Inna") ||
                sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka Mała"))
            {
                new PodmiotJednostkaInnaWindow(sprawozdanie_comboBox.SelectedItem.ToString()) { Owner = this }.ShowDialog();
            }
            else if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Zakład Ubezpieczeń"))
            {
                new PodmiotZUWindow(sprawozdanie_comboBox.SelectedItem.ToString()) { Owner = this }.ShowDialog();
            }
            else if (sprawozdanie_comboBox.SelectedItem.ToString().Contains("Jednostka OP"))
            {
                new PodmiotOPWindow(sprawozdanie_comboBox.SelectedItem.ToString()) { Owner = this }.ShowDialog();
            }
            else
            {
                new PodmiotWindow(sprawozdanie_comboBox.SelectedItem.ToString()) { Owner = this }.ShowDialog();
            }
        }

        /// <summary>
        /// Recent files are kept per report type, so both menus are rebuilt for the new selection.
        /// </summary>
        private void sprawozdanie_comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadRecentFiles();
        }

        /// <summary>
        /// Unlike excelToXML_Button_Click, this dialog lists only .xlsx files.
        /// </summary>
        private void openFile_SplitButton_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            if (Environment.GetFolderPath(Environment.SpecialFolder.Personal) != null)
            {
                openFileDialog.InitialDirectory = Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\JPK.guru\Sprawozdania\");
            }
            openFileDialog.DefaultExt = ".xlsx";
            openFileDialog.Filter = "Excel (*.xlsx)|*.xlsx";

            if (openFileDialog.ShowDialog() == true)
            {
                openXlsxFile(openFileDialog.FileName);
            }
        }

        /// <summary>
        /// A missing file is removed from the recent list for the current report type and the menus
        /// are refreshed. A locked file is refused. Otherwise the shell opens the file, and its
        /// path is added to the recent list even if the launch failed.
        /// </summary>
        private void openXlsxFile(string excelFilePath)
        {
            if (!File.Exists(excelFilePath))
            {
                new RecentFileList().RemoveFile(excelFilePath, sprawozdanie_comboBox.SelectedItem.ToString(), "xlsx");
                LoadRecentFiles();

                MessageBox.Show("Plik nie istnieje.", "Błędny plik .xlsx (Excel)"); return;
            }

            FileInfo fi = new FileInfo(excelFilePath);
            if (IsFileLocked(fi))
            {
                var dr = MessageBox.Show("Problem z odczytem pliku .xlsx (Excel) ze wskazanej lokalizacji. Sprawdź czy plik istnieje, czy masz do niego dostęp oraz czy nie jest otwarty w innym oknie.", "Błąd", MessageBoxButton.OK);
                if (dr == MessageBoxResult.OK)
                    return;
            }

            try
            {
                Process.Start(excelFilePath);
            }
            catch
            {
                MessageBox.Show("Nie można otworzyć pliku: " + excelFilePath, "Otwieranie pliku", MessageBoxButton.OK);
            }

            new RecentFileList().AddFile(excelFilePath, sprawozdanie_comboBox.SelectedItem.ToString(), "xlsx");
            LoadRecentFiles();
        }

        /// <summary>
        /// Clears and refills both split-button menus from the same recent-file list, walking it
        /// from the last entry to the first, so entries [a, b, c] appear as c, b, a. Entries in the
        /// open menu call openXlsxFile, and entries in the export menu call exportToXML.
        /// </summary>
        public void LoadRecentFiles()
        {
            openFile_SplitButton.MenuItemsSource.Clear();
            excelToXML_SplitButton.MenuItemsSource.Clear();

            List<RecentFileModel> files = new RecentFileList().GetData(sprawozdanie_comboBox.SelectedItem.ToString(), "xlsx");
            for (int i = files.Count; i != 0; i--)
            {
                var menuItem = new MenuItem()
                {
                    Header = files[i - 1].Path,
                };
                // Copied into a loop-local variable so each click handler captures its own path
                // rather than the shared counter i.
                string path = files[i - 1].Path;
                menuItem.Click += delegate (object o, RoutedEventArgs e) { openXlsxFile(path); };
                openFile_SplitButton.MenuItemsSource.Add(menuItem);
            }

            for (int i = files.Count; i != 0; i--)
            {
                var menuItem = new MenuItem()
                {
                    Header = files[i - 1].Path,
                };
                string path = files[i - 1].Path;
                menuItem.Click += delegate (object o, RoutedEventArgs e) { exportToXML(path); };
                excelToXML_SplitButton.MenuItemsSource.Add(menuItem);
            }
        }

        private void excelToXML_SplitButton_Loaded(object sender, RoutedEventArgs e)
        {
        }
    }
}
