using System.Collections.Generic;

namespace Unicode_Converter.Model
{
    /// <summary>
    /// A row of Find Font: the text converted with one font group, and the fonts of that group.
    /// </summary>
    public class MultipleFonts
    {
        public int Index { get; set; }
        public string Group { get; set; }
        public string Text { get; set; }
        public List<string> Fonts { get; set; }
    }
}
