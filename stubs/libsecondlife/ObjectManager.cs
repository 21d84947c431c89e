// Replacement for the libsecondlife ObjectManager and AppearanceManager: the prims and avatars of
// the region arrive from the stand-in grid as the events the program handles; changes the bot
// makes to objects and to its looks go to the grid.
using System.Collections.Generic;
using libsecondlife.Packets;
using libsecondlife.Utilities;

namespace libsecondlife
{
    /// <summary>
    /// Stands in for the object and appearance managers by wiring them to StandInGrid.Current.
    /// Constructing ObjectManager puts it in client.Network.Objects, and its name, texture,
    /// permission and delete calls go to the grid. The grid drives it back through the internal
    /// Raise methods, which fire the public events for the current simulator. A locked dictionary
    /// tracks avatars by local ID from RaiseNewAvatar until RaiseKilled. RaiseSitChanged ignores
    /// avatars missing from that dictionary, and otherwise updates seat, parent and position before
    /// raising its event. AppearanceManager passes wearables, outfits, attaching and detaching to
    /// the grid only while connected. VisualParams builds 218 parameters ranging 0 to 255, except
    /// one.
    /// </summary>
    public class ObjectManager
    {
        public delegate void NewPrimCallback(Simulator simulator, Primitive prim, ulong regionHandle, ushort timeDilation);
        public delegate void NewAvatarCallback(Simulator simulator, Avatar avatar, ulong regionHandle, ushort timeDilation);
        public delegate void NewAttachmentCallback(Simulator simulator, Primitive prim, ulong regionHandle, ushort timeDilation);
        public delegate void ObjectUpdatedCallback(Simulator simulator, ObjectUpdate update, ulong regionHandle, ushort timeDilation);
        public delegate void ObjectPropertiesFamilyCallback(Simulator simulator, LLObject.ObjectPropertiesFamily properties);
        public delegate void KillObjectCallback(Simulator simulator, uint objectID);
        public delegate void AvatarSitChanged(Simulator simulator, Avatar avatar, uint sittingOn, uint oldSeat);

        public event NewPrimCallback OnNewPrim;
        public event NewAvatarCallback OnNewAvatar;
        public event ObjectUpdatedCallback OnObjectUpdated;
        public event KillObjectCallback OnObjectKilled;
        public event AvatarSitChanged OnAvatarSitChanged;
#pragma warning disable 67 // the grid sends no attachments and no object properties
        public event NewAttachmentCallback OnNewAttachment;
        public event ObjectPropertiesFamilyCallback OnObjectPropertiesFamily;
#pragma warning restore 67

        private readonly SecondLife client;
        // the avatars handed to the program, kept up to date as the library tracks them
        private readonly Dictionary<uint, Avatar> avatars = new Dictionary<uint, Avatar>();

        public ObjectManager(SecondLife client)
        {
            this.client = client;
            client.Network.Objects = this;
        }

        public void SetName(Simulator simulator, uint localID, string name)
        {
            StandInGrid.Current.SetName(client.Network, localID, name);
        }

        public void SetTextures(Simulator simulator, uint localID, LLObject.TextureEntry textures)
        {
            StandInGrid.Current.SetTextures(client.Network, localID, textures);
        }

        public void SetPermissions(Simulator simulator, List<uint> localIDs, PermissionWho who, PermissionMask permissions, bool set)
        {
            foreach (uint localID in localIDs)
                StandInGrid.Current.Record(client.Network, (set ? "allows " : "denies ") + permissions + " to " + who + " on " + StandInGrid.Current.NameOf(localID));
        }

        /// <summary>Deletes an object of the region (it goes to the owner's trash).</summary>
        public void DeleteObject(Simulator simulator, uint localID)
        {
            StandInGrid.Current.Delete(client.Network, localID);
        }

        internal void RaiseNewPrim(Primitive prim)
        {
            if (OnNewPrim != null) OnNewPrim(client.Network.CurrentSim, prim, prim.RegionHandle, 0);
        }

        internal void RaiseNewAvatar(Avatar avatar)
        {
            lock (avatars)
                avatars[avatar.LocalID] = avatar;
            if (OnNewAvatar != null) OnNewAvatar(client.Network.CurrentSim, avatar, client.Network.CurrentSim.Handle, 0);
        }

        internal void RaiseUpdate(ObjectUpdate update)
        {
            if (OnObjectUpdated != null) OnObjectUpdated(client.Network.CurrentSim, update, client.Network.CurrentSim.Handle, 0);
        }

        internal void RaiseKilled(uint localID)
        {
            lock (avatars)
                avatars.Remove(localID);
            if (OnObjectKilled != null) OnObjectKilled(client.Network.CurrentSim, localID);
        }

        internal void RaiseSitChanged(uint avatarID, uint seat, LLVector3 position)
        {
            Avatar avatar;
            lock (avatars)
            {
                if (!avatars.TryGetValue(avatarID, out avatar))
                    return;
            }
            uint old = avatar.SittingOn;
            avatar.SittingOn = seat;
            avatar.ParentID = seat;
            avatar.Position = position;
            if (OnAvatarSitChanged != null) OnAvatarSitChanged(client.Network.CurrentSim, avatar, seat, old);
        }
    }

    /// <summary>The visual parameters of an avatar shape, in the order their values are sent.</summary>
    public static class VisualParams
    {
        public class VisualParam
        {
            public float MinValue, MaxValue;
        }

        public static readonly List<VisualParam> Params = MakeParams();

        private static List<VisualParam> MakeParams()
        {
            List<VisualParam> list = new List<VisualParam>();
            for (int i = 0; i < 218; i++)
            {
                VisualParam param = new VisualParam();
                param.MinValue = 0;
                param.MaxValue = 255;
                if (i == 33)
                {
                    // the height
                    param.MinValue = -2.3f;
                    param.MaxValue = 2f;
                }
                list.Add(param);
            }
            return list;
        }
    }

    public class AppearanceManager
    {
        public delegate void AppearanceUpdatedCallback(LLObject.TextureEntry te);

#pragma warning disable 67 // the grid bakes no textures
        public event AppearanceUpdatedCallback OnAppearanceUpdated;
#pragma warning restore 67

        private readonly SecondLife client;

        public AppearanceManager(SecondLife client, AssetManager assets)
        {
            this.client = client;
        }

        /// <summary>Asks the grid for the worn items; they come back as an AgentWearablesUpdate.</summary>
        public void SetPreviousAppearance(bool bake)
        {
            if (client.Network.Connected)
                StandInGrid.Current.SendWearables(client.Network);
        }

        /// <summary>Wears the clothing and body parts of an inventory folder.</summary>
        public void WearOutfit(LLUUID folder, bool bake)
        {
            if (client.Network.Connected)
                StandInGrid.Current.WearOutfit(client.Network, folder);
        }

        /// <summary>Attaches an object of the inventory to the avatar.</summary>
        public void Attach(InventoryItem item, AttachmentPoint attachPoint)
        {
            if (client.Network.Connected)
                StandInGrid.Current.Record(client.Network, "attaches " + item.Name + " to " + attachPoint);
        }

        /// <summary>Detaches an attached object; it goes back to the inventory.</summary>
        public void Detach(InventoryItem item)
        {
            if (client.Network.Connected)
                StandInGrid.Current.Record(client.Network, "detaches " + item.Name);
        }
    }
}
