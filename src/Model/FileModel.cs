using System.Collections.Generic;

namespace Unicode_Converter.Model
{
    /// <summary>
    /// The files recognized by Get Fonts, in the order of the file grid.
    /// </summary>
    public class FileModel
    {
        public List<FileDetail> FileList { get; set; }
    }
}
