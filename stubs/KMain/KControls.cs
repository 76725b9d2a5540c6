// Stand-in for the maker's KMain toolkit (controls): plain Windows Forms controls
// with only the members the FC-10ETH Manager uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace KMain.KControls
{
    public class KMenuStrip : MenuStrip
    {
    }

    /// <summary>A clickable button that draws its image and its text.</summary>
    public class KButton : Button
    {
        public string ButtonText { get { return Text; } set { Text = value; Invalidate(); } }
        public bool ButtonEnabled { get { return Enabled; } set { Enabled = value; } }
        public Color ActualColor { get; set; }
        public Color ButtonBorderColor { get; set; }
        public Image DisabledImage { get; set; }
        public bool DrawImage { get; set; }
        public int FontSize { get; set; }
        public Point ImagePosition { get; set; }
        public Image OverImage { get; set; }
        public bool Seleceted { get; set; }
        public Image SelecetedImage { get; set; }
        public bool SelectOnClick { get; set; }
        public StringAlignment TextHorizontalAnlignment { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            Color back = Enabled ? (ActualColor.IsEmpty ? Color.Gray : ActualColor) : Color.LightGray;
            e.Graphics.Clear(back);
            using (Pen border = new Pen(ButtonBorderColor.IsEmpty ? Color.DimGray : ButtonBorderColor))
                e.Graphics.DrawRectangle(border, 0, 0, Width - 1, Height - 1);
            if (DrawImage && Image != null)
                e.Graphics.DrawImage(Image, ImagePosition);
            using (Font font = new Font(Font.FontFamily, FontSize > 0 ? FontSize : 9))
            using (StringFormat format = new StringFormat { Alignment = TextHorizontalAnlignment, LineAlignment = StringAlignment.Center })
            using (Brush brush = new SolidBrush(Enabled ? Color.White : Color.DarkGray))
                e.Graphics.DrawString(Text, font, brush, ClientRectangle, format);
        }
    }

    /// <summary>Draws a line across its area.</summary>
    public class KLine : Control
    {
        public enum DrawDirection { Horizontal, Vertical }

        public DrawDirection Direction { get; set; }
        public int Thickness { get; set; } = 1;

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Pen pen = new Pen(Color.Gray, Thickness))
            {
                if (Direction == DrawDirection.Vertical)
                    e.Graphics.DrawLine(pen, Width / 2, 0, Width / 2, Height);
                else
                    e.Graphics.DrawLine(pen, 0, Height / 2, Width, Height / 2);
            }
        }
    }

    public class KLabel : Label
    {
        public string LabelText { get { return Text; } set { Text = value; } }
        public bool Vertical { get; set; }
    }

    /// <summary>An editable text.</summary>
    public class KEdit : TextBox
    {
        public delegate void LeaveFocusHandler(object sender, EventArgs e);
        public event LeaveFocusHandler LeaveFocus;

        public string EditText { get { return Text; } set { Text = value; TextWasChanged = false; } }
        public bool ControlEnable { get { return Enabled; } set { Enabled = value; } }
        public bool MarkOnEdit { get; set; }
        public bool MultiLine { get { return Multiline; } set { Multiline = value; } }
        public bool NumericOnly { get; set; }
        public HorizontalAlignment TextAligemet { get { return TextAlign; } set { TextAlign = value; } }
        public bool TextWasChanged { get; set; }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            if (NumericOnly && !char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled = true;
            base.OnKeyPress(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            TextWasChanged = true;
            base.OnTextChanged(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            if (LeaveFocus != null)
                LeaveFocus(this, e);
        }
    }

    /// <summary>An IP address edit.</summary>
    public class KEditIp : KEdit
    {
    }

    /// <summary>A drop-down list.</summary>
    public class KCombo : ComboBox
    {
        public delegate void SelectionChangedHandler(object sender, string itemText);
        public event SelectionChangedHandler SelectionChanged;

        public List<string> ListItems { get; } = new List<string>();
        public string TextValue { get { return Text; } set { Text = value; } }
        public bool IsEnabled { get { return Enabled; } set { Enabled = value; } }
        public ImageList KImageList { get; set; }
        public bool Open { get; set; }
        public int ShowLines { get { return MaxDropDownItems; } set { MaxDropDownItems = value; } }
        public bool TextBold { get; set; }
        public int TextSize { get; set; }

        public void InitItems()
        {
            Items.Clear();
            Items.AddRange(ListItems.ToArray());
        }

        public string getText()
        {
            return Text;
        }

        public void setText(string text)
        {
            Text = text;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (SelectedIndex >= 0 && SelectionChanged != null)
                SelectionChanged(this, Items[SelectedIndex].ToString());
        }
    }

    /// <summary>A list of rows to push: index, icon, label and info on each; one row is marked.</summary>
    public class KPushLabelList : Panel
    {
        public delegate void selectedClickHandler(object sender, int index);
        public event selectedClickHandler selectedClick;

        public int Count { get; set; }
        public int HeightSpace { get; set; }
        public int ControlHeight { get; set; } = 45;

        private readonly List<Row> rows = new List<Row>();

        private class Row : Panel
        {
            public readonly Label Index = new Label { AutoSize = false, Location = new Point(4, 4), Size = new Size(24, 36) };
            public readonly PictureBox Icon = new PictureBox { Location = new Point(28, 6), Size = new Size(0, 0) };
            public readonly Label Caption = new Label { AutoSize = false, Location = new Point(30, 4), Size = new Size(180, 18) };
            public readonly Label Info = new Label { AutoSize = false, Location = new Point(30, 22), Size = new Size(190, 18) };
            public Color? BorderColor;

            public Row()
            {
                Controls.AddRange(new Control[] { Index, Icon, Caption, Info });
            }

            protected override void OnPaint(PaintEventArgs e)
            {
                base.OnPaint(e);
                using (Pen pen = new Pen(BorderColor ?? Color.Silver, BorderColor.HasValue ? 2 : 1))
                    e.Graphics.DrawRectangle(pen, 1, 1, Width - 3, Height - 3);
            }
        }

        public void createInputs()
        {
            SuspendLayout();
            foreach (Row row in rows)
            {
                Controls.Remove(row);
                row.Dispose();
            }
            rows.Clear();
            for (int i = 0; i < Count; i++)
            {
                Row row = new Row { Location = new Point(0, i * (ControlHeight + HeightSpace)), Size = new Size(Width, ControlHeight) };
                int index = i;
                EventHandler click = (s, e) => { if (selectedClick != null) selectedClick(this, index); };
                row.Click += click;
                foreach (Control child in row.Controls)
                    child.Click += click;
                rows.Add(row);
                Controls.Add(row);
            }
            Height = Math.Max(Count * (ControlHeight + HeightSpace), 1);
            ResumeLayout();
        }

        public void setIndex(int index, string text) { rows[index].Index.Text = text; }

        public void setIcon(int index, Image icon)
        {
            rows[index].Icon.Image = icon;
            rows[index].Icon.Size = icon == null ? Size.Empty : new Size(32, 32);
        }

        public void setLabel(int index, string text) { rows[index].Caption.Text = text; }

        public void setLabelBold(int index, bool bold)
        {
            rows[index].Caption.Font = new Font(Font, bold ? FontStyle.Bold : FontStyle.Regular);
        }

        public void setInfo(int index, string text) { rows[index].Info.Text = text; }

        public void setInputBorderColor(int index, Color? color)
        {
            rows[index].BorderColor = color;
            rows[index].Invalidate();
        }

        public void selectInput(int index)
        {
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].BackColor = i == index ? Color.LightSteelBlue : Color.White;
            }
        }
    }
}
