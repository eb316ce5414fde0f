/*
 * Stores the colors and fonts for an item's title and author text, and tracks whether any of them
 * changed. Each setter raises IsDirty, and the constructor clears the flag at the end so fresh
 * defaults read as unchanged. The XML serializer skips the Color properties and writes string
 * twins under the original element names. Clone copies the fonts deeply, so a copy can be edited
 * without touching the original.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace PCLib
{
    [Serializable]
    public class PresentationItemOptions:ICloneable
    {
        private Color authorColor;
        private Color titleColor;
        private Color titleVisitedColor;
        private Color titleHoverColor;
        private FontDefinition titleFont;
        private FontDefinition authorFont;
        private bool isDirty;

        public PresentationItemOptions()
        {
            AuthorColor = Color.Gray;
            TitleColor = Color.Black;
            TitleHoverColor = Color.Gold;
            TitleVisitedColor = Color.DimGray;
            TitleFont = new FontDefinition("Tahoma", 18) { Bold = true };
            AuthorFont = new FontDefinition("Tahoma", 14);
            // Must stay after the setters above, because each of them marks the object dirty; if
            // it moved earlier, new options would report a change.
            IsDirty = false;
        }

        /// <summary>
        /// The setter is internal so that PresentationItem can clear this flag when its own flag is
        /// cleared.
        /// </summary>
        [XmlIgnore]
        public bool IsDirty
        {
            get { return isDirty; }
            internal set { isDirty = value; }
        }

        [XmlIgnore]
        public Color AuthorColor
        {
            get { return authorColor; }
            set 
            { 
                authorColor = value;
                IsDirty = true;
            }
        }

        [XmlIgnore]
        public Color TitleColor
        {
            get { return titleColor; }
            set
            {
                titleColor = value;
                IsDirty = true;
            }

        }

        [XmlIgnore]
        public Color TitleVisitedColor
        {
            get { return titleVisitedColor; }
            set
            {
                titleVisitedColor = value;
                IsDirty = true;
            }
        }

        [XmlIgnore]
        public Color TitleHoverColor
        {
            get { return titleHoverColor; }
            set
            {
                titleHoverColor = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// The serializer cannot write a Color, so the TitleVisitedColor element holds
        /// ColorTranslator's HTML text instead. Reading it back runs FromHtml and then the Color
        /// setter. The other three *Html properties work the same way.
        /// </summary>
        [XmlElement("TitleVisitedColor")]
        public string TitleVisitedColorHtml
        {
            get
            {
                return System.Drawing.ColorTranslator.ToHtml(this.TitleVisitedColor);
            }
            set
            {
                this.TitleVisitedColor = System.Drawing.ColorTranslator.FromHtml(value);
                IsDirty = true;
            }
        }

        [XmlElement("TitleColor")]
        public string TitleColorHtml
        {
            get {
                return System.Drawing.ColorTranslator.ToHtml(this.TitleColor);
            }
            set
            {
                this.TitleColor = System.Drawing.ColorTranslator.FromHtml(value);
                IsDirty = true;
            }
        }

        [XmlElement("TitleHoverColor")]
        public string TitleHoverColorHtml
        {
            get {
                return System.Drawing.ColorTranslator.ToHtml(this.TitleHoverColor);
            }
            set
            {
                this.TitleHoverColor = System.Drawing.ColorTranslator.FromHtml(value);
                IsDirty = true;
            }
        }

        [XmlElement("AuthorColor")]
        public string AuthorColorHtml
        {
            get
            {
                return System.Drawing.ColorTranslator.ToHtml(this.AuthorColor);
            }
            set
            {
                this.AuthorColor = System.Drawing.ColorTranslator.FromHtml(value);
                IsDirty = true;
            }
        }

        /// <summary>
        /// Assigning a new font object marks the options dirty, but changing Bold or the size on
        /// the existing FontDefinition does not, because that class has no dirty flag.
        /// </summary>
        public FontDefinition TitleFont
        {
            get { return titleFont; }
            set 
            { 
                titleFont = value;
                IsDirty = true;
            }
        }

        public FontDefinition AuthorFont
        {
            get { return authorFont; }
            set 
            { 
                authorFont = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// The memberwise copy still shares the two font objects, so each is replaced with its own
        /// clone. Those assignments go through the font setters, so the returned copy always
        /// reports IsDirty as true.
        /// </summary>
        public object Clone()
        {
            PresentationItemOptions ret = (PresentationItemOptions)this.MemberwiseClone();
            ret.AuthorFont = (FontDefinition)this.AuthorFont.Clone();
            ret.TitleFont = (FontDefinition)this.TitleFont.Clone();

            return ret;
        }

    }
}
