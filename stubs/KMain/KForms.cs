// Stand-in for the maker's KMain toolkit (forms and dialogs): plain Windows Forms classes
// with only the members the FC-10ETH Manager uses.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace KMain
{
    public static class KStyle
    {
        public enum K_STYLES { TELVILOR_DARK_BLUE }
        public enum K_CATEGORY { FORM }

        public static string K_PORGRAM_NAME = "";
        public static string K_PORGRAM_VERSION = "";
        public static string K_PORGRAM_RELEASE_DATE = "";

        public static K_STYLES Style;
        public static K_CATEGORY Category;

        public static void SetStyle(K_STYLES style, K_CATEGORY category)
        {
            Style = style;
            Category = category;
        }
    }

    public class KForm : Form
    {
        public bool Resizable
        {
            get { return FormBorderStyle == FormBorderStyle.Sizable; }
            set { FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle; }
        }

        public bool ShowMaximize
        {
            get { return MaximizeBox; }
            set { MaximizeBox = value; }
        }
    }

    public class KDialog : Form
    {
        public KDialog()
        {
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            BackColor = Color.White;
        }

        protected Label AddLabel(string text, int y, bool bold)
        {
            Label label = new Label { Text = text, AutoSize = true, Location = new Point(20, y) };
            if (bold)
                label.Font = new Font(Font, FontStyle.Bold);
            Controls.Add(label);
            return label;
        }

        protected Button AddButton(string text, DialogResult result, int x, int y)
        {
            Button button = new Button { Text = text, DialogResult = result, Location = new Point(x, y), Size = new Size(76, 24) };
            Controls.Add(button);
            return button;
        }
    }

    /// <summary>Shows the program's name and version for a moment, then closes itself.</summary>
    public class SplashScreen : KDialog
    {
        public bool CloseOnFinish { get; set; }
        public bool FadeOnOpen { get; set; }

        private readonly Timer timer = new Timer { Interval = 1500 };

        public SplashScreen()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(360, 120);
            AddLabel(KStyle.K_PORGRAM_NAME, 35, true);
            AddLabel("Version " + KStyle.K_PORGRAM_VERSION, 65, false);
            timer.Tick += (s, e) =>
            {
                timer.Stop();
                if (CloseOnFinish)
                    Close();
            };
        }

        public void ShowKDialog()
        {
            if (FadeOnOpen)
                Opacity = 0.95;
            timer.Start();
            ShowDialog();
        }
    }

    public class ConfirmDialog : KDialog
    {
        public enum DIALOG_ICON { INFO, ERROR, QUESTION }

        public DIALOG_ICON Dialog_icon { get; set; }

        private readonly Label lblMessage;
        private readonly Button btnCancel;
        private readonly PictureBox picIcon = new PictureBox { Location = new Point(20, 20), Size = new Size(32, 32) };

        public ConfirmDialog()
        {
            ClientSize = new Size(340, 140);
            lblMessage = AddLabel("", 20, false);
            lblMessage.Location = new Point(64, 20);
            AddButton("OK", DialogResult.OK, 250, 104);
            btnCancel = AddButton("Cancel", DialogResult.Cancel, 168, 104);
            Controls.Add(picIcon);
            Load += (s, e) =>
            {
                Icon icon = Dialog_icon == DIALOG_ICON.ERROR ? SystemIcons.Error
                    : Dialog_icon == DIALOG_ICON.QUESTION ? SystemIcons.Question : SystemIcons.Information;
                picIcon.Image = icon.ToBitmap();
            };
        }

        public void showCancelButton(bool show)
        {
            btnCancel.Visible = show;
        }

        public void setText(string title, string message)
        {
            Text = title;
            lblMessage.Text = message;
        }
    }

    /// <summary>Shows the name, version and release date that KStyle holds.</summary>
    public class About : KDialog
    {
        public About()
        {
            Text = "About";
            ClientSize = new Size(340, 150);
            AddLabel(KStyle.K_PORGRAM_NAME, 20, true);
            AddLabel("Version: " + KStyle.K_PORGRAM_VERSION, 50, false);
            AddLabel("Release date: " + KStyle.K_PORGRAM_RELEASE_DATE, 75, false);
            AcceptButton = AddButton("OK", DialogResult.OK, 250, 114);
        }
    }
}
