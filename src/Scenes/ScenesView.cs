/*
 * Shows the shared model's scenes as a two-level tree, with scene nodes over their item nodes.
 * Each node's Tag holds its Scene or SceneItem. The tree is rebuilt every time the view appears,
 * and the colour button acts on the selected item together with its parent scene's index.
 */
using System;
using System.Windows.Forms;

using Bratazo;

namespace BRATAZO.Dalie64PlugIn.Scenes
{
    /// <summary>
    /// Lists the 16 scenes with their descriptions and items, and sets a DT8 colour for the
    /// selected item with the colour dialog.
    /// </summary>
    public class ScenesView : ContentView
    {
        private readonly ToolStrip _toolStrip = new ToolStrip();
        private readonly ToolStripButton _colourButton = new ToolStripButton();
        private readonly TreeView _tree = new TreeView();

        public ScenesView()
        {
            _colourButton.Text = LocalizedText.Get("BUTTON_SCENECOLOUR", "Colour...");
            _colourButton.Enabled = false;
            _colourButton.Click += new EventHandler(ColourButton_Click);
            _toolStrip.Items.Add(_colourButton);
            _tree.Dock = DockStyle.Fill;
            // The selection stays visible while the focus is on the toolbar button.
            _tree.HideSelection = false;
            // Only item nodes enable the button, which ColourButton_Click relies on.
            _tree.AfterSelect += delegate(object sender, TreeViewEventArgs e) { _colourButton.Enabled = e.Node.Tag is SceneItem; };
            Controls.Add(_tree);
            Controls.Add(_toolStrip);
        }

        public override void ViewDidAppear()
        {
            base.ViewDidAppear();
            // Redrawing is held back while every node is cleared and re-added.
            _tree.BeginUpdate();
            _tree.Nodes.Clear();
            foreach (Scene scene in Dalie64Controller.Instance.Scenes)
            {
                TreeNode node = _tree.Nodes.Add(string.Format("{0} {1}: {2}", LocalizedText.Get("SCENE", "Scene"), scene.Number, scene.Description));
                node.Tag = scene;
                foreach (SceneItem item in scene.Items)
                {
                    // Each item reads as its item's name and level, for example "Lamp: 128".
                    node.Nodes.Add(string.Format("{0}: {1}", item.Item.Name, item.Value)).Tag = item;
                }
            }
            _tree.ExpandAll();
            _tree.EndUpdate();
            // Rebuilding drops the old selection, so the button starts disabled again.
            _colourButton.Enabled = false;
        }

        private void ColourButton_Click(object sender, EventArgs e)
        {
            // The button is enabled only for item nodes, and each item node's parent is a scene
            // node.
            Scene scene = (Scene)_tree.SelectedNode.Parent.Tag;
            // Ignore and Abort each get a message box; any other result gets none.
            switch (ColorDialog.ExecuteDialog((SceneItem)_tree.SelectedNode.Tag, scene.Index, this))
            {
                case DialogResult.Ignore:
                    ShowMessageBox(LocalizedText.Get("MSGBOX_TITLE_WARNING", "Warning"), LocalizedText.Get("MSGBOX_TEXT_COLOURNOTSUPPORTED", "The connected device does not support templates, so it cannot set colours."));
                    break;
                case DialogResult.Abort:
                    ShowMessageBox(LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"));
                    break;
            }
        }
    }
}
