// Stand-in for the WindowsAPICodePack-Shell package (not served here): CommonOpenFileDialog hands
// the work on to Microsoft.Win32.OpenFileDialog, or to FolderBrowserDialog when picking a folder.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok,
        Cancel
    }

    public class CommonFileDialogFilter
    {
        public CommonFileDialogFilter(string displayName, string extensionList)
        {
            DisplayName = displayName;
            Extensions = extensionList.Split(',').Select(x => "*" + x.Trim()).ToList();
        }

        public string DisplayName { get; }
        public List<string> Extensions { get; }
    }

    public class CommonOpenFileDialog
    {
        public bool IsFolderPicker { get; set; }
        /// <summary>
        /// AddToMostRecentlyUsedList, AllowNonFileSystemItems and ShowPlacesList are never read by
        /// this stub, while the Windows API Code Pack dialog applies them to the shell dialog it
        /// shows.
        /// </summary>
        public bool AddToMostRecentlyUsedList { get; set; }
        public bool AllowNonFileSystemItems { get; set; }
        public bool EnsureFileExists { get; set; }
        public bool EnsurePathExists { get; set; }
        public bool EnsureReadOnly { get; set; }
        public bool EnsureValidNames { get; set; }
        public bool ShowPlacesList { get; set; }
        public bool Multiselect { get; set; }
        public List<CommonFileDialogFilter> Filters { get; } = new List<CommonFileDialogFilter>();
        public string FileName => FileNames.FirstOrDefault();
        public IEnumerable<string> FileNames { get; private set; } = new string[0];

        public CommonFileDialogResult ShowDialog()
        {
            if (IsFolderPicker)
            {
                using (var folder = new FolderBrowserDialog())
                {
                    if (folder.ShowDialog() != DialogResult.OK) return CommonFileDialogResult.Cancel;
                    FileNames = new[] { folder.SelectedPath };
                    return CommonFileDialogResult.Ok;
                }
            }

            var files = new Microsoft.Win32.OpenFileDialog
            {
                Multiselect = Multiselect,
                CheckFileExists = EnsureFileExists,
                CheckPathExists = EnsurePathExists,
                ReadOnlyChecked = EnsureReadOnly,
                ValidateNames = EnsureValidNames,
                AddExtension = false,
                Filter = string.Join("|", Filters.Select(f => f.DisplayName + "|" + string.Join(";", f.Extensions)))
            };
            if (files.ShowDialog() != true) return CommonFileDialogResult.Cancel;
            FileNames = files.FileNames;
            return CommonFileDialogResult.Ok;
        }
    }
}
