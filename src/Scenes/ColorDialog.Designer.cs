namespace BRATAZO.Dalie64PlugIn.Scenes
{
	partial class ColorDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnOK = new System.Windows.Forms.Button();
			this.cboxColorFunc = new System.Windows.Forms.ComboBox();
			this.valueEditor = new BRATAZO.Dalie64PlugIn.Templates.ValueEditor();
			this.lblHeader = new System.Windows.Forms.Label();
			this.btnCancel = new System.Windows.Forms.Button();
			this.panelHeader = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(310, 147);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(91, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = "Apply";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// cboxColorFunc
			// 
			this.cboxColorFunc.FormattingEnabled = true;
			this.cboxColorFunc.Location = new System.Drawing.Point(29, 101);
			this.cboxColorFunc.Name = "cboxColorFunc";
			this.cboxColorFunc.Size = new System.Drawing.Size(154, 21);
			this.cboxColorFunc.TabIndex = 1;
			this.cboxColorFunc.SelectedIndexChanged += new System.EventHandler(this.cboxColorFunc_SelectedIndexChanged);
			// 
			// valueEditor
			// 
			this.valueEditor.BackColor = System.Drawing.Color.Transparent;
			this.valueEditor.Location = new System.Drawing.Point(211, 101);
			this.valueEditor.Margin = new System.Windows.Forms.Padding(0);
			this.valueEditor.Name = "valueEditor";
			this.valueEditor.Size = new System.Drawing.Size(200, 24);
			this.valueEditor.TabIndex = 2;
			// 
			// lblHeader
			// 
			this.lblHeader.Location = new System.Drawing.Point(26, 32);
			this.lblHeader.Name = "lblHeader";
			this.lblHeader.Size = new System.Drawing.Size(375, 60);
			this.lblHeader.TabIndex = 3;
			this.lblHeader.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(211, 147);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(93, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// panelHeader
			// 
			this.panelHeader.BackColor = System.Drawing.SystemColors.Window;
			this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelHeader.Location = new System.Drawing.Point(0, 0);
			this.panelHeader.Name = "panelHeader";
			this.panelHeader.Size = new System.Drawing.Size(428, 20);
			this.panelHeader.TabIndex = 5;
			// 
			// ColorDialog
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(428, 200);
			this.Controls.Add(this.panelHeader);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.lblHeader);
			this.Controls.Add(this.valueEditor);
			this.Controls.Add(this.cboxColorFunc);
			this.Controls.Add(this.btnOK);
			this.Name = "ColorDialog";
			this.Text = "Color Dialog";
			this.ResumeLayout(false);

		}
		#endregion

		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.ComboBox cboxColorFunc;
		private Templates.ValueEditor valueEditor;
		private System.Windows.Forms.Label lblHeader;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Panel panelHeader;
	}
}
