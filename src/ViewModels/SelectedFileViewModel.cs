/*
 * Gives the file grid the list that the FileModel's FileList returns at construction; the property
 * is read once and never replaced.
 */
using System.Collections.Generic;
using Unicode_Converter.Model;

namespace Unicode_Converter.ViewModels
{
    /// <summary>
    /// DataContext of the file grid.
    /// </summary>
    public class SelectedFileViewModel
    {
        public SelectedFileViewModel(FileModel model)
        {
            FileList = model.FileList;
        }

        public List<FileDetail> FileList { get; }
    }
}
