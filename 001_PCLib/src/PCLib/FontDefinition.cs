/*
 * Holds a font's family, size and bold, italic and underline flags as plain settings that the
 * option classes store, clone and serialize. It carries no drawing resource, so code that draws
 * builds a real Font from these values, as fTimer does.
 */
using System;

namespace PCLib
{
    /// <summary>
    /// This is used to specify the fonts that are generically used to build the forms.
    /// </summary>
    [Serializable]
    public class FontDefinition:ICloneable
    {
        private string fontFamily;
        private double fontSize;
        private bool bold;
        private bool italic;
        private bool underline;

        /// <summary>
        /// Defaults to Segoe UI at size 12. The other constructors chain back here first and then
        /// overwrite the family and the size in turn.
        /// </summary>
        public FontDefinition()
        {
            this.FontFamily = "Segoe UI";
            this.FontSize = 12;
        }

        public FontDefinition(string family)
            :this()
        {
            this.FontFamily = family;
        }

        public FontDefinition(string family, double size) : this(family)
        {
            this.FontSize = size;
        }

        public string FontFamily
        {
            get { return fontFamily; }
            set { fontFamily = value; }
        }

        public double FontSize
        {
            get { return fontSize; }
            set { fontSize = value; }
        }

        public bool Bold
        {
            get { return bold; }
            set { bold = value; }
        }

        public bool Italic
        {
            get { return italic; }
            set { italic = value; }
        }

        public bool Underline
        {
            get { return underline; }
            set { underline = value; }
        }

        /// <summary>
        /// A memberwise copy is complete here, because every field is a value type or a string.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
