using System.Collections.Generic;
using MaterialDesignThemes.Wpf;

namespace Unicode_Converter.Model
{
    /// <summary>
    /// One file with its status and one font row per font per area.
    /// </summary>
    public class FileDetail
    {
        public string FileName { get; set; }
        public int No { get; set; }
        public PackIconKind Status { get; set; }
        public string Message { get; set; }
        public List<FontSelection> FontSelection { get; set; }
    }
}
