/*
 * Wraps a libsecondlife inventory manager created for the bot and hooks four of its events.
 * Incoming object offers are answered according to the bot's busy state, and folder updates are
 * passed on through OnFolderDownloadReceived with that folder's node from the inventory store.
 * Callers reach the wrapped manager through the Inventory field or GetInventoryManager.
 */
using System;

namespace RenriVex
{
    public class TBInventoryManager
    {
        public delegate void FolderDownloadReceivedHandler(object iFolder);
        public event FolderDownloadReceivedHandler OnFolderDownloadReceived;

        /// <summary>
        /// Client is assigned before the library manager is created and hooked, because the offer
        /// handler reads Client.States.
        /// </summary>
        public TBInventoryManager(BotCore client)
        {
            this.Client = client;
            Inventory = new libsecondlife.InventoryManager(client);
            Inventory.OnFolderUpdated += new libsecondlife.InventoryManager.FolderUpdatedCallback(Inventory_OnFolderUpdated);
            Inventory.OnItemReceived += new libsecondlife.InventoryManager.ItemReceivedCallback(Inventory_OnItemReceived);
            Inventory.OnObjectOffered+=new libsecondlife.InventoryManager.ObjectOfferedCallback(Inventory_OnObjectOffered);
            Inventory.OnTaskItemReceived += new libsecondlife.InventoryManager.TaskItemReceivedCallback(Inventory_OnTaskItemReceived);
        }

        bool Inventory_OnObjectOffered(libsecondlife.LLUUID objectID, string objectName, uint parentEstateID, libsecondlife.LLUUID regionID, libsecondlife.LLVector3 position, DateTime timeStamp, libsecondlife.AssetType type, libsecondlife.LLUUID transactionID, bool fromTask)
        {
            // Returns false while the bot is busy and true otherwise; the value goes back to the
            // library as the answer to the offer.
            if (Client.States.IsBusy())
            {
                return false;
            }
            return true;
        }

        void Inventory_OnTaskItemReceived(libsecondlife.LLUUID itemID, libsecondlife.LLUUID folderID, libsecondlife.LLUUID creatorID, libsecondlife.LLUUID assetID, libsecondlife.InventoryType type)
        {
        }

        void Inventory_OnItemReceived(libsecondlife.InventoryItem item)
        {
        }

        #region Private methods

        void Inventory_OnFolderUpdated(libsecondlife.LLUUID folder)
        {
            // The event is raised with no subscriber check, so a handler must be attached before
            // any folder update arrives; the argument is the store entry looked up by the updated
            // folder's ID.
            this.OnFolderDownloadReceived(Inventory.Store[folder]);
        }

        #endregion

        #region Public methods

        public BotCore Client;
        public libsecondlife.InventoryManager Inventory;

        public libsecondlife.InventoryManager GetInventoryManager()
        {
            return Inventory;
        }

        #endregion
    }
}
