namespace BRATAZO.Dalie64PlugIn.Templates
{
    partial class ValueEditor
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.tblValuePanel = new System.Windows.Forms.TableLayoutPanel();
            this.txtVal1 = new System.Windows.Forms.TextBox();
            this.txtVal4 = new System.Windows.Forms.TextBox();
            this.txtVal3 = new System.Windows.Forms.TextBox();
            this.txtVal2 = new System.Windows.Forms.TextBox();
            this.tblValuePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tblValuePanel
            // 
            this.tblValuePanel.BackColor = System.Drawing.Color.Transparent;
            this.tblValuePanel.ColumnCount = 4;
            this.tblValuePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblValuePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblValuePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblValuePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tblValuePanel.Controls.Add(this.txtVal1, 0, 0);
            this.tblValuePanel.Controls.Add(this.txtVal4, 3, 0);
            this.tblValuePanel.Controls.Add(this.txtVal3, 2, 0);
            this.tblValuePanel.Controls.Add(this.txtVal2, 1, 0);
            this.tblValuePanel.Location = new System.Drawing.Point(0, 0);
            this.tblValuePanel.Name = "tblValuePanel";
            this.tblValuePanel.RowCount = 1;
            this.tblValuePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tblValuePanel.Size = new System.Drawing.Size(200, 24);
            this.tblValuePanel.TabIndex = 0;
            // 
            // txtVal1
            // 
            this.txtVal1.Location = new System.Drawing.Point(2, 1);
            this.txtVal1.Margin = new System.Windows.Forms.Padding(2, 1, 10, 1);
            this.txtVal1.MaxLength = 5;
            this.txtVal1.Name = "txtVal1";
            this.txtVal1.Size = new System.Drawing.Size(36, 20);
            this.txtVal1.TabIndex = 0;
            this.txtVal1.TextChanged += new System.EventHandler(this.ValEditor_TextChanged);
            // 
            // txtVal4
            // 
            this.txtVal4.Location = new System.Drawing.Point(152, 1);
            this.txtVal4.Margin = new System.Windows.Forms.Padding(2, 1, 10, 1);
            this.txtVal4.MaxLength = 3;
            this.txtVal4.Name = "txtVal4";
            this.txtVal4.Size = new System.Drawing.Size(37, 20);
            this.txtVal4.TabIndex = 3;
            this.txtVal4.TextChanged += new System.EventHandler(this.ValEditor_TextChanged);
            // 
            // txtVal3
            // 
            this.txtVal3.Location = new System.Drawing.Point(102, 1);
            this.txtVal3.Margin = new System.Windows.Forms.Padding(2, 1, 10, 1);
            this.txtVal3.MaxLength = 3;
            this.txtVal3.Name = "txtVal3";
            this.txtVal3.Size = new System.Drawing.Size(36, 20);
            this.txtVal3.TabIndex = 2;
            this.txtVal3.TextChanged += new System.EventHandler(this.ValEditor_TextChanged);
            // 
            // txtVal2
            // 
            this.txtVal2.Location = new System.Drawing.Point(52, 1);
            this.txtVal2.Margin = new System.Windows.Forms.Padding(2, 1, 10, 1);
            this.txtVal2.MaxLength = 5;
            this.txtVal2.Name = "txtVal2";
            this.txtVal2.Size = new System.Drawing.Size(36, 20);
            this.txtVal2.TabIndex = 1;
            this.txtVal2.TextChanged += new System.EventHandler(this.ValEditor_TextChanged);
            // 
            // ValueEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.tblValuePanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ValueEditor";
            this.Size = new System.Drawing.Size(200, 24);
            this.tblValuePanel.ResumeLayout(false);
            this.tblValuePanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tblValuePanel;
        private System.Windows.Forms.TextBox txtVal2;
        private System.Windows.Forms.TextBox txtVal1;
        private System.Windows.Forms.TextBox txtVal4;
        private System.Windows.Forms.TextBox txtVal3;
    }
}
