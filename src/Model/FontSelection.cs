using System.Collections.ObjectModel;

namespace Unicode_Converter.Model
{
    /// <summary>
    /// A font found in one area of a file (File), with its input choices and the chosen output
    /// font (SelectedItem).
    /// </summary>
    public class FontSelection
    {
        public int No { get; set; }
        public string File { get; set; }
        public bool Select { get; set; }
        public string Input { get; set; }
        public ObservableCollection<string> InputF { get; set; }
        public ObservableCollection<string> OutputF { get; set; }
        public string SelectedItem { get; set; }
    }
}
