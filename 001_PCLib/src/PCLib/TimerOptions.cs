/*
 * Settings for a countdown window: colors, font, opacity, screen position, whether the window is
 * shown, and the start value as minutes:seconds text. Every setter raises IsDirty, and unlike
 * PresentationItemOptions the constructor leaves the flag raised, so a new instance reads as
 * changed until its owner clears it. Colors reach the XML through string twins, and Clone copies
 * the font separately.
 */
using System;
using System.Drawing;
using System.Xml.Serialization;

namespace PCLib
{
    [Serializable]
    public class TimerOptions : ICloneable
    {
        private Color backColor;
        private FontDefinition font;
        private double opacity;
        private bool enabled;
        private ContentAlignment timerPosition;
        private string value;
        private bool isDirty;
        private Color foreColor;

        public TimerOptions()
        {
            BackColor = Color.Black;
            ForeColor = Color.WhiteSmoke;
            Opacity = 0.6;
            Font = new PCLib.FontDefinition();
            Enabled = true;
            TimerPosition = ContentAlignment.TopRight;
            Value = "10:00";
            IsDirty = true;
        }

        [XmlIgnore]
        public bool IsDirty
        {
            get { return isDirty; }
            internal set { isDirty = value; }
        }

        //These are colors and need to be handled in the XML, so we translate to html colors.
        [XmlIgnore]
        public Color BackColor
        {
            get { return backColor; }
            set 
            { 
                backColor = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Written under the element name BackColor. Reading it back goes through FromHtml and the
        /// Color setter; ForeColorHtml does the same for ForeColor.
        /// </summary>
        [XmlElement("BackColor")]
        public string BackColorHtml
        {
            get
            {
                return System.Drawing.ColorTranslator.ToHtml(this.BackColor);
            }
            set
            {
                this.BackColor = System.Drawing.ColorTranslator.FromHtml(value);
                IsDirty = true;
            }
        }

        [XmlIgnore]
        public Color ForeColor
        {
            get { return foreColor; }
            set
            {
                foreColor = value;
                IsDirty = true;
            }
        }

        [XmlElement("ForeColor")]
        public string ForeColorHtml
        {
            get
            {
                return System.Drawing.ColorTranslator.ToHtml(this.ForeColor);
            }
            set
            {
                this.ForeColor = System.Drawing.ColorTranslator.FromHtml(value);
                IsDirty = true;
            }
        }

        public FontDefinition Font
        {
            get { return font; }
            set
            {
                font = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// Passed straight to the window's Form.Opacity, where 0 is invisible and 1 is opaque.
        /// </summary>
        public double Opacity
        {
            get { return opacity; }
            set 
            { 
                opacity = value;
                IsDirty = true;
            }
        }

        public bool Enabled
        {
            get { return enabled; }
            set 
            { 
                enabled = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// StartPresentation handles eight alignments explicitly. TopLeft reaches the top-left
        /// corner through its default branch.
        /// </summary>
        public ContentAlignment TimerPosition
        {
            get { return timerPosition; }
            set 
            { 
                timerPosition = value;
                IsDirty = true;
            }
        }

        /// <summary>
        /// The countdown's start value as minutes:seconds text. fTimer parses it and shows it
        /// unchanged until the first tick.
        /// </summary>
        public string Value
        {
            get { return value; }
            set { 
                this.value = value;
                IsDirty = true;
            }
        }


        /// <summary>
        /// Colors and flags are copied by the memberwise clone, and the font is replaced with its
        /// own clone. That assignment goes through the Font setter, so the copy reads dirty.
        /// </summary>
        public object Clone()
        {
            TimerOptions ret = (TimerOptions)this.MemberwiseClone();
            ret.Font = (FontDefinition)this.Font.Clone();

            return ret;
        }

    }
}
