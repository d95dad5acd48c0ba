using System.Collections.Generic;
using Unicode_Converter.Model;

namespace Unicode_Converter.ViewModels
{
    /// <summary>
    /// DataContext of the font grid: the font rows of the selected file.
    /// </summary>
    public class MainWindowViewModel
    {
        public MainWindowViewModel(List<FontSelection> fontSelection)
        {
            FontSelection = fontSelection;
        }

        public List<FontSelection> FontSelection { get; }
    }
}
