/*
 * Edits the templates held by Dalie64Controller.Instance in a WinForms view. The left tree lists
 * the templates under one root node. The centre panel shows one TplRow control per command of the
 * selected template. The right checkbox tree lists groups and ungrouped ECGs as possible members,
 * and a combo box holds the mode. Selecting a template node goes through the SelectedTpl setter,
 * which rebuilds the rows, member checks and mode while _ignoreEvent suppresses dirty marking.
 * Edits set IsDirty, which enables Download and copies the flag onto the template, and leaving the
 * view serializes the controller when dirty.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Collections.Generic;

namespace BRATAZO.Dalie64PlugIn.Templates {
	public class TemplatesView : ContentView {
		
		/// <summary>
		/// Template whose commands are shown; null until a template node is first selected.
		/// </summary>
		private Tpl _selectedTpl = null;
		/// <summary>
		/// Row currently highlighted; cleared whenever rows are rebuilt or the view disappears,
		/// because the old row controls are disposed.
		/// </summary>
		private TplRow _selectedRow = null;
		/// <summary>
		/// True while the header has been adjusted for a visible vertical scrollbar, so each show
		/// or hide adjusts it only once.
		/// </summary>
		private bool _scrollViewHandled = false;
		private bool _isDirty = false;
		/// <summary>
		/// While true, the IsDirty setter and the row, check and mode handlers do nothing, so
		/// programmatic refreshes are not taken as user edits.
		/// </summary>
		private bool _ignoreEvent = true;
		/// <summary>
		/// Static, so it is shared by every instance; MarkForInitialize sets it and the next
		/// ViewDidAppear consumes it.
		/// </summary>
		private static bool _doInitialize = false;
		/// <summary>
		/// Top of the last placed row in unscrolled content coordinates; appendTplRow and the copy
		/// handler both keep it there.
		/// </summary>
		private int _YPos = 0;

		/// <summary>
		/// Events stay suppressed until both trees and the combo box are filled; only then are they
		/// enabled and the dirty flag cleared.
		/// </summary>
		public TemplatesView() {
			_doInitialize = false;
			_ignoreEvent = true;
			_YPos = 0;

			this.InitializeComponent();

			this.importTemplateToolStripMenuItem.Image = BRATAZO.Dalie64PlugIn.Properties.Resources.import;
			this.exportTemplateToolStripMenuItem.Image = BRATAZO.Dalie64PlugIn.Properties.Resources.export;

			// DoubleBuffered is a protected Control property, so reflection is the only way to
			// switch it on for the TplContent panel, which redraws many row controls at once.
			typeof (Panel).InvokeMember("DoubleBuffered", BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic, null, this.TplContent, new object[] { true });

			// One item per TplMode in Enum.GetValues order; SelectedTpl and the mode handler cast
			// between item index and TplMode, so each index must equal the enum's integer value.
			foreach (TplMode mode in Enum.GetValues(typeof (TplMode))) {
				// The localization key is built from the upper-cased enum name, with the enum's
				// description as the fallback text.
				this.cboxTplMode.Items.Add(Bratazo.LocalizedText.Get("TPLMODE_ITEM_" + mode.ToString().ToUpper(), EnumHelper.GetDescription(mode)));
			}

			//
			// Startup initializations
			//
			this.InitializeTplTreeView();
			this.InitializeGridView();

			this._ignoreEvent = false;
			this._isDirty = false;
		}

		protected override void SetTexts() {
			base.SetTexts();

			this.lblTplMode.Text = Bratazo.LocalizedText.Get("LABEL_TPLMODE", "Mode");

			this.buttonDownload.Text = Bratazo.LocalizedText.Get("BUTTON_DOWNLOAD", "Download");

			this.addCommandToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TPL_ADDCMD", "Add action");
			this.insertCommandToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TPL_INSCMD", "Insert action");
			this.copyCommandToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TPL_COPYCMD", "Copy && Add action");
			this.removeCommandToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TPL_DELCMD", "Remove action");

			this.sortByFunctionToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TPL_SORTFUNC", "Sort by function");
			this.sortByTimeToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TPL_SORTTIME", "Sort by time");

			this.importTemplateToolStripMenuItem.Text = Bratazo.LocalizedText.Get("DIALOG_IMPORT_TITLE", "Import");
			this.exportTemplateToolStripMenuItem.Text = Bratazo.LocalizedText.Get("DIALOG_EXPORT_TITLE", "Export");
		}

		/// <summary>
		/// Leaving the view does not clear IsDirty, so Download stays enabled after the controller
		/// has been serialized.
		/// </summary>
		public override void ViewDidDisappear() {
			base.ViewDidDisappear();
			
			this._selectedRow = null;
			
			if (this.IsDirty) {
				Dalie64Controller.Instance.Serialize();
			}
		}

		/// <summary>
		/// Events are suppressed for the whole rebuild, so the selection changes made here do not
		/// mark the view dirty.
		/// </summary>
		public override void ViewDidAppear() {
			this._ignoreEvent = true;

			if (_doInitialize) {
				this._selectedTpl = null;
				this.InitializeTplTreeView();
				_doInitialize = false;
			}
			
			// Rebuilt on every appearance so that it reflects the controller's current Groups and
			// ECGs.
			this.InitItemsTreeView();

			// InitializeTplTreeView always adds the root node, so index 0 exists.
			TreeNode rootNode = this.treeViewTpl.Nodes[0];

			// Three cases: with nothing selected, the first template is picked. When the tree
			// shows a different template, the node at the template's Index is picked, which
			// assumes Index equals its position in Tpls. Otherwise only the member checks are
			// refreshed. Setting SelectedNode raises AfterSelect, which rebuilds through
			// SelectedTpl.
			if (rootNode.Nodes.Count > 0) {
				if (this._selectedTpl == null) {
					this.treeViewTpl.SelectedNode = rootNode.Nodes[0];
				} else if (this.treeViewTpl.SelectedNode == null || this.treeViewTpl.SelectedNode.Tag != this._selectedTpl) {
					this.treeViewTpl.SelectedNode = rootNode.Nodes[this._selectedTpl.Index];
				} else {
					this.UpdateItemsTreeView();
				}
			}

			this._ignoreEvent = false;

			// Applied after events are re-enabled so that the setter takes effect; the OR keeps a
			// dirty state that is already set.
			this.IsDirty |= (this._selectedTpl != null && this._selectedTpl.IsDirty);

			base.ViewDidAppear();
		}

		#region Public properties
		/// <summary>
		/// Lets code without an instance ask for the template list to be rebuilt the next time the
		/// view appears.
		/// </summary>
		public static void MarkForInitialize() {
			_doInitialize = true;}
		#endregion

		#region Public properties, Internal use
		private Tpl SelectedTpl {
			get {
				return this._selectedTpl;
			}
			// Assigning the same reference does nothing. Otherwise events are forced off for the
			// refresh and the caller's setting is restored afterwards, so mode and check changes
			// made here never reach IsDirty.
			set {
				if (this._selectedTpl != value) {
					bool ignore = this._ignoreEvent;

					this._ignoreEvent = true;
					this._selectedRow = null; 
					this._selectedTpl = value;
		
					this.UpdateGridView();
					
					this.UpdateItemsTreeView();
		
					if (this.cboxTplMode.Items.Count > 0) {
						// The mode combo box has one item per TplMode, so the enum value serves as
						// the index.
						this.cboxTplMode.SelectedIndex = (int)(this._selectedTpl.Mode);
					}

					this._ignoreEvent = ignore;
					// The template's own flag only sticks when the restored _ignoreEvent is false;
					// ViewDidAppear repeats this step after enabling events.
					this.IsDirty |= this._selectedTpl.IsDirty;
				}
			}
		}
		/// <summary>
		/// Ignored while events are suppressed. Otherwise Download is enabled exactly when the view
		/// is dirty, and the flag is written onto the selected template only.
		/// </summary>
		private bool IsDirty {
			get{
				return this._isDirty;
			}
			set{
				if (!this._ignoreEvent) {
					this._isDirty = value;

					this.buttonDownload.Enabled = this._isDirty;

					this._selectedTpl.IsDirty = this._isDirty;
				}
			}
		}
		#endregion // Public properties

		#region Private methods
		/// <summary>
		/// Groups come first, then the ECGs without a group. Each node's Tag holds the item, which
		/// UpdateItemsTreeView and treeViewItems_AfterCheck cast to ControllerItem. A non-empty
		/// description is appended in parentheses.
		/// </summary>
		private void InitItemsTreeView() {
			this.treeViewItems.Nodes.Clear();
			TreeNode rootNode = new TreeNode(Bratazo.LocalizedText.Get("TPLNODE_ITEMROOT", "Template Elements"));
			TreeNode node;

			foreach(Group g in Dalie64Controller.Instance.Groups) {
				node = new TreeNode(g.Name);
				node.Tag = g;
				
				if (!String.IsNullOrEmpty(g.Description)) {
					node.Text += " (" + g.Description + ")"; 
				}

				rootNode.Nodes.Add(node);
			}

			foreach(ETSECG ecg in Dalie64Controller.Instance.ECGs) {
				if (!ecg.HasGroup) {
					node = new TreeNode(ecg.Name);
					node.Tag = ecg;
				
					if (!String.IsNullOrEmpty(ecg.Description)) {
						node.Text += " (" + ecg.Description + ")"; 
					}

					rootNode.Nodes.Add(node);
				}
			}

			this.treeViewItems.Nodes.Add(rootNode);
			rootNode.Expand();
		}

		/// <summary>
		/// Adds one child per template in controller order. Any dirty template sets _isDirty
		/// directly, bypassing the setter and its button update.
		/// </summary>
		private void InitializeTplTreeView() {
			using (new WaitCursor()) {
				this.treeViewTpl.Nodes.Clear();

				TreeNode rootNode = new TreeNode(Bratazo.LocalizedText.Get("HEADER_DALI", "DALI"));
				this.treeViewTpl.Nodes.Add(rootNode);

				TreeNode subNode;

				foreach(Tpl tpl in Dalie64Controller.Instance.Tpls) {
					subNode = new TreeNode(tpl.Name);
					subNode.Tag = tpl;
					rootNode.Nodes.Add(subNode);

					this._isDirty |= tpl.IsDirty;
				}

				rootNode.Expand();
			}
		}

		private void InitializeGridView() {
		}

		/// <summary>
		/// Hooks the row to the shared handlers and context menu, then places it at index times row
		/// height. AutoScrollPosition.Y is zero or negative, so if rows are 24 pixels high and the
		/// panel is scrolled down by 30, index 3 lands at 72 - 30 = 42.
		/// </summary>
		private TplRow appendTplRow(TplCmd TheCommand, int TheIndex) {
			TplRow row = new TplRow(TheCommand, TheIndex);

			row.OnValueChanged += this.TplRow_OnValueChanged;
			row.OnSelectionChanged += this.TplRow_OnSelectionChanged;
			row.ContextMenuStrip = this.TplContextMenuStrip;

			this.TplContent.Controls.Add(row);
			this._YPos = TheIndex * row.Height;
			row.Location = new Point(0, this._YPos + this.TplContent.AutoScrollPosition.Y);

			return row;

		}

		/// <summary>
		/// Disposes every row, scrolls back to the top and creates one row per command with indices
		/// 0 to n-1. Layout is suspended so the rows are not laid out one at a time. An exception
		/// during the rebuild is caught and ignored, and the finally block still resumes layout.
		/// </summary>
		private void UpdateGridView() {
			this.TplContent.SuspendLayout();

			try {
				foreach (Control ctl in this.TplContent.Controls.Cast<Control>().ToArray()) {
					// Disposing a child control removes it from Controls, so a copy is enumerated.
					ctl.Dispose();
				}

				this.TplContent.Controls.Clear();
				this.TplContent.AutoScrollPosition = new Point(0, 0);

				this._YPos = 0;
				
				if (this._selectedTpl != null && this._selectedTpl.Commands != null) {
					int index = 0;

					foreach(TplCmd cmd in this._selectedTpl.Commands) {
						this.appendTplRow(cmd, index++);
					}
				}
			} catch {
			} finally {
				this.TplContent.ResumeLayout();
			}
		}
		#endregion // Private methods

		#region GUI events	
		/// <summary>
		/// Clicking another row moves the highlight to it. Clicking the same row toggles its
		/// highlight, and _selectedRow keeps pointing at it even when toggled off.
		/// </summary>
		private void TplRow_OnSelectionChanged(object TheSender) {
			if (TheSender != this._selectedRow) {
				if (this._selectedRow != null) {
					this._selectedRow.Selected = false;
				}

				(TheSender as TplRow).Selected = true;
				this._selectedRow = (TplRow)TheSender;
			} else {
				this._selectedRow.Selected = !this._selectedRow.Selected;
			}			
		}

		private void TplRow_OnValueChanged(object TheSender) {
			if (!this._ignoreEvent) {
				this.IsDirty = true;
			}
		}

		/// <summary>
		/// A null Members list leaves every node unchecked. Each Checked assignment raises
		/// AfterCheck, which the callers keep harmless by holding _ignoreEvent true.
		/// </summary>
		private void UpdateItemsTreeView() {
			TreeNode rootNode = this.treeViewItems.Nodes[0];

			foreach (TreeNode node in rootNode.Nodes) {
				node.Checked = (this._selectedTpl.Members != null && this._selectedTpl.Members.Contains((ControllerItem)node.Tag));
			}
		}

		/// <summary>
		/// The root node has no Tag, so clicking it keeps the current template.
		/// </summary>
		private void TreeViewTpl_AfterSelect(object sender, TreeViewEventArgs e) {
			if (e.Node.Tag != null) {
				this.SelectedTpl = e.Node.Tag as Tpl;
			}
		}

		/// <summary>
		/// The IP is passed only when IPEnabled is set. IsDirty is cleared after the connection
		/// closes, including when the firmware reports no template support. Any exception shows a
		/// sync error and sets IsDirty true. The progress indicator is reset in both cases.
		/// </summary>
		private void ButtonDownload_Click(object sender, EventArgs e) {
			Trace.WriteLine("ButtonDownload_Click");

			using (new WaitCursor()) {
				try {
					using (IPDeviceConnection connection = new IPDeviceConnection(Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null, Dalie64Controller.Instance.Port, this.Handle, Device)) {
						if (Dalie64Controller.Instance.GetFirmware(connection).HasTemplates) {
							Dalie64Controller.Instance.WriteTemplates(connection, this, true);
						} else {
							ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_WARNING", "Warning"), String.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_TPLNOTSUPPORTED", "The connected device do not support templates. Templates download skipped.")));
						}
					}
					this.IsDirty = false;
				} catch (Exception e2) {
					Trace.WriteLine("ButtonDownload_Click", e2);
					this.ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), String.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address")));
					this.IsDirty = true;
				}

				this.ResetProgressIndicator();
			}
		}

		/// <summary>
		/// The header is shifted by the scrollbar width when the scrollbar appears and shifted back
		/// when it disappears. Rows are then stretched to the panel's client width.
		/// </summary>
		private void TplContent_Resize(object sender, EventArgs e) {
			if (this.TplContent.VerticalScroll.Visible && !this._scrollViewHandled) {
				this._scrollViewHandled = true;
				this.tplRowHeader1.AdjustScrollView(SystemInformation.VerticalScrollBarWidth);
			} else if (!this.TplContent.VerticalScroll.Visible && this._scrollViewHandled) {
				this._scrollViewHandled = false;
				this.tplRowHeader1.AdjustScrollView(-SystemInformation.VerticalScrollBarWidth);
			}

			foreach(Control c in this.TplContent.Controls) {
				if (c is TplRow) {
					c.Width = this.TplContent.ClientSize.Width;
				}
			}
		}

		/// <summary>
		/// Keeps each row as wide as the panel's client area when the panel's size changes.
		/// </summary>
		private void TplContent_SizeChanged(object sender, EventArgs e) {
			foreach(Control c in this.TplContent.Controls) {
				if (c is TplRow) {
					c.Width = this.TplContent.ClientSize.Width;
				}
			}
		}

		/// <summary>
		/// The new command uses this template's index and SetValue, with 127 (its seven low bits
		/// set) passed to setWeekdays. Its row index is Count - 1 after the Add. The panel only
		/// scrolls to the new row if it is already scrolled.
		/// </summary>
		private void addCommandToolStripMenuItem_Click(object sender, EventArgs e) {
			this.TplContent.SuspendLayout();
			
			try {
				TplCmd newCmd = new TplCmd(this._selectedTpl.Index, TplFunc.SetValue);
				newCmd.setWeekdays(127);
				this._selectedTpl.Commands.Add(newCmd);

				TplRow row = appendTplRow(newCmd, this._selectedTpl.Commands.Count - 1);

				if (this.TplContent.AutoScrollPosition.Y != 0) {
					this.TplContent.ScrollControlIntoView(row);
				}

				this.IsDirty = true;
			} finally {
				this.TplContent.ResumeLayout();
			}
		}

		/// <summary>
		/// Menu.Owner is the context menu, and SourceControl is the row it was opened on. The new
		/// command goes in at that row's position, shifting later ones down, so all rows are
		/// rebuilt to renumber them.
		/// </summary>
		private void insertCommandToolStripMenuItem_Click(object sender, EventArgs e) {
			ToolStripMenuItem menu = sender as ToolStripMenuItem;
			ContextMenuStrip cms = menu.Owner as ContextMenuStrip;

			if (cms.SourceControl is TplRow) {
				TplRow selectedRow = (TplRow)cms.SourceControl;
				TplCmd newCmd = new TplCmd(this._selectedTpl.Index, TplFunc.SetValue);
				newCmd.setWeekdays(127);

				this._selectedTpl.Commands.Insert(selectedRow.RowIndex, newCmd);

				this.UpdateGridView();
				this.IsDirty = true;
			}
		}

		/// <summary>
		/// The clone gets index Count, which is the position it takes after the Add. After five
		/// rows built by appendTplRow, _YPos is 4h, so the copy is placed at 5h.
		/// </summary>
		private void copyCommandToolStripMenuItem_Click(object sender, EventArgs e) {
			ToolStripMenuItem menu = sender as ToolStripMenuItem;
			ContextMenuStrip cms = menu.Owner as ContextMenuStrip;

			if (cms.SourceControl is TplRow) {
				TplRow selectedRow = (TplRow)cms.SourceControl;
				TplRow newRow = selectedRow.Clone(this._selectedTpl.Commands.Count);

				this._selectedTpl.Commands.Add(newRow.Command);

				newRow.OnValueChanged += this.TplRow_OnValueChanged;
				newRow.OnSelectionChanged += this.TplRow_OnSelectionChanged;
				newRow.ContextMenuStrip = this.TplContextMenuStrip;
				this.TplContent.Controls.Add(newRow);

				// Continues from the last row's _YPos, which appendTplRow and this method both
				// keep as the top of the last row.
				this._YPos += newRow.Height;
				newRow.Location = new Point(0, this._YPos + this.TplContent.AutoScrollPosition.Y);

				if (this.TplContent.AutoScrollPosition.Y != 0) {
					this.TplContent.ScrollControlIntoView(newRow);
				}

				this.IsDirty = true;
			}
		}

		/// <summary>
		/// Removing shifts the following commands up, so the rows are rebuilt to match the new
		/// indices.
		/// </summary>
		private void removeCommandToolStripMenuItem_Click(object sender, EventArgs e) {
			ToolStripMenuItem menu = sender as ToolStripMenuItem;
			ContextMenuStrip cms = menu.Owner as ContextMenuStrip;
			
			if (cms.SourceControl is TplRow) {
				TplRow selectedRow = (TplRow)cms.SourceControl;

				this._selectedTpl.Commands.RemoveAt(selectedRow.RowIndex);

				this.UpdateGridView();
				this.IsDirty = true;
			}
		}

		private void sortByTimeToolStripMenuItem_Click(object sender, EventArgs e) {
			// Orders by hour, then minute, then function, and returns 0 only when all three are
			// equal.
			this._selectedTpl.Commands.Sort(delegate(TplCmd a, TplCmd b) { return (a.CmdHour == b.CmdHour ? (a.CmdMinute == b.CmdMinute ? (a.CmdFunc == b.CmdFunc ? 0 : (a.CmdFunc < b.CmdFunc ? -1 : 1)) : (a.CmdMinute < b.CmdMinute ? -1 : 1)) : (a.CmdHour < b.CmdHour ? -1 : 1)); });
			this.UpdateGridView();
		}

		/// <summary>
		/// Builds an 8-byte message: byte 0 is the function, bytes 1 to 4 come from getValueBytes,
		/// byte 5 is the template index, and bytes 6 and 7 are zero. Array.Copy needs getValueBytes
		/// to return at least 4 bytes, and it runs before the try block.
		/// </summary>
		private void testCommandToolStripMenuItem_Click(object sender, EventArgs e) {
			ToolStripMenuItem menu = sender as ToolStripMenuItem;
			ContextMenuStrip cms = menu.Owner as ContextMenuStrip;

			if (cms.SourceControl is TplRow) {
				TplRow selectedRow = (TplRow)cms.SourceControl;
				TplCmd cmd = selectedRow.Command;
				byte[] bytes = new byte[8] { (byte)cmd.CmdFunc, 0x00, 0x00, 0x00, 0x00, (byte)cmd.TplIndex, 0x00, 0x00 };

				Array.Copy(cmd.getValueBytes(), 0, bytes, 1, 4);

				using (new WaitCursor()) {
					try {
						using (IPDeviceConnection connection = new IPDeviceConnection(Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null, Dalie64Controller.Instance.Port, this.Handle, Device)) {
							// The test message is sent only when the firmware reports template
							// support; otherwise the same warning as Download is shown.
							if (Dalie64Controller.Instance.GetFirmware(connection).HasTemplates) {
								Dalie64Controller.Instance.WriteTemplateTestCommand(connection, this, bytes);
							} else {
								ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_WARNING", "Warning"), String.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_TPLNOTSUPPORTED", "The connected device do not support templates. Templates download skipped.")));
							}
						}
					} catch (Exception e2) {
						Trace.WriteLine("testCommandToolStripMenuItem_Click", e2);
						this.ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), String.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address")));
					}
					this.ResetProgressIndicator();
				}
			}
		}

		private void sortByFunctionToolStripMenuItem_Click(object sender, EventArgs e) {
			// Orders by function, then hour, then minute.
			this._selectedTpl.Commands.Sort(delegate(TplCmd a, TplCmd b) { return (a.CmdFunc == b.CmdFunc ? (a.CmdHour == b.CmdHour ? (a.CmdMinute == b.CmdMinute ? 0 : (a.CmdMinute < b.CmdMinute ? -1 : 1)) : (a.CmdHour < b.CmdHour ? -1 : 1)) : (a.CmdFunc < b.CmdFunc ? -1 : 1)); });
			this.UpdateGridView();
		}
		#endregion

		/// <summary>
		/// Add, insert and copy check TplCmdCount, the controller-wide command total, against
		/// MAX_TPLCOMMANDS, so at the limit all three are disabled. Insert also needs more than one
		/// command in this template and a row under the mouse. Copy and remove need a row, and both
		/// sorts need more than one command.
		/// </summary>
		private void TplContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			ContextMenuStrip cms = sender as ContextMenuStrip;
			bool isTplRow = cms.SourceControl is TplRow;
			int totalTplCmds = this._selectedTpl.Commands.Count;
			int totalCmds = Dalie64Controller.Instance.TplCmdCount;
			
			this.addCommandToolStripMenuItem.Enabled = (totalCmds < Dalie64Controller.MAX_TPLCOMMANDS);
			this.insertCommandToolStripMenuItem.Enabled = (totalTplCmds > 1 && isTplRow && totalCmds < Dalie64Controller.MAX_TPLCOMMANDS);
			this.copyCommandToolStripMenuItem.Enabled = (isTplRow && totalCmds < Dalie64Controller.MAX_TPLCOMMANDS);
			this.removeCommandToolStripMenuItem.Enabled = isTplRow;
			this.sortByFunctionToolStripMenuItem.Enabled = totalTplCmds > 1;
			this.sortByTimeToolStripMenuItem.Enabled = totalTplCmds > 1;

			// Opening the menu on a row also makes that row the selection, so the menu acts on the
			// highlighted row.
			if (isTplRow) {
				(cms.SourceControl as TplRow).Selected = true;
				
				if (cms.SourceControl != _selectedRow) {
					if (this._selectedRow != null) {
						this._selectedRow.Selected = false;
					}

					this._selectedRow = (TplRow)cms.SourceControl;
				}
			}
		}

		/// <summary>
		/// Clicking empty panel space clears the row selection.
		/// </summary>
		private void TplContent_Click(object sender, EventArgs e) {
			if (this._selectedRow != null) {
				this._selectedRow.Selected = false;
				this._selectedRow = null;
			}
		}

		/// <summary>
		/// With events enabled, a tagged node adds or removes its item from the template's members.
		/// The root has no Tag, so checking it falls to the second branch and sets every child.
		/// Each child's own AfterCheck then updates Members: with three children, three AfterCheck
		/// events follow.
		/// </summary>
		private void treeViewItems_AfterCheck(object sender, TreeViewEventArgs e) {
			if (!this._ignoreEvent && e.Node.Tag != null) {
				if (e.Node.Checked) {
					this._selectedTpl.Members.Add((ControllerItem)e.Node.Tag);
				} else {
					this._selectedTpl.Members.Remove((ControllerItem)e.Node.Tag);
				}

				this.IsDirty = true;
			} else if (e.Node == this.treeViewItems.Nodes[0]) {
				foreach (TreeNode node in e.Node.Nodes) {
					node.Checked = e.Node.Checked;
				}
			}

		}

		/// <summary>
		/// Mode is read back from the item index. The effect at the same index has bit 1 (value 2)
		/// set for Controlled and cleared with 253 otherwise. For example, 5 becomes 7 when
		/// Controlled, and 7 returns to 5 for any other mode.
		/// </summary>
		private void cboxTplMode_SelectedIndexChanged(object sender, EventArgs e) {
			if (!this._ignoreEvent) {
				this._selectedTpl.Mode = (TplMode) this.cboxTplMode.SelectedIndex;
				this.IsDirty = true;

				// Modify related Effect
				if (Dalie64Controller.Instance.Efx[this._selectedTpl.Index] != null) {
					if (this._selectedTpl.Mode == TplMode.Controlled) {
						Dalie64Controller.Instance.Efx[this._selectedTpl.Index].Mode = (byte) (Dalie64Controller.Instance.Efx[this._selectedTpl.Index].Mode | 2); //-- set bit 1
					} else {
						byte mask = 253;
						Dalie64Controller.Instance.Efx[this._selectedTpl.Index].Mode = (byte) (Dalie64Controller.Instance.Efx[this._selectedTpl.Index].Mode & mask); //-- unset bit 1
					}
				}
			}
		}

		/// <summary>
		/// A right-click also selects the node under the mouse, so the import and export menu acts
		/// on it, and AfterSelect updates SelectedTpl first.
		/// </summary>
		private void treeViewTpl_MouseClick(object sender, MouseEventArgs e) {
			if (e.Button == MouseButtons.Right) {
				TreeViewHitTestInfo htInfo = this.treeViewTpl.HitTest(e.Location);
				TreeNode selectedNode = htInfo.Node;

				if (selectedNode != null) {
					this.treeViewTpl.SelectedNode = selectedNode;
				}
			}
		}

		/// <summary>
		/// The menu is cancelled when no node is selected. On the root node, import and export are
		/// always enabled. On a template node, import needs the controller-wide total under the
		/// limit and export needs at least one command.
		/// </summary>
		private void ExImContextMenuStrip_Opening(object sender, CancelEventArgs e) {
			e.Cancel = (this.treeViewTpl.SelectedNode == null);

			if (!e.Cancel) {
				int totalTplCmds = Dalie64Controller.Instance.TplCmdCount;
				this.importTemplateToolStripMenuItem.Enabled = (this.treeViewTpl.SelectedNode == this.treeViewTpl.Nodes[0]) || (totalTplCmds < Dalie64Controller.MAX_TPLCOMMANDS);
				this.exportTemplateToolStripMenuItem.Enabled = (this.treeViewTpl.SelectedNode == this.treeViewTpl.Nodes[0]) || (this._selectedTpl.Commands.Count > 0);
			}
		}

		/// <summary>
		/// The root node (no Parent) imports every template from XML. A template node appends CSV
		/// commands to the selected template. IsDirty is set after any accepted dialog, whatever
		/// the import result.
		/// </summary>
		private void importTemplateToolStripMenuItem_Click(object sender, EventArgs e) {
        	bool bImportAll = false;
			Trace.Enter("importTemplateToolStripMenuItem_Click");

			using (OpenFileDialog dialog = new OpenFileDialog()) {
				dialog.Title = Bratazo.LocalizedText.Get("MENU_TPL_IMPORT", "Import Template");

				if (this.treeViewTpl.SelectedNode.Parent == null) {
					dialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
					bImportAll = true;
				} else {
					dialog.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
				}

				dialog.FilterIndex = 1;
				dialog.InitialDirectory = Configuration.Instance.DataPath;

				if (dialog.ShowDialog() == DialogResult.OK && !String.IsNullOrEmpty(dialog.FileName)) {
					if (bImportAll) {
						this.ImportAllTemplates(dialog.FileName);
						// Assigned anew, so the grid, mode and members show the imported template.
						Tpl selected = this._selectedTpl;
						this._selectedTpl = null;
						this.SelectedTpl = selected;
					} else {
						this.ImportTemplate(dialog.FileName);
					}

					this.IsDirty = true;
				}
			}
			Trace.Leave("importTemplateToolStripMenuItem_Click");
		}

		/// <summary>
		/// The root node exports all templates as XML. A template node exports CSV, with a name
		/// that shows its Index plus one, so Index 0 gives colour-template-1. The dialog's own
		/// prompts are off because overwriting is confirmed below instead.
		/// </summary>
		private void exportTemplateToolStripMenuItem_Click(object sender, EventArgs e) {
			bool bExportAll = false;

			Trace.Enter("exportTemplateToolStripMenuItem_Click");
			using (SaveFileDialog dialog = new SaveFileDialog()) {
				dialog.Title = Bratazo.LocalizedText.Get("MENU_TPL_EXPORT", "Export Template");

				if (this.treeViewTpl.SelectedNode.Parent == null) {
					dialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
					dialog.DefaultExt = "xml";
					dialog.FileName = "colour-templates";
					bExportAll = true;
				} else {
					dialog.Filter = "csv files (*.csv)|*.csv|All files (*.*)|*.*";
					dialog.FileName = "colour-template-" + (this._selectedTpl.Index + 1).ToString();
					dialog.DefaultExt = "csv";
				}

				dialog.FilterIndex = 1;
				dialog.CheckFileExists = false;
				dialog.CreatePrompt = false;
				dialog.OverwritePrompt = false;
				dialog.InitialDirectory = Configuration.Instance.DataPath;

				if (dialog.ShowDialog() == DialogResult.OK && !String.IsNullOrEmpty(dialog.FileName)) {
					string fileName = dialog.FileName;
					if (!Path.HasExtension(fileName)) {
						fileName = Path.ChangeExtension(fileName, "csv");
					}

					// Declining the overwrite confirmation leaves the method before anything is
					// written.
					if (File.Exists(fileName) && MessageBox.Show(Bratazo.LocalizedText.Get("TPL_EXPORT_CONFIRM", "File already exists.\nDo you want to overwrite?"), Bratazo.LocalizedText.Get("MSGBOX_TITLE_CONFIRM", "Confirmation"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes) {
						Trace.Leave("exportTemplateToolStripMenuItem_Click", "User cancelled action");
						return;
					}

					if (bExportAll) {
						this.ExportAllTemplates(dialog.FileName);
					} else {
						this.ExportTemplate(dialog.FileName);
					}
				}
			}
			Trace.Leave("exportTemplateToolStripMenuItem_Click");
		}

		/// <summary>
		/// Writes a root element named XML_NODE_TEMPLATES with one ToXml child per template. Any
		/// failure shows the export error message.
		/// </summary>
		private void ExportAllTemplates(string TheFileName) {
			using (new WaitCursor()) {
				try {
					XmlDocument xmlDoc = new XmlDocument();
					XmlElement xmlRoot = xmlDoc.CreateElement(Dalie64Controller.XML_NODE_TEMPLATES);
					xmlDoc.AppendChild(xmlRoot);

					foreach (Tpl tpl in Dalie64Controller.Instance.Tpls) {
						xmlRoot.AppendChild(tpl.ToXml(xmlDoc));
					}

					xmlDoc.Save(TheFileName);
				} catch (Exception) {
					this.ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_TPLEXPORT_ERROR", "Template Export Error"), String.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_TPLEXPORT_ERROR", "Template export failed.")));
				}
			}
		}

		/// <summary>
		/// FileMode.Create replaces any existing file's contents with the selected template's CSV.
		/// </summary>
		private void ExportTemplate(string TheFileName) {
			try {
				using (TextWriter writer = new StreamWriter(new FileStream(TheFileName, FileMode.Create))) {
					this._selectedTpl.ToCsv(writer);
					writer.Flush();
					writer.Close();
				}
			} catch (Exception) {
				this.ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_TPLEXPORT_ERROR", "Template Export Error"), String.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_TPLEXPORT_ERROR", "Template export failed.")));
			}
		}

		/// <summary>
		/// Setting XmlResolver to null stops external resources from being resolved while loading.
		/// A root with the wrong name ends the import silently. A child's index attribute must
		/// parse to a value from 0 to MAX_TEMPLATES - 1: index="3" reinitializes Tpls[3], while -1
		/// is skipped.
		/// </summary>
		private void ImportAllTemplates(string TheFileName) {
			using (new WaitCursor()) {
				try {
					XmlDocument doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.Load(TheFileName);

					XmlElement root = doc.DocumentElement;
					if (root == null || root.Name != Dalie64Controller.XML_NODE_TEMPLATES) {
						return;
					}

					int index;
					XmlAttribute attribute;
					foreach (XmlElement tplElement in root.ChildNodes) {
						attribute = tplElement.Attributes[ControllerItem.XML_ATT_INDEX];
						if (attribute != null && !String.IsNullOrEmpty(attribute.Value) && Int32.TryParse(attribute.Value, out index) && index >= 0 && index < Dalie64Controller.MAX_TEMPLATES) {

							Dalie64Controller.Instance.Tpls[index].InitWithXml(tplElement);
						}
					}
				} catch (Exception) {
					this.ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_TPLIMPORT_ERROR", "Template Import Error"), Bratazo.LocalizedText.Get("MSGBOX_TEXT_TPLIMPORT_ERROR", "Template import failed."));
				}
			}
		}

		/// <summary>
		/// Counting starts from the controller-wide total. Lines for which AddCsvCommand returns
		/// null are skipped. Each accepted line gets a row. If the total starts at MAX_TPLCOMMANDS
		/// - 2, the second accepted line reaches the limit, the warning is shown and reading stops.
		/// </summary>
		private void ImportTemplate(string TheFileName) {
			int totalTplCmds = Dalie64Controller.Instance.TplCmdCount;

			try {
				using (TextReader reader = new StreamReader(new FileStream(TheFileName, FileMode.Open))) {
					String line;

					while ((line = reader.ReadLine()) != null) {
						TplCmd cmd = this._selectedTpl.AddCsvCommand(line);

						if (cmd != null) {
							this.appendTplRow(cmd, this._selectedTpl.Commands.Count - 1);
							if (++totalTplCmds >= Dalie64Controller.MAX_TPLCOMMANDS) {
								this.ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_WARNING", "Warning"), String.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_TPLCMDEXCEED", "The total number of colour control actions exceed the limit of 300.")));
								break;
							}
						}
					}

					reader.Close();
				}
			} catch (Exception) {
				this.ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_TPLIMPORT_ERROR", "Template Import Error"), Bratazo.LocalizedText.Get("MSGBOX_TEXT_TPLIMPORT_ERROR", "Template import failed."));
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.treeViewTpl = new System.Windows.Forms.TreeView();
			this.ExImContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.importTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.exportTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.TplPanel = new System.Windows.Forms.Panel();
			this.TplContent = new System.Windows.Forms.Panel();
			this.tplRowHeader1 = new BRATAZO.Dalie64PlugIn.Templates.TplRowHeader();
			this.TplContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.addCommandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.insertCommandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyCommandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.removeCommandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
			this.sortByTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.sortByFunctionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripSeparator();
			this.testCommandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.lblTplMode = new System.Windows.Forms.Label();
			this.cboxTplMode = new System.Windows.Forms.ComboBox();
			this.buttonDownload = new System.Windows.Forms.Button();
			this.treeViewItems = new System.Windows.Forms.TreeView();
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.ExImContextMenuStrip.SuspendLayout();
			this.TplPanel.SuspendLayout();
			this.TplContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer1.Location = new System.Drawing.Point(0, 0);
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.Controls.Add(this.treeViewTpl);
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.Controls.Add(this.TplPanel);
			this.splitContainer1.Panel2.Controls.Add(this.lblTplMode);
			this.splitContainer1.Panel2.Controls.Add(this.cboxTplMode);
			this.splitContainer1.Panel2.Controls.Add(this.buttonDownload);
			this.splitContainer1.Panel2.Controls.Add(this.treeViewItems);
			this.splitContainer1.Size = new System.Drawing.Size(1004, 460);
			this.splitContainer1.SplitterDistance = 167;
			this.splitContainer1.TabIndex = 1;
			// 
			// treeViewTpl
			// 
			this.treeViewTpl.AllowDrop = true;
			this.treeViewTpl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			            | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeViewTpl.ContextMenuStrip = this.ExImContextMenuStrip;
			this.treeViewTpl.HideSelection = false;
			this.treeViewTpl.Location = new System.Drawing.Point(4, 2);
			this.treeViewTpl.Name = "treeViewTpl";
			this.treeViewTpl.Size = new System.Drawing.Size(163, 456);
			this.treeViewTpl.TabIndex = 3;
			this.treeViewTpl.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewTpl_AfterSelect);
			this.treeViewTpl.MouseClick += new System.Windows.Forms.MouseEventHandler(this.treeViewTpl_MouseClick);
			// 
			// ExImContextMenuStrip
			// 
			this.ExImContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.importTemplateToolStripMenuItem,
			this.exportTemplateToolStripMenuItem});
			this.ExImContextMenuStrip.Name = "ExImContextMenuStrip";
			this.ExImContextMenuStrip.Size = new System.Drawing.Size(165, 48);
			this.ExImContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.ExImContextMenuStrip_Opening);
			// 
			// importTemplateToolStripMenuItem
			// 
			this.importTemplateToolStripMenuItem.Name = "importTemplateToolStripMenuItem";
			this.importTemplateToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.importTemplateToolStripMenuItem.Text = "Import Template";
			this.importTemplateToolStripMenuItem.Click += new System.EventHandler(this.importTemplateToolStripMenuItem_Click);
			// 
			// exportTemplateToolStripMenuItem
			// 
			this.exportTemplateToolStripMenuItem.Name = "exportTemplateToolStripMenuItem";
			this.exportTemplateToolStripMenuItem.Size = new System.Drawing.Size(164, 22);
			this.exportTemplateToolStripMenuItem.Text = "Export Template";
			this.exportTemplateToolStripMenuItem.Click += new System.EventHandler(this.exportTemplateToolStripMenuItem_Click);
			// 
			// TplPanel
			// 
			this.TplPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			            | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.TplPanel.AutoScroll = true;
			this.TplPanel.BackColor = System.Drawing.SystemColors.ControlDarkDark;
			this.TplPanel.Controls.Add(this.TplContent);
			this.TplPanel.Controls.Add(this.tplRowHeader1);
			this.TplPanel.Location = new System.Drawing.Point(0, 2);
			this.TplPanel.Margin = new System.Windows.Forms.Padding(0);
			this.TplPanel.MinimumSize = new System.Drawing.Size(650, 260);
			this.TplPanel.Name = "TplPanel";
			this.TplPanel.Size = new System.Drawing.Size(650, 350);
			this.TplPanel.TabIndex = 13;
			// 
			// TplContent
			// 
			this.TplContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			            | System.Windows.Forms.AnchorStyles.Left) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.TplContent.AutoScroll = true;
			this.TplContent.AutoScrollMinSize = new System.Drawing.Size(0, 24);
			this.TplContent.ContextMenuStrip = this.TplContextMenuStrip;
			this.TplContent.Location = new System.Drawing.Point(0, 22);
			this.TplContent.MinimumSize = new System.Drawing.Size(512, 328);
			this.TplContent.Name = "TplContent";
			this.TplContent.Size = new System.Drawing.Size(650, 328);
			this.TplContent.TabIndex = 1;
			this.TplContent.SizeChanged += new System.EventHandler(this.TplContent_SizeChanged);
			this.TplContent.Click += new System.EventHandler(this.TplContent_Click);
			this.TplContent.Resize += new System.EventHandler(this.TplContent_Resize);
			// 
			// tplRowHeader1
			// 
			this.tplRowHeader1.BackColor = System.Drawing.SystemColors.Control;
			this.tplRowHeader1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.tplRowHeader1.Dock = System.Windows.Forms.DockStyle.Top;
			this.tplRowHeader1.Location = new System.Drawing.Point(0, 0);
			this.tplRowHeader1.Name = "tplRowHeader1";
			this.tplRowHeader1.Size = new System.Drawing.Size(650, 22);
			this.tplRowHeader1.TabIndex = 0;
			// 
			// TplContextMenuStrip
			// 
			this.TplContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.addCommandToolStripMenuItem,
			this.insertCommandToolStripMenuItem,
			this.copyCommandToolStripMenuItem,
			this.toolStripMenuItem1,
			this.removeCommandToolStripMenuItem,
			this.toolStripMenuItem2,
			this.sortByTimeToolStripMenuItem,
			this.sortByFunctionToolStripMenuItem,
			this.toolStripMenuItem3,
			this.testCommandToolStripMenuItem});
			this.TplContextMenuStrip.Name = "TplContextMenuStrip";
			this.TplContextMenuStrip.Size = new System.Drawing.Size(175, 176);
			this.TplContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.TplContextMenuStrip_Opening);
			// 
			// addCommandToolStripMenuItem
			// 
			this.addCommandToolStripMenuItem.Name = "addCommandToolStripMenuItem";
			this.addCommandToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
			this.addCommandToolStripMenuItem.Text = "Add Command";
			this.addCommandToolStripMenuItem.Click += new System.EventHandler(this.addCommandToolStripMenuItem_Click);
			// 
			// insertCommandToolStripMenuItem
			// 
			this.insertCommandToolStripMenuItem.Name = "insertCommandToolStripMenuItem";
			this.insertCommandToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
			this.insertCommandToolStripMenuItem.Text = "Insert Command";
			this.insertCommandToolStripMenuItem.Click += new System.EventHandler(this.insertCommandToolStripMenuItem_Click);
			// 
			// copyCommandToolStripMenuItem
			// 
			this.copyCommandToolStripMenuItem.Name = "copyCommandToolStripMenuItem";
			this.copyCommandToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
			this.copyCommandToolStripMenuItem.Text = "Copy && Append";
			this.copyCommandToolStripMenuItem.Click += new System.EventHandler(this.copyCommandToolStripMenuItem_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(171, 6);
			// 
			// removeCommandToolStripMenuItem
			// 
			this.removeCommandToolStripMenuItem.Name = "removeCommandToolStripMenuItem";
			this.removeCommandToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
			this.removeCommandToolStripMenuItem.Text = "Remove Command";
			this.removeCommandToolStripMenuItem.Click += new System.EventHandler(this.removeCommandToolStripMenuItem_Click);
			// 
			// toolStripMenuItem2
			// 
			this.toolStripMenuItem2.Name = "toolStripMenuItem2";
			this.toolStripMenuItem2.Size = new System.Drawing.Size(171, 6);
			// 
			// sortByTimeToolStripMenuItem
			// 
			this.sortByTimeToolStripMenuItem.Name = "sortByTimeToolStripMenuItem";
			this.sortByTimeToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
			this.sortByTimeToolStripMenuItem.Text = "Sort By Time";
			this.sortByTimeToolStripMenuItem.Click += new System.EventHandler(this.sortByTimeToolStripMenuItem_Click);
			// 
			// sortByFunctionToolStripMenuItem
			// 
			this.sortByFunctionToolStripMenuItem.Name = "sortByFunctionToolStripMenuItem";
			this.sortByFunctionToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
			this.sortByFunctionToolStripMenuItem.Text = "Sort By Function";
			this.sortByFunctionToolStripMenuItem.Click += new System.EventHandler(this.sortByFunctionToolStripMenuItem_Click);
			// 
			// toolStripMenuItem3
			// 
			this.toolStripMenuItem3.Name = "toolStripMenuItem3";
			this.toolStripMenuItem3.Size = new System.Drawing.Size(171, 6);
			// 
			// testCommandToolStripMenuItem
			// 
			this.testCommandToolStripMenuItem.Name = "testCommandToolStripMenuItem";
			this.testCommandToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
			this.testCommandToolStripMenuItem.Text = "Test Command";
			this.testCommandToolStripMenuItem.Click += new System.EventHandler(this.testCommandToolStripMenuItem_Click);
			// 
			// lblTplMode
			// 
			this.lblTplMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.lblTplMode.Location = new System.Drawing.Point(5, 360);
			this.lblTplMode.Name = "lblTplMode";
			this.lblTplMode.Size = new System.Drawing.Size(86, 20);
			this.lblTplMode.TabIndex = 10;
			this.lblTplMode.Text = "Template Mode";
			this.lblTplMode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// cboxTplMode
			// 
			this.cboxTplMode.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cboxTplMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboxTplMode.FormattingEnabled = true;
			this.cboxTplMode.Location = new System.Drawing.Point(92, 361);
			this.cboxTplMode.Name = "cboxTplMode";
			this.cboxTplMode.Size = new System.Drawing.Size(220, 21);
			this.cboxTplMode.TabIndex = 9;
			this.cboxTplMode.SelectedIndexChanged += new System.EventHandler(this.cboxTplMode_SelectedIndexChanged);
			// 
			// buttonDownload
			// 
			this.buttonDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDownload.Location = new System.Drawing.Point(684, 422);
			this.buttonDownload.Name = "buttonDownload";
			this.buttonDownload.Size = new System.Drawing.Size(132, 24);
			this.buttonDownload.TabIndex = 3;
			this.buttonDownload.Text = "Download";
			this.buttonDownload.UseVisualStyleBackColor = true;
			this.buttonDownload.Click += new System.EventHandler(this.ButtonDownload_Click);
			// 
			// treeViewItems
			// 
			this.treeViewItems.AllowDrop = true;
			this.treeViewItems.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			            | System.Windows.Forms.AnchorStyles.Right)));
			this.treeViewItems.CheckBoxes = true;
			this.treeViewItems.Location = new System.Drawing.Point(652, 2);
			this.treeViewItems.MinimumSize = new System.Drawing.Size(177, 350);
			this.treeViewItems.Name = "treeViewItems";
			this.treeViewItems.Size = new System.Drawing.Size(177, 350);
			this.treeViewItems.TabIndex = 2;
			this.treeViewItems.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewItems_AfterCheck);
			// 
			// TemplatesView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitContainer1);
			this.MinimumSize = new System.Drawing.Size(1004, 400);
			this.Name = "TemplatesView";
			this.Size = new System.Drawing.Size(1004, 460);
			this.splitContainer1.Panel1.ResumeLayout(false);
			this.splitContainer1.Panel2.ResumeLayout(false);
			this.splitContainer1.ResumeLayout(false);
			this.ExImContextMenuStrip.ResumeLayout(false);
			this.TplPanel.ResumeLayout(false);
			this.TplContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.TreeView treeViewTpl;
		/// <summary>
		/// Checkbox tree of possible members, rebuilt by InitItemsTreeView on each appearance.
		/// </summary>
		private System.Windows.Forms.TreeView treeViewItems;
		private System.Windows.Forms.Button buttonDownload;
		private System.Windows.Forms.Label lblTplMode;
		private System.Windows.Forms.ComboBox cboxTplMode;
		private System.Windows.Forms.Panel TplPanel;
		private TplRowHeader tplRowHeader1;
		/// <summary>
		/// Holds the TplRow controls, which UpdateGridView disposes and recreates.
		/// </summary>
		private System.Windows.Forms.Panel TplContent;
		private System.Windows.Forms.ContextMenuStrip TplContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem addCommandToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem insertCommandToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem removeCommandToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
		private System.Windows.Forms.ToolStripMenuItem sortByTimeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem sortByFunctionToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyCommandToolStripMenuItem;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem3;
		private System.Windows.Forms.ToolStripMenuItem testCommandToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip ExImContextMenuStrip;
		private System.Windows.Forms.ToolStripMenuItem importTemplateToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem exportTemplateToolStripMenuItem;
		#endregion
	}
}
