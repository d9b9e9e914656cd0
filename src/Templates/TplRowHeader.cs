/*
 * Shows the one-row header of the template input grid: a TableLayoutPanel with twelve labels for
 * function, value, hour, minute, fade time and the seven weekdays. The constructor replaces the
 * designer texts with localized ones looked up by key. Load stretches the control to its parent's
 * client width, Paint draws a light-gray border, and Resize repaints so that border follows the
 * new size. AdjustScrollView adds or removes a trailing fixed-width column driven by the grid's
 * scroll bar offset.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Bratazo;

namespace BRATAZO.Dalie64PlugIn.Templates
{
    /// <summary>
    /// Zeilen(Spalten)-Überschriften der TplInput Datagrid.
    /// </summary>
    public class TplRowHeader : UserControl
    {
        #region Eigenschaften
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tblLayoutPanel;
        private Label lblFunction;
        private Label lblValue;
        private Label lblHour;
        private Label lblMinute;
        private Label lblFadeTime;
        private Label lblMonday;
        private Label lblTuesday;
        private Label lblWednesday;
        private Label lblThursday;
        private Label lblFriday;
        private Label lblSaturday;
        private Label lblSunday;
        #endregion

        #region Konstruktor
        /// <summary>
        /// Initialisiert eine neue Instanz der TplRowHeader-Klasse
        /// </summary>
        public TplRowHeader()
        {
            InitializeComponent();

            // Each label is looked up by key, with the text given as the second argument; the day
            // labels use single letters.
            lblFunction.Text = LocalizedText.Get( "TPLHEADER_FUNCTION", "Function" );

            lblValue.Text = LocalizedText.Get( "TPLHEADER_VALUE", "Value" );

            lblHour.Text = LocalizedText.Get( "TPLHEADER_HOUR", "Hour" );

            lblMinute.Text = LocalizedText.Get( "TPLHEADER_MINUTE", "Min." );

            lblFadeTime.Text = LocalizedText.Get( "TPLHEADER_FADETIME", "Fade Time" );

            lblMonday.Text = LocalizedText.Get( "TPLHEADER_DAY_MO", "M" );
            lblTuesday.Text = LocalizedText.Get( "TPLHEADER_DAY_TU", "T" );
            lblWednesday.Text = LocalizedText.Get( "TPLHEADER_DAY_WE", "W" );
            lblThursday.Text = LocalizedText.Get( "TPLHEADER_DAY_TH", "T" );
            lblFriday.Text = LocalizedText.Get( "TPLHEADER_DAY_FR", "F" );
            lblSaturday.Text = LocalizedText.Get( "TPLHEADER_DAY_SA", "S" );
            lblSunday.Text = LocalizedText.Get( "TPLHEADER_DAY_SU", "S" );
        }
        #endregion

        #region Methoden

        /// <summary>
        /// Passt die Breite an die Clientbreite des übergeordneten Controls an.
        /// </summary>
        private void TplRowHeader_Load( object sender, EventArgs e )
        {
            // Without a parent, as before the control is placed, the designer width of 650 stays.
            if( Parent != null )
            {
                this.Width = Parent.ClientSize.Width;
            }
        }

        /// <summary>
        /// Zeichnet eine Umrandung des Headers
        /// </summary>
        private void TplRowHeader_Paint( object sender, PaintEventArgs e )
        {
            // Drawn on each paint over the whole client rectangle, so the border matches the
            // current size.
            ControlPaint.DrawBorder( e.Graphics, this.ClientRectangle, Color.LightGray, ButtonBorderStyle.Solid );
        }

        /// <summary>
        /// Zeichnet den Header neu.
        /// </summary>
        private void TplRowHeader_Resize( object sender, EventArgs e )
        {
            // Refresh forces a full repaint so the border is redrawn at the new size instead of
            // leaving old edges.
            Refresh();
        }

        /// <summary>
        /// Spalte abhängig von der Scrolloffset hinzufügen oder entfernen.
        /// </summary>
        /// <param name="TheOffset">Aktiver Wert des Scrollbars vom der Datagrid</param>
        public void AdjustScrollView( int TheOffset )
        {
            // A positive offset appends a column of that many pixels, a negative one removes the
            // last column whatever its width, and zero only repaints; a negative call with no
            // extra column present removes the Sunday column's style.
            if( TheOffset > 0 )
            {
                tblLayoutPanel.ColumnCount += 1;
                tblLayoutPanel.ColumnStyles.Add( 
                    new ColumnStyle( SizeType.Absolute, TheOffset ) );
            }
            else if( TheOffset < 0 )
            {
                // The style is removed while ColumnCount still points one past the last column, so
                // the index names the last style.
                tblLayoutPanel.ColumnStyles.RemoveAt( tblLayoutPanel.ColumnCount - 1);
                tblLayoutPanel.ColumnCount -= 1;
            }
            Refresh();
        }

        /// <summary>
        /// Verwendete Ressourcen freigeben.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Disposes the designer container, if any, before the base control.
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #endregion

        #region Komponenten-Designer
        /// <summary>
        /// Function and Value share the free width 40:60, the other ten columns have fixed pixel
        /// widths, and the last, Sunday, column is 28 pixels wide.
        /// </summary>
        private void InitializeComponent()
        {
            tblLayoutPanel = new TableLayoutPanel();
            lblFunction = new Label();
            lblValue = new Label();
            lblHour = new Label();
            lblMinute = new Label();
            lblFadeTime = new Label();
            lblMonday = new Label();
            lblTuesday = new Label();
            lblWednesday = new Label();
            lblThursday = new Label();
            lblFriday = new Label();
            lblSaturday = new Label();
            lblSunday = new Label();
            tblLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblLayoutPanel
            // 
            tblLayoutPanel.BackColor = SystemColors.Control;
            tblLayoutPanel.CellBorderStyle = TableLayoutPanelCellBorderStyle.Inset;
            tblLayoutPanel.ColumnCount = 12;
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 40F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Percent, 60F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 52F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 52F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 72F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 21F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 21F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 21F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 21F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 21F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 21F ) );
            tblLayoutPanel.ColumnStyles.Add( new ColumnStyle( SizeType.Absolute, 28F ) );
            tblLayoutPanel.Controls.Add( lblFunction, 0, 0 );
            tblLayoutPanel.Controls.Add( lblValue, 1, 0 );
            tblLayoutPanel.Controls.Add( lblHour, 2, 0 );
            tblLayoutPanel.Controls.Add( lblMinute, 3, 0 );
            tblLayoutPanel.Controls.Add( lblFadeTime, 4, 0 );
            tblLayoutPanel.Controls.Add( lblMonday, 5, 0 );
            tblLayoutPanel.Controls.Add( lblTuesday, 6, 0 );
            tblLayoutPanel.Controls.Add( lblWednesday, 7, 0 );
            tblLayoutPanel.Controls.Add( lblThursday, 8, 0 );
            tblLayoutPanel.Controls.Add( lblFriday, 9, 0 );
            tblLayoutPanel.Controls.Add( lblSaturday, 10, 0 );
            tblLayoutPanel.Controls.Add( lblSunday, 11, 0 );
            tblLayoutPanel.Dock = DockStyle.Fill;
            tblLayoutPanel.Location = new Point( 0, 0 );
            tblLayoutPanel.Name = "tblLayoutPanel";
            tblLayoutPanel.RowCount = 1;
            tblLayoutPanel.RowStyles.Add( new RowStyle( SizeType.Percent, 100F ) );
            tblLayoutPanel.Size = new Size( 650, 22 );
            tblLayoutPanel.TabIndex = 0;
            // 
            // lblFunction
            // 
            lblFunction.Location = new Point( 5, 2 );
            lblFunction.Name = "lblFunction";
            lblFunction.Size = new Size( 48, 18 );
            lblFunction.TabIndex = 0;
            lblFunction.Text = "Function";
            lblFunction.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblValue
            // 
            lblValue.Anchor = AnchorStyles.None;
            lblValue.AutoSize = true;
            lblValue.Location = new Point( 192, 4 );
            lblValue.Name = "lblValue";
            lblValue.Size = new Size( 34, 13 );
            lblValue.TabIndex = 11;
            lblValue.Text = "Value";
            lblValue.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblHour
            // 
            lblHour.Location = new Point( 302, 2 );
            lblHour.Name = "lblHour";
            lblHour.Size = new Size( 42, 18 );
            lblHour.TabIndex = 1;
            lblHour.Text = "Hour";
            lblHour.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblMinute
            // 
            lblMinute.Location = new Point( 356, 2 );
            lblMinute.Name = "lblMinute";
            lblMinute.Size = new Size( 42, 18 );
            lblMinute.TabIndex = 2;
            lblMinute.Text = "Minute";
            lblMinute.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblFadeTime
            // 
            lblFadeTime.Location = new Point( 410, 2 );
            lblFadeTime.Name = "lblFadeTime";
            lblFadeTime.Size = new Size( 64, 18 );
            lblFadeTime.TabIndex = 3;
            lblFadeTime.Text = "Fade Time";
            lblFadeTime.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblMonday
            // 
            lblMonday.Location = new Point( 484, 2 );
            lblMonday.Name = "lblMonday";
            lblMonday.Size = new Size( 12, 13 );
            lblMonday.TabIndex = 4;
            lblMonday.Text = "M";
            lblMonday.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblTuesday
            // 
            lblTuesday.Location = new Point( 507, 2 );
            lblTuesday.Name = "lblTuesday";
            lblTuesday.Size = new Size( 12, 13 );
            lblTuesday.TabIndex = 5;
            lblTuesday.Text = "T";
            lblTuesday.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblWednesday
            // 
            lblWednesday.Location = new Point( 530, 2 );
            lblWednesday.Name = "lblWednesday";
            lblWednesday.Size = new Size( 12, 13 );
            lblWednesday.TabIndex = 6;
            lblWednesday.Text = "W";
            lblWednesday.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblThursday
            // 
            lblThursday.Location = new Point( 553, 2 );
            lblThursday.Name = "lblThursday";
            lblThursday.Size = new Size( 12, 13 );
            lblThursday.TabIndex = 7;
            lblThursday.Text = "T";
            lblThursday.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblFriday
            // 
            lblFriday.Location = new Point( 576, 2 );
            lblFriday.Name = "lblFriday";
            lblFriday.Size = new Size( 12, 13 );
            lblFriday.TabIndex = 8;
            lblFriday.Text = "F";
            lblFriday.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblSaturday
            // 
            lblSaturday.Location = new Point( 599, 2 );
            lblSaturday.Name = "lblSaturday";
            lblSaturday.Size = new Size( 12, 13 );
            lblSaturday.TabIndex = 9;
            lblSaturday.Text = "S";
            lblSaturday.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // lblSunday
            // 
            lblSunday.Location = new Point( 622, 2 );
            lblSunday.Name = "lblSunday";
            lblSunday.Size = new Size( 13, 13 );
            lblSunday.TabIndex = 10;
            lblSunday.Text = "S";
            lblSunday.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // TplRowHeader
            // 
            this.AutoScaleDimensions = new SizeF( 6F, 13F );
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.FromArgb( 255, 255, 192 );
            this.BorderStyle = BorderStyle.FixedSingle;
            this.Controls.Add( tblLayoutPanel );
            this.DoubleBuffered = true;
            this.Name = "TplRowHeader";
            this.Size = new Size( 650, 22 );
            this.Load += new EventHandler( TplRowHeader_Load );
            this.Paint += new PaintEventHandler( TplRowHeader_Paint );
            this.Resize += new EventHandler( TplRowHeader_Resize );
            tblLayoutPanel.ResumeLayout( false );
            tblLayoutPanel.PerformLayout();
            this.ResumeLayout( false );
        }
        #endregion
    }
}
