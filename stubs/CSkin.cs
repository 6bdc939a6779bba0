// Stand-in for the CSkin control library (CCWin.*): plain WinForms controls with the members that
// FeedBackForm and NodeMoveHelpControl use; the skin settings are kept as plain properties.
using System.Drawing;
using System.Windows.Forms;
using CCWin.SkinClass;

namespace CCWin.SkinClass
{
    public enum ControlState
    {
        Normal
    }

    public enum RoundStyle
    {
        None,
        All
    }
}

namespace CCWin
{
    public class CCSkinMain : Form
    {
        public Image CloseDownBack { get; set; }
        public Image CloseMouseBack { get; set; }
        public Image CloseNormlBack { get; set; }
        public RoundStyle RoundStyle { get; set; }
        public bool ShowBorder { get; set; }
        public bool ShowDrawIcon { get; set; }
    }
}

namespace CCWin.SkinControl
{
    /// <summary>
    /// A text box with a watermark text for when it is empty.
    /// </summary>
    public class WaterTextBox : TextBox
    {
        /// <summary>
        /// In this stub the watermark text and colour are only stored and never drawn, whereas the
        /// CSkin WaterTextBox paints WaterText in WaterColor while the box is empty.
        /// </summary>
        public string WaterText { get; set; }
        public Color WaterColor { get; set; }
    }

    /// <summary>
    /// A panel around a WaterTextBox (SkinTxt, docked to fill); the text box settings and Text are
    /// those of SkinTxt. The panel repaints when the text changes.
    /// </summary>
    public class SkinTextBox : Panel
    {
        private readonly WaterTextBox skinTxt = new WaterTextBox();

        public SkinTextBox()
        {
            skinTxt.Dock = DockStyle.Fill;
            skinTxt.TextChanged += (sender, e) =>
            {
                OnTextChanged(e);
                Invalidate();
            };
            Controls.Add(skinTxt);
        }

        public WaterTextBox SkinTxt
        {
            get { return skinTxt; }
        }

        public override string Text
        {
            get { return skinTxt.Text; }
            set { skinTxt.Text = value; }
        }

        public string[] Lines
        {
            get { return skinTxt.Lines; }
            set { skinTxt.Lines = value; }
        }

        public bool Multiline
        {
            get { return skinTxt.Multiline; }
            set { skinTxt.Multiline = value; }
        }

        public bool ReadOnly
        {
            get { return skinTxt.ReadOnly; }
            set { skinTxt.ReadOnly = value; }
        }

        public ScrollBars ScrollBars
        {
            get { return skinTxt.ScrollBars; }
            set { skinTxt.ScrollBars = value; }
        }

        public HorizontalAlignment TextAlign
        {
            get { return skinTxt.TextAlign; }
            set { skinTxt.TextAlign = value; }
        }

        public bool WordWrap
        {
            get { return skinTxt.WordWrap; }
            set { skinTxt.WordWrap = value; }
        }

        public int MaxLength
        {
            get { return skinTxt.MaxLength; }
            set { skinTxt.MaxLength = value; }
        }

        public string WaterText
        {
            get { return skinTxt.WaterText; }
            set { skinTxt.WaterText = value; }
        }

        public Color WaterColor
        {
            get { return skinTxt.WaterColor; }
            set { skinTxt.WaterColor = value; }
        }

        public char IsPasswordChat
        {
            get { return skinTxt.PasswordChar; }
            set { skinTxt.PasswordChar = value; }
        }

        public bool IsSystemPasswordChar
        {
            get { return skinTxt.UseSystemPasswordChar; }
            set { skinTxt.UseSystemPasswordChar = value; }
        }

        public Image DownBack { get; set; }
        public Image Icon { get; set; }
        public bool IconIsButton { get; set; }
        public ControlState IconMouseState { get; set; }
        public Image MouseBack { get; set; }
        public ControlState MouseState { get; set; }
        public Image NormlBack { get; set; }
    }

    public class SkinButton : Button
    {
        // The button's face shows its base colour.
        public Color BaseColor { get { return BackColor; } set { BackColor = value; } }
        public Color BorderColor { get; set; }
        public ControlState ControlState { get; set; }
        public Image DownBack { get; set; }
        public Color DownBaseColor { get; set; }
        public bool FadeGlow { get; set; }
        public Color GlowColor { get; set; }
        public Color InnerBorderColor { get; set; }
        public bool IsDrawBorder { get; set; }
        public bool IsDrawGlass { get; set; }
        public Image MouseBack { get; set; }
        public Image NormlBack { get; set; }
        /// <summary>
        /// Radius and RoundStyle are only stored here, so the button keeps square corners, unlike
        /// CSkin's SkinButton, which draws rounded corners from them.
        /// </summary>
        public int Radius { get; set; }
        public RoundStyle RoundStyle { get; set; }
    }

    public class SkinPictureBox : PictureBox
    {
    }
}
