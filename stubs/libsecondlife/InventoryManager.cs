// Replacement for the libsecondlife InventoryManager and its local store of the bot's inventory:
// the folder skeleton comes with the login, a folder's contents when asked for, from the
// stand-in grid.
using System;
using System.Collections.Generic;
using libsecondlife.Utilities;

namespace libsecondlife
{
    public class InventoryStore
    {
        private readonly Dictionary<LLUUID, InventoryBase> items = new Dictionary<LLUUID, InventoryBase>();

        public InventoryFolder RootFolder;

        public InventoryBase this[LLUUID id]
        {
            get { lock (items) return items[id]; }
        }

        public List<InventoryBase> GetContents(InventoryFolder folder)
        {
            return GetContents(folder.UUID);
        }

        public List<InventoryBase> GetContents(LLUUID folder)
        {
            List<InventoryBase> contents = new List<InventoryBase>();
            lock (items)
            {
                foreach (InventoryBase item in items.Values)
                    if (item.ParentUUID == folder)
                        contents.Add(item);
            }
            return contents;
        }

        internal void Update(InventoryBase item)
        {
            lock (items)
                items[item.UUID] = item;
        }

        internal void Remove(LLUUID id)
        {
            lock (items)
            {
                items.Remove(id);
                foreach (InventoryBase child in new List<InventoryBase>(items.Values))
                    if (child.ParentUUID == id)
                        Remove(child.UUID);
            }
        }
    }

    public class InventoryManager
    {
        public delegate void FolderUpdatedCallback(LLUUID folderID);
        public delegate void ItemReceivedCallback(InventoryItem item);
        public delegate bool ObjectOfferedCallback(LLUUID fromAgentID, string fromAgentName, uint parentEstateID, LLUUID regionID, LLVector3 position, DateTime timestamp, AssetType type, LLUUID objectID, bool fromTask);
        public delegate void TaskItemReceivedCallback(LLUUID itemID, LLUUID folderID, LLUUID creatorID, LLUUID assetID, InventoryType type);
        public delegate void ItemCreatedFromAssetCallback(bool success, string status, LLUUID itemID, LLUUID assetID);

        public event FolderUpdatedCallback OnFolderUpdated;
#pragma warning disable 67 // the grid makes no offers of its own: offers come as instant messages
        public event ItemReceivedCallback OnItemReceived;
        public event ObjectOfferedCallback OnObjectOffered;
        public event TaskItemReceivedCallback OnTaskItemReceived;
#pragma warning restore 67

        public InventoryStore Store = new InventoryStore();

        private readonly SecondLife client;

        public InventoryManager(SecondLife client)
        {
            this.client = client;
        }

        private StandInGrid Grid
        {
            get { return StandInGrid.Current; }
        }

        public LLUUID FindFolderForType(AssetType type)
        {
            foreach (InventoryBase item in Store.GetContents(Store.RootFolder))
                if (item is InventoryFolder && ((InventoryFolder)item).PreferredType == type)
                    return item.UUID;
            return Store.RootFolder.UUID;
        }

        /// <summary>Asks the grid for a folder's contents; OnFolderUpdated tells when they are in the store.</summary>
        public void RequestFolderContents(LLUUID folder, LLUUID owner, bool folders, bool items, InventorySortOrder order)
        {
            if (!client.Network.Connected)
                return;
            // The owner, folders, items and order arguments are ignored. Every child the grid
            // returns goes into the store at once, folders and items alike, unsorted.
            foreach (InventoryBase item in Grid.FolderContents(client.Network, folder))
                Store.Update(item);
            client.Network.Post(delegate { if (OnFolderUpdated != null) OnFolderUpdated(folder); });
        }

        public void RemoveFolder(LLUUID folder)
        {
            if (client.Network.Connected && Grid.RemoveFolder(client.Network, folder))
                Store.Remove(folder);
        }

        public void RequestCreateItemFromAsset(byte[] data, string name, string description, AssetType assetType, InventoryType invType, LLUUID folder, ItemCreatedFromAssetCallback callback)
        {
            if (!client.Network.Connected)
                return;
            InventoryItem item = Grid.CreateItem(client.Network, data, name, assetType, folder);
            Store.Update(item);
            // This always reports success with an empty status, and description and invType are
            // ignored.
            client.Network.Post(delegate { callback(true, "", item.UUID, item.AssetUUID); });
        }

        /// <summary>Rezzes an inventory item into the region at the given position.</summary>
        public void RequestRezFromInventory(Simulator simulator, LLQuaternion rotation, LLVector3 position, InventoryItem item)
        {
            // The simulator argument is ignored. The rez goes to StandInGrid.Current whichever
            // simulator is passed.
            if (client.Network.Connected)
                Grid.Rez(client.Network, item, position, rotation);
        }
    }
}
