/*
 * Converts text written in legacy fonts to Unicode, both inside .txt and .docx files and in a
 * paste-in text panel, and only unlocks its features after a licence lookup. The constructor
 * checks that a DNS lookup succeeds, queries the licensing endpoint and starts an update check,
 * and loading parses the embedded mapping XML into the shared ClsGeneral tables. File work takes a
 * fixed order of steps: pick files, run fontWorker to build fModel from the checked files, then
 * run conversionWorker over fModel.FileList, which writes a "_Converted" copy beside each source.
 * Both workers share static state (fModel, selectedFileList, _fontlist), and each start is refused
 * while either worker is busy. The text panel replaces characters using a group's mapping table
 * and then applies the regex rules from regexDt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using AutoUpdaterDotNET;
using MaterialDesignThemes.Wpf;
using Microsoft.WindowsAPICodePack.Dialogs;
using Method = RestSharp.Method;
using RestSharp;
using Unicode_Converter.Class;
using Unicode_Converter.Model;
using Unicode_Converter.ViewModels;

namespace Unicode_Converter
{
    public partial class MainWindow
    {
        /// <summary>
        /// Last update-check result. AutoUpdaterOnCheckForUpdateEvent stores it and
        /// Update_Application reads it, and the popup that leads there only opens after the event
        /// has run.
        /// </summary>
        private UpdateInfoEventArgs args;
        public string AppVersion;
        /// <summary>
        /// Built fresh by each font scan and then read by the conversion worker and by both grids,
        /// so a new scan replaces whatever the grids showed.
        /// </summary>
        private static FileModel fModel;
        /// <summary>
        /// A new timer is created for each run; ClearStatus stops the previous one before the next
        /// run starts.
        /// </summary>
        private DispatcherTimer timer;
        private DateTime startTime;
        /// <summary>
        /// The rows bound to fileListBox, rebuilt from scratch on every file or folder pick.
        /// </summary>
        private static List<FileList> fitems;
        private static BackgroundWorker fontWorker;
        private static BackgroundWorker conversionWorker;
        /// <summary>
        /// Holds the mapping XML text itself rather than a file location: LoadMapping reads it
        /// through a StringReader.
        /// </summary>
        private static readonly string path = Properties.Resources.Mapping;
        private static readonly List<string> CmbFonts = new();
        /// <summary>
        /// Every picked file, de-duplicated and sorted. StartConversion only checks that it is
        /// non-empty.
        /// </summary>
        private static List<string> _fileList = new();
        /// <summary>
        /// Snapshot of the checked rows taken on the UI thread when Get Fonts is clicked, so the
        /// background worker never has to read the list control.
        /// </summary>
        private static List<string> selectedFileList = new();
        /// <summary>
        /// Passed by ref into Methods.GetFontsFromDocx for each .docx file, and reset to a single
        /// empty entry after each .txt file.
        /// </summary>
        private static List<string> _fontlist = new();

        /// <summary>
        /// One row of fileListBox. Its plain properties raise no change notification, so the
        /// handlers below keep check boxes and list selection in step by hand.
        /// </summary>
        public class FileList
        {
            public bool IsSelected { get; set; }
            public string FileName { get; set; }
        }

        /// <summary>
        /// Without a DNS answer the process exits before InitializeComponent. Otherwise the
        /// controls must exist before CheckLicences and CheckForUpdate, because both write to
        /// labels and text blocks.
        /// </summary>
        public MainWindow()
        {
            if (HasConnection())
            {
                InitializeComponent();
                // Gives UsrData a non-null value before the licence call, which may fail before it
                // gets to replace it.
                UsrData = new Credentials();
                CheckLicences();
                CheckForUpdate();
                // Sets the tooltip delay to 200 ms for every DependencyObject in the application,
                // not only for this window.
                ToolTipService.InitialShowDelayProperty.OverrideMetadata(typeof(DependencyObject), new FrameworkPropertyMetadata(200));
            }
            else
            {
                MessageBox.Show("No Internet Connection Available !!!");
                Environment.Exit(0);
            }
            // Only reached when the connection check passed, because the other branch ends the
            // process. The version shown is the entry assembly's, and it is left empty if
            // GetEntryAssembly returns null.
            versionTxt.Text = $"DALDAVAN Unicode Converter : {Assembly.GetEntryAssembly()?.GetName().Version}";
        }

        /// <summary>
        /// Treats any exception from a DNS lookup of a fixed public host name as being offline.
        /// True only means that name resolution worked, not that the licensing or update servers
        /// will answer.
        /// </summary>
        public static bool HasConnection()
        {
	        try
	        {
		        System.Net.Dns.GetHostEntry("www.google.com");
				return true;
	        }
	        catch
	        {
		        return false;
	        }
        }

        /// <summary>
        /// Sets up AutoUpdater so the user may defer, with a reminder after 1 minute and errors
        /// reported. The result comes back through CheckForUpdateEvent, which lets this window show
        /// its own popup.
        /// </summary>
        private void CheckForUpdate()
        {
	        if (!HasConnection()) return;

            AppVersion = $"Current Version : {Assembly.GetEntryAssembly()?.GetName().Version}";
            // Changes culture formatting and resource lookup on the calling UI thread for the rest
            // of the run, not only for the updater's texts.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = CultureInfo.CreateSpecificCulture("en");
            AutoUpdater.LetUserSelectRemindLater = true;
            AutoUpdater.RemindLaterTimeSpan = RemindLaterFormat.Minutes;
            AutoUpdater.RemindLaterAt = 1;
            AutoUpdater.ReportErrors = true;
            AutoUpdater.CheckForUpdateEvent += AutoUpdaterOnCheckForUpdateEvent;
            AutoUpdater.Start("https://updates.example/unicode-converter/update.xml");
        }

        /// <summary>
        /// Keeps args for Update_Application. The popup opens only when there is no error and an
        /// update exists; when no update exists, only UpdateText is cleared.
        /// </summary>
        private void AutoUpdaterOnCheckForUpdateEvent(UpdateInfoEventArgs args)
        {
            this.args = args;
            UpdateText.Text = "";
            if (args.Error == null)
            {
                if (args.IsUpdateAvailable)
                {
                    MyPopup.IsOpen = true;

                    // A mandatory update and an optional one differ only in the prompt text. Both
                    // lead to the same Ok handler.
                    if (args.Mandatory.Value)
                    {
                        UpdateText.Text = $"There is a new version {args.CurrentVersion} available. You are using version {args.InstalledVersion}. This is required update. Press Ok to begin updating the application.";
                    }
                    else
                    {
                        UpdateText.Text = $"There is a new version {args.CurrentVersion} available. You are using version {args.InstalledVersion}. Do you want to update the application now?";
                    }
                }
            }
            else
            {
                // Network failures get a fixed message in the status bar. Any other error shows
                // its message followed by its exception type.
                if (args.Error is System.Net.WebException)
                {
                    _Status.Text = @"There is a problem reaching update server. Please check your internet connection and try again later. Update Check Failed";
                }
                else
                    _Status.Text = args.Error.Message + @" " + args.Error.GetType();
            }
        }

        /// <summary>
        /// The popup is closed first. A true result from DownloadUpdate ends the process so the
        /// updater can go on, while false leaves the app running with nothing shown.
        /// </summary>
        private void Update_Application(object sender, RoutedEventArgs e)
        {
            MyPopup.IsOpen = false;
            try
            {
                if (args.Error != null) return;

                if (AutoUpdater.DownloadUpdate(args))
                {
                    Environment.Exit(0);
                }
            }
            catch (Exception exception)
            {
                _Status.Text = exception.Message + @" " + exception.GetType();
            }
        }

        private void Do_Not_Update_Application(object sender, RoutedEventArgs e)
        {
            MyPopup.IsOpen = false;
        }

        public static Credentials UsrData { get; set; }

        /// <summary>
        /// Runs the GET on the calling thread, so the constructor waits for the response.
        /// "Activated" turns on Access and Garbage and greets the user, "Expired" only changes the
        /// label, and any other status asks for a key. A non-200 reply shows the status
        /// description, and any exception, JSON parsing included, goes to _SError.
        /// </summary>
        public void GetDataAsync(string url)
        {
            try
            {
                var client = new RestClient(url);
                var request = new RestRequest(Method.GET);
                // Passed by ref so AddParameters can attach the MAC address query parameter to
                // this same request.
                AddParameters(ref request, url);
                var queryResult = client.Get(request);
                if (queryResult.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    UsrData = Credentials.FromJson(queryResult.Content);

                    // The null-conditional checks cover FromJson returning null. In that case
                    // neither status matches and the licence prompt is shown.
                    if (UsrData?.Status == "Activated")
                    {
                        UsrAccess.Access = true;
                        UsrAccess.Garbage = true;
                        UserNameLbl.Content = "Hello, " + UsrData.FirstName;
                    }
                    else if (UsrData?.Status == "Expired")
                    {
                        UserNameLbl.Content = "License Expired !!!";
                    }
                    else
                        _SError.Text = "Apply for a license key to activate !!!";
                }
                else
                {
                    _SError.Text = queryResult.StatusDescription;
                }
            }
            catch (System.Exception e)
            {
                _SError.Text = e.Message;
            }
        }
        /// <summary>
        /// The URL is compared as an exact string, so the MacAddress query parameter is added only
        /// when it matches the licensing address character for character. If reading the MAC fails,
        /// the message goes to _SError and the request is sent without it.
        /// </summary>
        private void AddParameters(ref RestRequest request, string url)
        {
            try
            {
                if (url == "https://licensing.example/uniconv.php")
                    request.AddParameter("MacAddress", Methods.GetMacAddress(), ParameterType.QueryString);
            }
            catch (Exception ex)
            {
                _SError.Text = ex.Message;
            }
        }

        public void CheckLicences()
        {
            try
            {
                GetDataAsync("https://licensing.example/uniconv.php");
            }
            catch (Exception ex)
            {
                _SError.Text = "Connection Error : " + ex.Message;
            }

        }

        #region Menu Buttons and List Events

        //To maximize the side toggle menu
        private void ButtonOpenMenu_Click(object sender, RoutedEventArgs e)
        {
            ButtonCloseMenu.Visibility = System.Windows.Visibility.Visible;
            ButtonOpenMenu.Visibility = System.Windows.Visibility.Collapsed;
            cIcon.Visibility = System.Windows.Visibility.Visible;
            copyright.Visibility = System.Windows.Visibility.Visible;
        }

        //To minimize the side toggle menu
        private void ButtonCloseMenu_Click(object sender, RoutedEventArgs e)
        {
            ButtonCloseMenu.Visibility = System.Windows.Visibility.Collapsed;
            ButtonOpenMenu.Visibility = System.Windows.Visibility.Visible;
            cIcon.Visibility = System.Windows.Visibility.Hidden;
            copyright.Visibility = System.Windows.Visibility.Hidden;
        }

        /// <summary>
        /// Menu items are told apart by their x:Name. Without a licence, only the settings and Exit
        /// items do anything; every other item shows a purchase message and stops.
        /// </summary>
        private void ListViewMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ListViewMenu.SelectedItem == null) return;
            var selectedItem = ((ListViewItem)ListViewMenu.SelectedItem).Name;
            if (!UsrAccess.Access && selectedItem != "settingBtn" && selectedItem != "Exit")
            {
                _SError.Text = "Kindly Purchase a License !!!";
                return;
            }
            switch (selectedItem)
            {
                case "Text":
                    // A zero width means the text panel is hidden. This branch shows it and
                    // disables the file buttons, and the other branch swaps the two panels back.
                    if (TextGridWidth.Width == new GridLength(0))
                    {
                        TextGridWidth.Width = new GridLength(100, GridUnitType.Star);
                        FileGridWidth.Width = new GridLength(0);
                        btnGetFonts.IsEnabled = false;
                        btnConvert.IsEnabled = false;
                        SelectFiles.IsEnabled = false;
                        SelectFolder.IsEnabled = false;
                    }
                    else
                    {
                        FileGridWidth.Width = new GridLength(100, GridUnitType.Star);
                        TextGridWidth.Width = new GridLength(0);
                        btnGetFonts.IsEnabled = true;
                        btnConvert.IsEnabled = true;
                        SelectFiles.IsEnabled = true;
                        SelectFolder.IsEnabled = true;

                    }
                    break;
                case "btnGetFonts":
                    GetFonts_Click();
                    break;
                case "btnConvert":
                    StartConversion_Click();
                    break;

                case "SelectFiles":
                    SelectFiles_Click();
                    break;
                case "SelectFolder":
                    SelectFolder_Click();
                    break;
                case "settingBtn":
                    new SettingsWindow { Topmost = true }.Show();
                    break;
                case "Exit":
                    Environment.Exit(0);
                    break;

            }
            // Clearing the selection lets the same menu item fire again on its next click. The
            // clear re-enters this handler, which returns at the null check.
            ListViewMenu.SelectedItem = null;
        }
        #endregion
        #region Loaded Event : To get fonts during load
        /// <summary>
        /// Fills the work area, then loads the mapping. The font list must come after LoadMapping
        /// because that call replaces groupDt. CmbFonts gets each distinct Font value in sorted
        /// order.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                Top = 0;
                Left = 0;
                Height = SystemParameters.WorkArea.Height;
                Width = SystemParameters.WorkArea.Width;
                LoadMapping();
                CmbFonts.AddRange(ClsGeneral.groupDt.AsEnumerable().Select(s => s.Field<string>("Font"))
                    .Distinct().OrderBy(x => x).ToList());

                LegacyCombo.ItemsSource = CmbFonts;

            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Parses the XML into mapDs and keeps references to four named tables. A table name
        /// missing from the XML leaves its field null, and later lookups on it would then throw.
        /// </summary>
        private void LoadMapping()
        {
            try
            {
                using var stream = new StringReader(path);
                ClsGeneral.mapDs.ReadXml(stream);
                ClsGeneral.groupDt = ClsGeneral.mapDs.Tables["GroupDt"];
                ClsGeneral.regexDt = ClsGeneral.mapDs.Tables["RegexDt"];
                ClsGeneral.charDt = ClsGeneral.mapDs.Tables["CharDt"];
                ClsGeneral.UnicodeMeta = ClsGeneral.mapDs.Tables["UnicodeMeta"];
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }
        }
        #endregion

        /// <summary>
        /// Checks and selects every row. The flag is cleared so that a later uncheck of the header
        /// clears all rows again.
        /// </summary>
        private void chkWspSelectAll_Checked(object sender, RoutedEventArgs e)
        {
            if (fileListBox.ItemsSource != null)
            {
                individualChkBxUnCheckedFlag = false;
                foreach (FileList o in (IEnumerable)fileListBox.ItemsSource)
                {
                    o.IsSelected = true;
                    fileListBox.SelectedItems.Add(o);
                }
            }

        }

        /// <summary>
        /// The header's Unchecked also fires when chkWspSelect_Unchecked sets it to false. The flag
        /// tells that case apart. Example: with 5 rows checked the user unchecks row 3, the flag
        /// becomes true, the header unchecks, and rows 1, 2, 4 and 5 stay checked.
        /// </summary>
        private void chkWspSelectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            if (!individualChkBxUnCheckedFlag && fileListBox.ItemsSource != null)
                foreach (FileList o in fileListBox.ItemsSource)
                {
                    o.IsSelected = false;
                    fileListBox.SelectedItems.Remove(o);
                }

        }

        /// <summary>
        /// Finds the ListBoxItem holding the clicked check box and selects it, so checking a box
        /// adds its row to SelectedItems, which GetFonts_Click reads.
        /// </summary>
        private void chkWspSelect_Checked(object sender, RoutedEventArgs e)
        {
            var item = ItemsControl.ContainerFromElement(fileListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
                item.IsSelected = true;
        }

        /// <summary>
        /// True after a single row was unchecked. It stays true until select-all is checked again.
        /// </summary>
        private static bool individualChkBxUnCheckedFlag { get; set; }

        private void chkWspSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            var item = ItemsControl.ContainerFromElement(fileListBox, e.OriginalSource as DependencyObject) as ListBoxItem;
            if (item != null)
                item.IsSelected = false;
            // Unchecking one row must also untick the header check box in column 0. The flag set
            // just above keeps that header change from clearing every row.
            individualChkBxUnCheckedFlag = true;
            ((CheckBox)((GridView)fileListBox.View).Columns[0].Header).IsChecked = false;

        }

        /// <summary>
        /// Keeps the check boxes in step when selection changes. Only the first added item is
        /// checked; with no added items, the first removed item is unchecked. A row with no
        /// generated container has no check box to find and is left alone.
        /// </summary>
        private void fileListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var addedItem = (FileList)e.AddedItems[0];
                var checkBox = FindVisualChild<CheckBox>(fileListBox.ItemContainerGenerator.ContainerFromItem(addedItem));
                if (checkBox != null)
                {
                    checkBox.IsChecked = true;
                }
            }
            else
            {
                var removedItem = (FileList)e.RemovedItems[0];
                var checkBox = FindVisualChild<CheckBox>(fileListBox.ItemContainerGenerator.ContainerFromItem(removedItem));
                if (checkBox != null)
                {
                    checkBox.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Depth-first search that tests each child before descending into it. It returns the first
        /// match in that order, and null when depObj is null or nothing matches.
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child is T obj)
                    {
                        return obj;
                    }

                    var childItem = FindVisualChild<T>(child);
                    if (childItem != null) return childItem;
                }
            }

            return null;
        }

        #region Select Files Button
        //To select files manually
        private void SelectFiles_Click()
        {
            // Multi-select picker whose single filter admits only .txt and .docx files. Only
            // SecurityException is caught below, so other exceptions from FileSelection propagate.
            var dialogue = new CommonOpenFileDialog
            {
                IsFolderPicker = false,
                AddToMostRecentlyUsedList = false,
                AllowNonFileSystemItems = false,
                EnsureFileExists = true,
                EnsurePathExists = true,
                EnsureReadOnly = false,
                EnsureValidNames = true,
                ShowPlacesList = true,
                Multiselect = true,
                Filters =
                {
                    new CommonFileDialogFilter("All files", ".txt,.docx")
                }
            };

            if (dialogue.ShowDialog() != CommonFileDialogResult.Ok) return;

            try
            {
                FileSelection(dialogue.FileNames.ToArray());
            }
            catch (SecurityException ex)
            {
                MessageBox.Show($"Error message: {ex.Message}\n\nDetails:\n\n{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Replaces the earlier selection instead of appending to it. It clears the selected-file
        /// snapshot and both grids' DataContext so that font results from an earlier pick are not
        /// shown against the new files.
        /// </summary>
        private void FileSelection(string[] files)
        {
            _SErrorImg.Visibility = Visibility.Hidden;
            fitems = new List<FileList>();
            _fileList = new List<string>();
            _fileList.AddRange(files);
            _fileList = _fileList
                .Distinct()
                .OrderBy(x => x).ToList();

            fileListBox.ItemsSource = null;
            selectedFileList.Clear();
            SelectedFileGrid.DataContext = null;
            fontSelectionGrid.DataContext = null;
            foreach (string l in _fileList)
            {
                fitems.Add(new FileList()
                {
                    FileName = l
                });
            }
            fileListBox.ItemsSource = fitems;
            // Setting the width to a value and then back to NaN makes the auto-sized
            // GridViewColumn measure again to fit the new file names.
            ColumnWidth.Width = 1; ColumnWidth.Width = double.NaN;
            // Applies select-all to the new rows when the header box is still checked.
            if (chkWspSelectAll.IsChecked == true)
                chkWspSelectAll_Checked(null, null);
            btnGetFonts.IsEnabled = true;
        }
        #endregion

        #region Select Folders Button
        //To select Full Folder
        private void SelectFolder_Click()
        {
            CommonOpenFileDialog fbd = new CommonOpenFileDialog
            {
                IsFolderPicker = true
            };
            // Closing the dialog without choosing a folder ends here and leaves the current list
            // unchanged.
            if (fbd.ShowDialog() != CommonFileDialogResult.Ok) return;
            try
            {
                var folderName = fbd.FileName;
                if (String.IsNullOrEmpty(folderName)) return;
                var filter = "*.txt,*.docx";
                // Searches every subfolder. Extensions are lowercased before the match, so
                // "Report.DOCX" becomes "*.docx" and is included. If one subfolder cannot be read,
                // GetFiles throws, the catch below handles it, and no files are loaded.
                var files = Directory.GetFiles(folderName, "*.*", SearchOption.AllDirectories)
                    .Where(s => filter.Split(',').Contains("*" + Path.GetExtension(s).ToLower())).ToArray();
                FileSelection(files);
            }
            catch (Exception ex) when (ex is SecurityException || ex is UnauthorizedAccessException)
            {
                ShowError(ex);
                MessageBox.Show($"Error message: {ex.Message}\n\nDetails:\n\n{ex.StackTrace}");
            }
        }
        #endregion

        #region GetFonts
        //Click The Fonts Button (Start)
        private void GetFonts_Click()
        {
            try
            {
                if (fontWorker?.IsBusy == true || conversionWorker?.IsBusy == true) return;
                // ClearStatus re-enables the Get Fonts button, and it is disabled again once a run
                // actually starts.
                ClearStatus();
                selectedFileList.Clear();
                foreach (FileList lstItem in fileListBox.SelectedItems)
                {
                    // Reading the length throws for a file that no longer exists; the catch shows it.
                    _ = new FileInfo(lstItem.FileName).Length;
                    selectedFileList.Add(lstItem.FileName);
                }

                if (selectedFileList.Count != 0)
                {

                    // Ticks every second on the UI thread. timer_Tick shows the time elapsed since
                    // startTime.
                    timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                    timer.Tick += timer_Tick;
                    timer.Start();
                    startTime = DateTime.Now;

                    _Status.Text = "In Progress";
                    _Sprocess.Text = "Getting Fonts...";
                    btnGetFonts.IsEnabled = false;
                    fontWorker = new BackgroundWorker
                    {
                        WorkerReportsProgress = true,
                        WorkerSupportsCancellation = true
                    };

                    fontWorker.DoWork += FontWorker_DoWork;
                    fontWorker.ProgressChanged += fontWorker_ProgressChanged;
                    fontWorker.RunWorkerCompleted += fontWorker_RunWorkerCompleted;
                    if (!fontWorker.IsBusy)
                    {
                        fontWorker.RunWorkerAsync();
                    }
                }
            }

            catch (Exception ex)
            {
                ShowError(ex);
            }
        }

        /// <summary>
        /// Runs on a worker thread. i is the 1-based file position and percent uses integer
        /// division: with 3 files the values are 33, 66 and 100. Progress is reported before each
        /// file, so the bar shows the file being worked on.
        /// </summary>
        private void FontWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                var i = 1;
                fModel = new FileModel { FileList = new List<FileDetail>() };

                foreach (var file in selectedFileList)
                {
                    var progress = i + " out of " + selectedFileList.Count;
                    var percent = (i * 100) / (selectedFileList.Count);

                    // A cancel request marks the result as cancelled, but the loop still steps
                    // through the remaining files without processing them.
                    if (!fontWorker.CancellationPending)
                    {
                        fontWorker.ReportProgress(percent, progress);
                        // The extension check ignores case. Both pickers only offer .txt and
                        // .docx, so every other file reaches the text branch.
                        if (file.ToUpper().EndsWith(".DOCX"))
                        {
                            fModel.FileList.Add(Methods.GetFontsFromDocx(file, ref _fontlist, i));

                        }
                        else
                        {
                            // A text file gets one placeholder font row: every Devanagari and
                            // Gujarati font as input choices and "No Need" as output.
                            // SetDefaultFont("") returns before it reads any settings.
                            fModel.FileList.Add(new FileDetail()
                            {
                                FileName = file,
                                Status = PackIconKind.FormatFont,
                                Message = "No Font Recognition Required",
                                No = i,
                                FontSelection = new List<FontSelection>
                                {
                                    new()
                                    {
                                        InputF = InputFont(""),
                                        OutputF = OutputFont(""),
                                        SelectedItem = SetDefaultFont(""),
                                        Select = true,
                                        Input = "",
                                        No = 1,
                                        File = "Select a font for the Text file"
                                    }
                                }
                            });
                            _fontlist = new List<string> { string.Empty };
                        }


                    }
                    else { e.Cancel = true; }
                    i++;
                }
            }
            catch (Exception ex)
            {
                // The exception is shown and swallowed here, so RunWorkerCompleted sees no Error
                // and binds whatever fModel holds at that point.
                MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// Runs on the UI thread. On success it binds the file grid to a new view model over fModel
        /// and enables Convert.
        /// </summary>
        protected void fontWorker_RunWorkerCompleted(object sender,
                                  RunWorkerCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                _SError.Text = "User Cancelled";
            }

            else if (e.Error != null)
            {
                _SErrorImg.Visibility = Visibility.Visible;
                _SError.Text = "An error has occured";
            }

            else
            {
                SelectedFileGrid.DataContext = new SelectedFileViewModel(fModel);
                if (SelectedFileGrid != null)
                {
                    // Selecting the first row raises SelectedFileGrid_SelectionChanged, which
                    // fills the font grid for that file.
                    SelectedFileGrid.SelectedIndex = 0;
                    SelectedFileGrid.Focus();
                }
                btnGetFonts.IsEnabled = false;
                btnConvert.IsEnabled = true;
                _Status.Text = "Completed";
                _SFile.Text = "";
                _Sprocess.Text = "";
                timer.Stop();
            }
        }

        /// <summary>
        /// Runs on the UI thread. UserState is the "i out of n" string that the worker passed
        /// along.
        /// </summary>
        protected void fontWorker_ProgressChanged(object sender,
                                               ProgressChangedEventArgs e)
        {
            _SFile.Text = e.UserState.ToString();
            _SProgress.Value = e.ProgressPercentage;
        }

        #endregion

        #region Conversion

        private void StartConversion_Click()
        {
            try
            {
                // One job at a time: both workers share fModel and Methods' single document.
                if (fontWorker?.IsBusy == true || conversionWorker?.IsBusy == true) return;
                ClearStatus();
                // _fileList holds every picked file, even unchecked ones. The files actually
                // converted come from fModel.FileList.
                if (_fileList.Count == 0)
                {
                    _SError.Text = "Select File/s First !!!";
                    return;
                }
                // A bound font grid is taken as the sign that fonts were recognised. FileSelection
                // clears its DataContext whenever a new set of files is picked.
                if (fontSelectionGrid.ItemsSource != null)
                {
                    timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                    timer.Tick += timer_Tick;
                    timer.Start();
                    startTime = DateTime.Now;
                    _Status.Text = "In Progress";
                    _Sprocess.Text = "Converting...";
                    conversionWorker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };

                    conversionWorker.DoWork += ConversionWorker_DoWork;
                    conversionWorker.ProgressChanged += ConversionWorker_ProgressChanged;
                    conversionWorker.RunWorkerCompleted += ConversionWorker_RunWorkerCompleted;
                    if (!conversionWorker.IsBusy)
                    {
                        conversionWorker.RunWorkerAsync();
                    }
                }
                else
                {
                    _SError.Text = "Recognize Fonts First !!!";
                }
            }
            catch (Exception ex)
            {
                ShowError(ex);
            }



        }

        /// <summary>
        /// Converts the files from the last font scan, whatever their check boxes show now. Each
        /// file is copied to "&lt;name&gt;_Converted&lt;ext&gt;" in its own folder and the copy is
        /// converted in place: C:\Docs\a.docx becomes C:\Docs\a_Converted.docx.
        /// </summary>
        private void ConversionWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            try
            {
                var i = 1;
                for (var x = 0; x < fModel.FileList.Count; x++)
                {
                    FileDetail fl = fModel.FileList[x];
                    var file = fl.FileName;
                    var progress = i + " out of " + selectedFileList.Count;
                    conversionWorker.ReportProgress(0, progress);

                    string convertedFile = Path.GetFileNameWithoutExtension(file) + "_Converted" + Path.GetExtension(file);
                    convertedFile = Path.Combine(Path.GetDirectoryName(file), convertedFile);
                    // File.Copy without overwrite throws if the target exists, so a copy left by
                    // an earlier run is deleted first.
                    if (File.Exists(convertedFile))
                    {
                        File.Delete(convertedFile);
                    }
                    File.Copy(file, convertedFile);
                    // The bar goes to 0, 11, 30 (for .docx only) and then 100 for each file, so it
                    // starts over for every file. Cancellation is checked after the copy, so a
                    // cancelled file still leaves an unconverted copy behind.
                    conversionWorker.ReportProgress(11, progress);
                    if (!conversionWorker.CancellationPending)
                    {
                        if (convertedFile.ToUpper().EndsWith(".DOCX"))
                        {
                            conversionWorker.ReportProgress(30, progress);
                            Methods.DocxConversion(convertedFile, ref fl);
                        }
                        else
                        {
                            Methods.TxtConversion(convertedFile, ref fl);
                        }
                        conversionWorker.ReportProgress(100, progress);
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                    i++;
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Conversion Error !!! \nContact the company with snapshots.");
            }
        }

        protected void ConversionWorker_ProgressChanged(object sender,
                                                              ProgressChangedEventArgs e)
        {
            _SProgress.Value = e.ProgressPercentage;
            _SFile.Text = e.UserState.ToString();
        }

        /// <summary>
        /// Does not look at e.Cancelled or e.Error and always reports Completed. Setting
        /// DataContext to null first forces the grid to bind again to a view model rebuilt from
        /// fModel after the conversion calls.
        /// </summary>
        protected void ConversionWorker_RunWorkerCompleted(object sender,
                                                                RunWorkerCompletedEventArgs e)
        {
            SelectedFileGrid.DataContext = null;
            SelectedFileGrid.DataContext = new SelectedFileViewModel(fModel);
            if (SelectedFileGrid != null)
            {
                SelectedFileGrid.SelectedIndex = 0;
                SelectedFileGrid.Focus();
            }
            _Status.Text = "Completed";
            _Sprocess.Text = "";
            timer.Stop();
        }
        #endregion

        /// <summary>
        /// Resets the status bar and elapsed time, re-enables Get Fonts, and stops any running
        /// timer. Both start methods call it before they begin.
        /// </summary>
        private void ClearStatus()
        {
            _SError.Text = "";
            _SErrorImg.Visibility = Visibility.Hidden;
            _SFile.Text = "";
            _Sprocess.Text = "";
            _SProgress.Value = 0;
            _Status.Text = "";
            _STime.Text = "00:00:00";
            btnGetFonts.IsEnabled = true;
            timer?.Stop();
        }



        /// <summary>
        /// A named font gives a one-item list. An empty name gives every distinct Devanagari or
        /// Gujarati font in groupDt, in sorted order.
        /// </summary>
        private ObservableCollection<string> InputFont(string font)
        {
            if (!string.IsNullOrEmpty(font)) return new ObservableCollection<string>(new List<string> { font });
            return new ObservableCollection<string>(ClsGeneral.groupDt.AsEnumerable()
                .Where(s => s.Field<string>("Type") == "Devanagari" || s.Field<string>("Type") == "Gujarati")
                .Select(s => s.Field<string>("Font")).Distinct().OrderBy(x => x).ToList());

        }

        /// <summary>
        /// The font's Type comes from the first groupDt row for it. For Devanagari or Gujarati, the
        /// choices are the distinct OutFont values in UnicodeMeta of that Type. Example: a Gujarati
        /// font lists every Gujarati OutFont. Any other Type, or no match, gives "No Map
        /// Available".
        /// </summary>
        private ObservableCollection<string> OutputFont(string font)
        {
            if (string.IsNullOrEmpty(font))
                return new ObservableCollection<string>(new List<string> { "No Need" });
            List<string> fonts = new();
            var group = ClsGeneral.groupDt.AsEnumerable().Where(s => s.Field<string>("Font") == font)
                .Select(s => s.Field<string>("Type")).FirstOrDefault();
            if (group == "Devanagari" || group == "Gujarati")
                fonts = ClsGeneral.UnicodeMeta.AsEnumerable().Where(s => s.Field<string>("Type") == group).Select(s => s.Field<string>("OutFont")).Distinct().ToList();

            if (fonts.Count == 0)
                fonts.Add("No Map Available");
            return new ObservableCollection<string>(fonts);

        }

        /// <summary>
        /// An empty font returns "No Need" before any setting is read. Otherwise the result is the
        /// saved default for the font's Type (DevD or GujD), or "No Map Available" when there is
        /// none. UsrAccess.Garbage is also overwritten with the saved Garbage setting.
        /// </summary>
        private string SetDefaultFont(string font)
        {
            var setFont = "";
            try
            {
                if (string.IsNullOrEmpty(font)) return "No Need";

                var group = ClsGeneral.groupDt.AsEnumerable().Where(s => s.Field<string>("Font") == font)
                    .Select(s => s.Field<string>("Type")).FirstOrDefault();
                if (group == "Devanagari")
                    setFont = Properties.Settings.Default.DevD;
                else if (group == "Gujarati")
                    setFont = Properties.Settings.Default.GujD;
                UsrAccess.Garbage = Properties.Settings.Default.Garbage;

                if (string.IsNullOrEmpty(setFont))
                    return "No Map Available";
            }
            catch (Exception e)
            {
                // On an exception the method returns an empty string, since setFont has not been
                // set.
                _SError.Text = e.Message;
            }

            return setFont;
        }

        /// <summary>
        /// Elapsed time is shown as hh:mm:ss with a day count in front when it is over a day.
        /// Example: 65 seconds shows "00:01:05", and 1 day 2 h 3 min 4 s shows "1.02:03:04".
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            var span = DateTime.Now - startTime;

            var durationString = "";
            if (span.Days > 0)
                durationString += span.Days + ".";

            durationString += $"{span.Hours:00}" + ":" + $"{span.Minutes:00}" + ":" + $"{span.Seconds:00}";

            _STime.Text = durationString;
        }

        /// <summary>
        /// Shows the whole exception text, stack trace included, in the status bar.
        /// </summary>
        private void ShowError(Exception error)
        {
            _SErrorImg.Visibility = Visibility.Visible;
            _SError.Text = error.ToString();
        }

        /// <summary>
        /// SelectedIndex is -1 while the grid's source is being reset, so that case is skipped. The
        /// index is used directly on fModel.FileList, which assumes the grid lists files in the
        /// same order.
        /// </summary>
        private void SelectedFileGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedFileGrid.SelectedIndex != -1)
                fontSelectionGrid.DataContext = new MainWindowViewModel(fModel.FileList[SelectedFileGrid.SelectedIndex].FontSelection);

        }

        #region Text Panel

        /// <summary>
        /// The first groupDt row for the chosen font gives its Group, which is the name of its
        /// mapping table in mapDs, and its Type. A font with no row stops here and leaves the
        /// output box unchanged.
        /// </summary>
        private void Convert_From_Textbox(object sender, RoutedEventArgs e)
        {
            if (LegacyCombo.SelectedItem == null) return;

            var group = ClsGeneral.groupDt.AsEnumerable().Where(g => g["Font"].ToString() == LegacyCombo.SelectedItem.ToString())
                .Select(g => g["Group"].ToString()).FirstOrDefault();

            if (group == null) return;

            var type = ClsGeneral.groupDt.AsEnumerable().Where(g => g["Font"].ToString() == LegacyCombo.SelectedItem.ToString())
                .Select(g => g["Type"].ToString()).FirstOrDefault()??"Devanagari";


            // Each mapping row pairs a Legacy string with its Unicode text. When a charDt row has
            // that Unicode text as CharIn, its CharOut is used in its place.
            var mapping = ClsGeneral.mapDs.Tables[group].AsEnumerable().Select(p => new KeyValuePair<string, string>(p["Legacy"].ToString(), ClsGeneral.charDt.AsEnumerable().Where(x => p["Unicode"].ToString() == x["CharIn"].ToString()).Select(x => x["CharOut"].ToString()).FirstOrDefault() ?? p["Unicode"].ToString())).ToList();

            UnicodeTextBox.Text = LegacyTextBox.Text;

            // Replacements run in table row order, and each one works on the output of the ones
            // before. Example: rows "a"→"X" and then "X"→"Y" turn "a" into "Y".
            foreach (var m in mapping)
            {
                // Empty keys are skipped because string.Replace throws on an empty search string.
                if (m.Key != "")
                    UnicodeTextBox.Text = UnicodeTextBox.Text.Replace(m.Key, m.Value);
            }

            // Rules of the font's Type with Garbage false always apply. Rules with Garbage true
            // apply only while UsrAccess.Garbage is true. Convert.ToBoolean throws on any Garbage
            // text other than "True" or "False".
            var regexResult = ClsGeneral.regexDt.AsEnumerable().Where(p =>
                p["Type"].ToString() == type && (!Convert.ToBoolean(p["Garbage"].ToString()) ||
                                                  Convert.ToBoolean(p["Garbage"].ToString()) == UsrAccess.Garbage))
                .Select(p => new KeyValuePair<string, string>(p["Find"].ToString(), p["Replace"].ToString())).ToList();

            foreach (var a in regexResult)
            {
                // Blank Find rows are skipped, as in Methods.ApplyCleanupRules.
                if (a.Key != "") UnicodeTextBox.Text = Regex.Replace(UnicodeTextBox.Text, a.Key, a.Value);
            }
        }

        /// <summary>
        /// With RunTime checked, every edit converts again. FindText chooses between trying every
        /// group and using the single chosen font.
        /// </summary>
        private void LegacyTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (RunTime.IsChecked == true)
            {
                if (FindText.IsChecked == true)
                {
                    Convert_AllFont(null, null);
                }
                else
                    Convert_From_Textbox(null, null);
            }
        }

        

        /// <summary>
        /// Converts the same text once per mapping group, so the user can see which legacy font the
        /// text was written in. Index 1 is Devanagari, index 2 is Gujarati, and any other index
        /// leaves type empty.
        /// </summary>
        private void Convert_AllFont(object sender, RoutedEventArgs e)
        {
            List<MultipleFonts> mfList = new();
            var type = "";
            switch (ConvertAllFonts.SelectedIndex)
            {
                case 1:
                    type = "Devanagari";
                    break;
                case 2:
                    type = "Gujarati";
                    break;
            }
            // Each group is a table name in mapDs. With "All" (index 0) type stays "", and that
            // matches every row.
            var groups = ClsGeneral.groupDt.AsEnumerable().Where(x => x != null && (x["Type"].ToString() == type || type == "")).Select(x => x["Group"].ToString()).Distinct().OrderBy(x => x).ToList();

            var index = 1;
            foreach (var group in groups)
            {
                var mapping = ClsGeneral.mapDs.Tables[group].AsEnumerable().Select(
                    p => new KeyValuePair<string, string>(p["Legacy"].ToString(), ClsGeneral.charDt.AsEnumerable().Where(x => p["Unicode"].ToString() == x["CharIn"].ToString()).Select(x => x["CharOut"].ToString()).FirstOrDefault() ?? p["Unicode"].ToString())).ToList();
                var outText = LegacyTextBox.Text;
                foreach (var m in mapping)
                {
                    outText = outText.Replace(m.Key, m.Value);
                }
                // With type empty, the rules of every Type are applied to each group's output,
                // using the same Garbage rule as the single-font path.
                var regexResult = ClsGeneral.regexDt.AsEnumerable().Where(p =>
                        (p["Type"].ToString() == type || type == "") && (!Convert.ToBoolean(p["Garbage"].ToString()) || Convert.ToBoolean(p["Garbage"].ToString()) == UsrAccess.Garbage))
                    .Select(p => new KeyValuePair<string, string>(p["Find"].ToString(), p["Replace"].ToString())).ToList();
                foreach (var a in regexResult)
                {
                    if (a.Key != "") outText = Regex.Replace(outText, a.Key, a.Value);
                }
                // The fonts of the group are shown as the choices for that row.
                var fontsInGroup = ClsGeneral.groupDt.AsEnumerable().Where(x => x != null && x["Group"].ToString() == group).Select(x => x["Font"].ToString()).Distinct().OrderBy(x => x).ToList();

                // Numbers the rows from 1 in group-name order. Each row holds its group, the
                // converted text and the fonts that group covers.
                mfList.Add(new MultipleFonts() { Index = index++, Group = group, Text = outText, Fonts = fontsInGroup });
            }

            AllFontsGrid.ItemsSource = mfList;
        }


        /// <summary>
        /// Swaps the single-font picker and output box for the grid of per-group results, and back
        /// again when unchecked.
        /// </summary>
        private void FindText_Click(object sender, RoutedEventArgs e)
        {
            if (FindText.IsChecked == true)
            {
                LegacyCombo.Visibility = Visibility.Collapsed;
                UnicodeTextDockPanel.Visibility = Visibility.Collapsed;
                MultipleConvertPanel.Visibility = Visibility.Visible;
            }
            else
            {
                LegacyCombo.Visibility = Visibility.Visible;
                UnicodeTextDockPanel.Visibility = Visibility.Visible;
                MultipleConvertPanel.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        /// <summary>
        /// Shared tables filled by LoadMapping. The empty DataTables created here are replaced by
        /// the parsed ones, while mapDs is filled in place.
        /// </summary>
        public class ClsGeneral
        {
            public static DataSet mapDs = new();
            public static DataTable groupDt = new();
            public static DataTable regexDt = new();
            public static DataTable charDt = new();
            public static DataTable UnicodeMeta = new();
        }

        /// <summary>
        /// Each setter raises PropertyChanged only when its value actually changes. The constructor
        /// goes through the setters, so a non-default value raises the event once.
        /// </summary>
        public class CheckBoxListViewItem : INotifyPropertyChanged
        {
            bool isChecked;
            public bool IsChecked
            {
                set
                {
                    if (isChecked == value) return;
                    isChecked = value;
                    RaisePropertyChanged("IsChecked");
                }
                get => isChecked;
            }

            string text;
            public string Text
            {
                get => text;
                set
                {
                    if (text == value) return;
                    text = value;
                    RaisePropertyChanged("Text");
                }
            }

            public CheckBoxListViewItem(string t, bool c)
            {
                Text = t;
                IsChecked = c;
            }

            public event PropertyChangedEventHandler PropertyChanged;
            void RaisePropertyChanged(string propName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
            }
        }



    }
}
