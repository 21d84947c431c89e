/*
 * Keeps two trees in step for the agent's inventory. invcontrol holds the loaded inventory: each
 * node is keyed by a UUID string, and its Tag holds the folder or item object. treeView1 shows
 * only the folders from it. Expanding or selecting a visible node finds the matching node in
 * invcontrol by name and asks the server for that folder's contents. It then adds whatever the
 * local store already holds under that node, rebuilds the visible folder tree, and fills listView1
 * with the folder's direct children. CallOnLogin must run first, because it creates the root node
 * in both trees.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Timer = System.Timers.Timer;
using System.Threading;
using libsecondlife;

namespace RenriVex.Tabs.Inventory
{
    public partial class InventoryTab : UserControl
    {


        /// <summary>
        /// Holds the loaded inventory rather than the visible tree. Node Name is the UUID string
        /// and Tag is the InventoryBase object; visible nodes carry no Tag and are matched to these
        /// by Name.
        /// </summary>
        TreeView invcontrol = new TreeView();
        /// <summary>
        /// Root node in invcontrol; it is set only by CallOnLogin.
        /// </summary>
        private TreeNode MyBaseNode;
        /// <summary>
        /// Root node in treeView1; it is set only by CallOnLogin.
        /// </summary>
        private TreeNode MyTopNode;
        frmSLBOT form;
        private BotCore Bot;
        List<LLUUID> gIncomingFolders = new List<LLUUID>();
        /// <summary>
        /// AfterExpand is wired to the same handler as AfterSelect, so expanding a folder loads it
        /// just as selecting it does. One click that both selects and expands runs the load twice.
        /// </summary>
        public InventoryTab(frmSLBOT form)
        {
            InitializeComponent();
            this.form = form;
            Bot = form.Bot;
            treeView1.AfterExpand += new TreeViewEventHandler(treeview_AfterSelect);
            treeView1.AfterCollapse += new TreeViewEventHandler(treeview_AfterCollapse);
            treeView1.AfterSelect += new TreeViewEventHandler(treeview_AfterSelect);

        }
        /// <summary>
        /// True only while UpdateTreeView is changing treeView1. While it is set, the expand and
        /// select handlers do nothing, so events raised by adding or removing nodes cannot start a
        /// nested load.
        /// </summary>
        public bool updatingtreeview = false;
        /// <summary>
        /// Gates ProcessReceivedFolder, so that only the folder the user last opened can redraw the
        /// list.
        /// </summary>
        TreeNode lastclickedTreeViewNode = null;
        /// <summary>
        /// Searches every root of invcontrol and keeps the last match, because the loop does not
        /// stop once a node is found. If no node has that UUID name, nothing is requested. That
        /// happens when the placeholder "loadtext" node is selected.
        /// </summary>
        private void treeview_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (!updatingtreeview)
            {

                lastclickedTreeViewNode=e.Node;
                TreeNode sourceTreeNode = null;
                foreach (TreeNode treeviewnode in invcontrol.Nodes)
                {
                    if (treeviewnode.Name == e.Node.Name)
                    {
                        sourceTreeNode = treeviewnode;
                    }
                    else
                    {
                        TreeNode foundnode = FindComparingNode(treeviewnode, e.Node.Name);
                        if (foundnode != null)
                        {
                            sourceTreeNode = foundnode;
                        }
                    }
                }

                if (sourceTreeNode != null)
                {
                    if (sourceTreeNode.Tag is InventoryFolder)
                    {

                        InventoryFolder ifol = (InventoryFolder)sourceTreeNode.Tag;
                        // The request goes to the server, but the next call draws only what the
                        // local store already holds for this folder at that moment.
                        Bot.Inventory.RequestFolderContents(ifol.UUID, Bot.Self.AgentID, true, true, InventorySortOrder.FoldersByName);
                        ProcessReceivedFolder(ifol);
                    }
                }
            }

        }

        /// <summary>
        /// Does the same as treeview_AfterSelect except for one thing: contents are requested with
        /// SystemFoldersToTop instead of FoldersByName.
        /// </summary>
        private void treeview_AfterSelectSystemFolders(object sender, TreeViewEventArgs e)
        {
            if (!updatingtreeview)
            {
                lastclickedTreeViewNode = e.Node;
                TreeNode matchingNode = null;
                foreach (TreeNode backgroundNode in invcontrol.Nodes)
                {
                    if (backgroundNode.Name == e.Node.Name)
                    {
                        matchingNode = backgroundNode;
                    }
                    else
                    {
                        TreeNode childMatch = FindComparingNode(backgroundNode, e.Node.Name);
                        if (childMatch != null)
                        {
                            matchingNode = childMatch;
                        }
                    }
                }

                if (matchingNode != null && matchingNode.Tag is InventoryFolder)
                {
                    InventoryFolder folder = (InventoryFolder)matchingNode.Tag;
                    Bot.Inventory.RequestFolderContents(folder.UUID, Bot.Self.AgentID, true, true, InventorySortOrder.SystemFoldersToTop);
                    ProcessReceivedFolder(folder);
                }
            }
        }


        /// <summary>
        /// Collapsing changes nothing: loaded nodes stay in both trees, and the list keeps its
        /// contents.
        /// </summary>
        private void treeview_AfterCollapse(object sender, TreeViewEventArgs e)
        {

        }

        /// <summary>
        /// Does nothing unless ifol is the folder of the last clicked node. A folder that was
        /// opened earlier never overwrites the current list, and before any click nothing is shown.
        /// </summary>
        public void ProcessReceivedFolder(InventoryFolder ifol)
        {
            
            if (lastclickedTreeViewNode != null && lastclickedTreeViewNode.Name == ifol.UUID.ToString())
            {
                // Reads the local store, not the server. A folder whose contents have not arrived
                // yet returns an empty list, and the tree and list are still rebuilt with whatever
                // nodes exist.
                List<InventoryBase> folderContents = Bot.Inventory.Store.GetContents(ifol);
                TreeNode sourceTreeNode = null;
                // Uses the same search as the handlers: the last node named with this UUID wins.
                lock (invcontrol.Nodes)
                {
                    foreach (TreeNode treeviewnode in invcontrol.Nodes)
                    {
                        if (treeviewnode.Name == ifol.UUID.ToString())
                        {
                            sourceTreeNode = treeviewnode;
                        }
                        else
                        {
                            TreeNode foundnode = FindComparingNode(treeviewnode, ifol.UUID.ToString());
                            if (foundnode != null)
                            {
                                sourceTreeNode = foundnode;
                            }
                        }
                    }
                }
                if (sourceTreeNode != null)
                {
                    if (folderContents.Count > 0)
                    {
                        lock (folderContents)
                        {
                            foreach (InventoryBase inventorybase in folderContents)
                            {
                                // Entries are keyed by UUID, so opening a folder again adds only
                                // entries that are new. Existing nodes are neither renamed nor
                                // removed here.
                                if (!sourceTreeNode.Nodes.ContainsKey(inventorybase.UUID.ToString()))
                                {

                                    TreeNode tn = sourceTreeNode.Nodes.Add(inventorybase.UUID.ToString(), inventorybase.Name);
                                    tn.Tag = inventorybase;
                                }
                            }
                        }
                    }
                    
                    // The tree is synced before the list. UpdateListView reads sourceTreeNode,
                    // which was filled in just above.
                    this.UpdateTreeView();
                    UpdateListView(ifol, sourceTreeNode);
                }

                

            }
        }
        /// <summary>
        /// Depth-first search below parentNode for the first node whose Name equals key. The
        /// start node itself is not compared. Returns null when nothing matches.
        /// </summary>
        public TreeNode FindComparingNode(TreeNode parentNode, string key)
        {

            lock (parentNode.Nodes)
            {
                foreach (TreeNode treeviewnode in parentNode.Nodes)
                {
                    if (treeviewnode.Name == key)
                    {
                        return treeviewnode;
                    }
                    else
                    {
                        TreeNode foundnode = FindComparingNode(treeviewnode, key);
                        if (foundnode != null)
                        {
                            return foundnode;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Replaces the array that UpdateListView checks for bold entries. The list itself is not
        /// redrawn until the next folder load.
        /// </summary>
        public void NewWearableKeys(LLUUID[] keys)
        {
            WearableKeys = keys;
        }
        /// <summary>
        /// Must run before any folder can load. ProcessReceivedFolder finds nothing until the root
        /// node exists in invcontrol. Both trees are cleared first, so a second login starts with
        /// empty trees.
        /// </summary>
        public void CallOnLogin()
        {
            InventoryFolder rootFolder = Bot.Inventory.Store.RootFolder;
            invcontrol.Nodes.Clear();
            treeView1.Nodes.Clear();
            MyBaseNode = invcontrol.Nodes.Add(rootFolder.UUID.ToString(), rootFolder.Name);
            MyBaseNode.Tag = rootFolder;
            MyTopNode = treeView1.Nodes.Add(rootFolder.UUID.ToString(), rootFolder.Name);
            // The placeholder child gives the root an expand button before any contents are known.
            // UpdateTreeView removes it once the node is expanded.
            MyTopNode.Nodes.Add("loadtext", "loading contents");
            MyTopNode.Expand();
        }


        /// <summary>
        /// Copies the folders below backgroundNode into tvNode recursively, matching children by
        /// UUID name. Items are skipped, so they appear only in the list view. Existing visible
        /// nodes are updated in place, so their expanded state is kept.
        /// </summary>
        public void UpdateTreeNode(TreeNode backgroundNode, TreeNode tvNode)
        {
            lock (backgroundNode.Nodes)
            {
                foreach (TreeNode childnode in backgroundNode.Nodes)
                {
                    if (childnode.Tag is InventoryFolder)
                    {

                        InventoryFolder ifol = (InventoryFolder)childnode.Tag;
                        TreeNode addchildnode = null;
                        if (tvNode.Nodes.ContainsKey(ifol.UUID.ToString()))
                        {
                            addchildnode = tvNode.Nodes[ifol.UUID.ToString()];
                            addchildnode.Text = ifol.Name;
                            addchildnode.ImageIndex = getimagekey(ifol);
                            addchildnode.SelectedImageIndex = addchildnode.ImageIndex;
                            // At this depth, an expanded node that still has its placeholder loses
                            // all of its children, not just the placeholder. The recursive call
                            // below then adds its folders back from the background node.
                            if (addchildnode.Nodes.ContainsKey("loadtext"))
                            {

                                if (addchildnode.IsExpanded)
                                {
                                    addchildnode.Nodes.Clear();
                                }
                            }
                        }
                        else
                        {

                            addchildnode = tvNode.Nodes.Add(ifol.UUID.ToString(), ifol.Name);
                            addchildnode.ImageIndex = getimagekey(ifol);
                            addchildnode.SelectedImageIndex = addchildnode.ImageIndex;
                            // Each new folder gets a placeholder, so it can be expanded before its
                            // own contents have been loaded.
                            addchildnode.Nodes.Add("loadtext", "loading contents");
                        }
                        UpdateTreeNode(childnode, addchildnode);
                    }
                }
            }
        }
        /// <summary>
        /// Syncs the top level of treeView1 from invcontrol, then hands each folder node to
        /// UpdateTreeNode for the levels below. BeginUpdate and EndUpdate keep the control from
        /// redrawing mid-sync.
        /// </summary>
        public void UpdateTreeView()
        {
            updatingtreeview = true;
            treeView1.BeginUpdate();
            lock (invcontrol.Nodes)
            {

                foreach (TreeNode childnode in invcontrol.Nodes)
                {
                    if (childnode.Tag is InventoryFolder)
                    {

                        InventoryFolder ifol = (InventoryFolder)childnode.Tag;
                        TreeNode addchildnode = null;
                        if (treeView1.Nodes.ContainsKey(ifol.UUID.ToString()))
                        {
                            addchildnode = treeView1.Nodes[ifol.UUID.ToString()];
                            addchildnode.Text = ifol.Name;
                            addchildnode.ImageIndex = getimagekey(ifol);
                            addchildnode.SelectedImageIndex = addchildnode.ImageIndex;
                            if (addchildnode.Nodes.ContainsKey("loadtext"))
                            {

                                // At the top level only the placeholder is removed, and only when
                                // the node is expanded. A collapsed root keeps its placeholder
                                // until the user opens it.
                                if (addchildnode.IsExpanded)
                                {
                                    addchildnode.Nodes["loadtext"].Remove();
                                }
                            }
                        }
                        else
                        {

                            // A new top-level node gets no image index here. It therefore shows
                            // the tree's default images from the designer: index 10 normally and 2
                            // when selected.
                            addchildnode = treeView1.Nodes.Add(ifol.UUID.ToString(), ifol.Name);
                            addchildnode.Nodes.Add("loadtext", "loading contents");
                        }
                        UpdateTreeNode(childnode, addchildnode);
                    }
                }
            }
            treeView1.EndUpdate();
            updatingtreeview = false;
        }

        /// <summary>
        /// Returns an index into both SmallInventoryImages and LargeInventoryImages, whose key
        /// names are set in the same order. For example, 16 is the "Folder Textures" icon and 31 is
        /// "Shirt". The first matching type test wins. InventoryCategory and any unmatched type
        /// keep 0, the "Callingcard off" icon.
        /// </summary>
        public int getimagekey(InventoryBase item)
        {
            int Image;
            Image = 0;
            if (item is InventoryAnimation) { Image = 40; }
            else if (item is InventoryAttachment) { Image = 26; }
            else if (item is InventoryCallingCard) { Image = 1; }
            else if (item is InventoryCategory) { }
            else if (item is InventoryFolder)
            {
                AssetType type = ((InventoryFolder)item).PreferredType;

                switch (type)
                {
                    case AssetType.Unknown: Image = 10; break;
                    // Only a texture folder named exactly "Textures" gets the textures folder icon
                    // (16). Any other texture folder falls back to the normal folder icon (10).
                    case AssetType.Texture: if (item.Name == "Textures") { Image = 16; } else { Image = 10; } break;
                    case AssetType.Sound:
                    case AssetType.SoundWAV: Image = 15; break;
                    case AssetType.CallingCard: Image = 5; break;
                    case AssetType.Landmark: Image = 8; break;
                    case AssetType.Script: Image = 10; break;
                    case AssetType.Clothing: Image = 6; break;
                    case AssetType.Object: Image = 12; break;
                    case AssetType.Notecard: Image = 11; break;
                    case AssetType.Folder: Image = 10; break;
                    case AssetType.RootFolder: Image = 23; break;
                    case AssetType.LSLText: Image = 14; break;
                    case AssetType.LSLBytecode: Image = 14; break;
                    case AssetType.TextureTGA: Image = 16; break;
                    case AssetType.Bodypart: Image = 4; break;
                    case AssetType.TrashFolder: Image = 17; break;
                    case AssetType.SnapshotFolder: Image = 13; break;
                    case AssetType.LostAndFoundFolder: Image = 9; break;
                    case AssetType.ImageTGA: Image = 16; break;
                    case AssetType.ImageJPEG: Image = 16; break;
                    case AssetType.Animation: Image = 3; break;
                    case AssetType.Gesture: Image = 7; break;
                    case AssetType.Simstate: Image = 10; break;
                    default: Image = 10; break;
                }
            }
            else if (item is InventoryGesture) { Image = 18; }
            else if (item is InventoryLandmark) { Image = 22; }
            else if (item is InventoryLSL) { Image = 29; }
            else if (item is InventoryNotecard) { Image = 25; }
            else if (item is InventoryObject) { Image = 26; }
            else if (item is InventorySnapshot) { Image = 28; }
            else if (item is InventorySound) { Image = 36; }
            else if (item is InventoryTexture) { Image = 37; }
            else if (item is InventoryWearable)
            {
                WearableType wearableType = ((InventoryWearable)item).WearableType;

                switch (wearableType)
                {
                    case WearableType.Shape: Image = 30; break;
                    case WearableType.Skin: Image = 33; break;
                    case WearableType.Hair: Image = 20; break;
                    case WearableType.Eyes: Image = 2; break;
                    case WearableType.Shirt: Image = 31; break;
                    case WearableType.Pants: Image = 27; break;
                    case WearableType.Shoes: Image = 32; break;
                    case WearableType.Socks: Image = 35; break;
                    case WearableType.Jacket: Image = 21; break;
                    case WearableType.Gloves: Image = 19; break;
                    case WearableType.Undershirt: Image = 39; break;
                    case WearableType.Underpants: Image = 38; break;
                    case WearableType.Skirt: Image = 34; break;
                    // Invalid and unknown wearable types both show the shape icon (30).
                    case WearableType.Invalid: Image = 30; break;
                    default: Image = 30; break;
                }
            }
            return Image;
        }

        /// <summary>
        /// The node passed in is from invcontrol, not treeView1, so its Tags hold the inventory
        /// objects. The list is cleared and refilled with the direct children whose ParentUUID
        /// equals the folder's UUID. Children whose Tag is neither a folder nor an item are
        /// skipped.
        /// </summary>
        public void UpdateListView(InventoryFolder folder, TreeNode node)
        {
            listView1.BeginUpdate();
            listView1.Items.Clear();

            lock (node.Nodes)
            {
                
                foreach (TreeNode tn in node.Nodes)
                {
                    if (tn.Tag is InventoryFolder)
                    {
                        InventoryFolder ifol = ((InventoryFolder)tn.Tag);

                        if (ifol.ParentUUID == folder.UUID)
                        {
                            ListViewItem lvi = new ListViewItem(ifol.Name);
                            lvi.Name = ifol.UUID.ToString();
                            lvi.ImageIndex = getimagekey((InventoryBase)tn.Tag);
                            listView1.Items.Add(lvi);
                        }
                    }
                    else if (tn.Tag is InventoryItem)
                    {
                        InventoryItem invItem = ((InventoryItem)tn.Tag);

                        if (invItem.ParentUUID == folder.UUID)
                        {
                            ListViewItem lvi = new ListViewItem(invItem.Name);
                            lvi.Name = invItem.UUID.ToString();
                            lvi.ImageIndex = getimagekey((InventoryBase)tn.Tag);
                            // Each item is compared with every key, so the cost grows with items
                            // times keys. With an empty key array no item is bold.
                            lock (WearableKeys)
                            {

                                foreach (LLUUID key in WearableKeys)
                                {
                                    
                                    if (key == invItem.UUID)
                                    {
                                        // The bold font is built from the item's current font, so
                                        // only the style changes.
                                        lvi.Font = new Font(lvi.Font, FontStyle.Bold);
                                    }
                                }
                            }
                            listView1.Items.Add(lvi);
                        }
                    }

                }
            }
            listView1.EndUpdate();
        }

        private void wearFolderToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            // The visible node's Name is the folder UUID string; with no node selected nothing is worn.
            if (treeView1.SelectedNode == null) return;
            Bot.Appearance.WearOutfit(new LLUUID(treeView1.SelectedNode.Name), false);
        }

        /// <summary>
        /// Starts as an empty array rather than null, so UpdateListView can lock and loop over it
        /// before NewWearableKeys is ever called.
        /// </summary>
        private LLUUID[] WearableKeys = new LLUUID[] { };
        private void deleteFolderToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            if (treeView1.SelectedNode == null) return;
            // The folder is removed only if the user answers Yes. Otherwise both trees, the list
            // and the server inventory stay as they are.
            if (MessageBox.Show("are you sure you want to remove the folder " + treeView1.SelectedNode.Text + " and its contents?", "Delete " + treeView1.SelectedNode.Text + "?", MessageBoxButtons.YesNo)
       == DialogResult.Yes)
            {
                
                // Removes the folder on the server side, then its node from both trees and its
                // contents from the list.
                Bot.Inventory.RemoveFolder(new LLUUID(treeView1.SelectedNode.Name));
                // Find with searchAllChildren set to true removes every invcontrol node that has
                // this UUID name, at any depth.
                foreach (TreeNode node in invcontrol.Nodes.Find(treeView1.SelectedNode.Name, true))
                    node.Remove();
                // The visible node is removed last, because the two steps above read its Name
                // through SelectedNode.
                treeView1.SelectedNode.Remove();
                listView1.Items.Clear();
            }
        }
    }
}
