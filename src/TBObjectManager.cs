/*
 * Extends ObjectManager by subscribing its own handlers to the base events in the constructor, and
 * uses them to keep the bot's caches in step. Client.SimPrims holds primitives keyed by local ID
 * for each simulator, and Client.AvatarList holds avatars by local ID. Updates copy position and
 * motion into the cached entries, kill messages drop entries, and property replies are attached by
 * UUID. The same handlers drive the bot's pending sit (Client.SitAfterPlace and
 * Client.SitAfterUserID), forced re-sitting and the follow state in Client.botfollow. New prims
 * carrying the CreateSelected flag raise OnPrimCreated, which dresses a freshly rezzed map prim.
 */
using System;
using System.Collections.Generic;
using libsecondlife;
using RenriVex;

namespace RenriVex
{
    public class TBObjectManager : ObjectManager
    {
        /// <summary>
        /// Signature of OnPrimCreated, which NewPrimOverwrite raises for prims created selected.
        /// </summary>
        public delegate void PrimCreatedCallback(Simulator simulator, Primitive prim);
        public BotCore Client;
        private enum OptProfileCurve
        {
            Square = 0,
            Circle,
            Circle2,
            EqualTriangle,
            RightTriangle
        }

        private enum OptPathCurve
        {
            Line = 0,
            Circle,
            Circle2,
            Tube,
            Test,
            Test2,
            Test3,
            Wacky,
            Default
        }
        /// <summary>
        /// Raised after the prim is stored in Client.SimPrims, so subscribers can already look it
        /// up by local ID. The constructor attaches PrimCreated to it.
        /// </summary>
        public event PrimCreatedCallback OnPrimCreated;

        public TBObjectManager(BotCore client)
            : base(client)
        {
            Client = client;
            OnPrimCreated += PrimCreated;
            OnNewPrim += NewPrimOverwrite;
            OnObjectUpdated += ObjectUpdateOverwrite;
            OnObjectPropertiesFamily += ObjectPropertiesOverride;
            OnObjectKilled += ObjectKilledOverwrite;
            OnNewAvatar += NewAvatarOverwrite;
            OnNewAttachment += NewAttachmentOverwrite;
            OnAvatarSitChanged += AvatarSittingOverwrite;
        }

        /// <summary>
        /// Reacts only to the bot's own avatar. Reaching the seat recorded in SitAfterPlace clears
        /// the pending sit, so the new-avatar and kill handlers stop trying to sit there.
        /// </summary>
        void AvatarSittingOverwrite(Simulator simulator, Avatar avatar, uint sittingOn, uint oldSeat)
        {
            if (avatar.ID == Client.Self.AgentID)
            {
                // Both operands of & are always evaluated. A SitAfterPlace of 0 means no sit is
                // pending and never counts as reached.
                if (sittingOn == Client.SitAfterPlace & sittingOn != 0)
                {
                    Client.SitAfterPlace = 0;
                    Client.SitAfterUserID = 0;
                }
                LLUUID sitonID = Client.SeatKey(sittingOn);
                // With forceresit set, any seat other than sittarget makes the bot sit on
                // sittarget again, and standing (a zero seat key) counts too. No log message is
                // sent in this mode.
                if (Client.forceresit)
                {
                    if (sitonID != Client.sittarget & Client.sittarget != LLUUID.Zero)
                    {
                        Client.AvSit(Client.sittarget, LLVector3.Zero);
                    }
                }
                else
                {
                    if (sitonID != LLUUID.Zero)
                    {
                        Client.BotEvent(SLBOTEventType.LOGMSG, "sits");
                    }
                    else
                    {
                        Client.BotEvent(SLBOTEventType.LOGMSG, "unsits");
                    }
                }
            }
        }

        /// <summary>
        /// Handles at most one prim each time Client.justrezzedmap is set. It names the prim "Map
        /// of" plus the region name, textures it with the region's map image from the grid lookup,
        /// and clears the flag so later prims are left alone.
        /// </summary>
        void PrimCreated(Simulator simulator, Primitive prim)
        {
            GridRegion reg;
            if (Client.justrezzedmap == true)
            {
                //We give the prim the Map image texture
                Client.Grid.GetGridRegion(simulator.Name, GridLayerType.Objects, out reg);
                SetName(simulator, prim.LocalID, "Map of " + simulator.Name);
                SetTextures(simulator, prim.LocalID, new LLObject.TextureEntry(reg.MapImageID));
                Client.justrezzedmap = false;
            }
        }

        void NewAttachmentOverwrite(Simulator simulator, Primitive prim, ulong regionHandle, ushort timeDilation)
        {
        }

        void NewAvatarOverwrite(Simulator simulator, Avatar avatar, ulong regionHandle, ushort timeDilation)
        {
            // Both the arrival and the removal of the avatar whose local ID is SitAfterUserID make
            // the bot sit on the SitAfterPlace prim, provided that prim is cached for the current
            // simulator.
            if ((avatar.LocalID == Client.SitAfterUserID & Client.SitAfterUserID != 0))
            {
                lock (Client.SimPrims)
                {
                    if (Client.SimPrims.ContainsKey(Client.Network.CurrentSim))
                    {
                        if (Client.SimPrims[Client.Network.CurrentSim].ContainsKey(Client.SitAfterPlace))
                        {
                            Client.AvSit(Client.SimPrims[Client.Network.CurrentSim][Client.SitAfterPlace].ID, LLVector3.Zero);
                        }
                    }
                }
            }
            lock (Client.AvatarList)
            {
                // Stores the avatar by local ID, replacing any earlier entry for the same ID.
                Client.AvatarList[avatar.LocalID] = avatar;
                // Follow is matched by UUID because the local ID is not known until the avatar
                // appears. localkey is saved here so that later updates and kills can match it.
                if (avatar.ID == Client.botfollow.key)
                {
                    if (Client.botfollow.available)
                    {
                        Client.botfollow.enabled = true;
                        Client.botfollow.localkey = avatar.LocalID;
                        Client.botfollow.pos = avatar.Position;
                        Client.botfollow.sitting = Client.IsAvatarSitting(avatar.LocalID);
                        Client.botfollow.sitkey = Client.AvIsSittingOn(avatar.LocalID);
                    }
                }
            }
        }

        void ObjectKilledOverwrite(Simulator simulator, uint objectID)
        {
            if ((objectID == Client.SitAfterUserID & Client.SitAfterUserID != 0))
            {
                lock (Client.SimPrims)
                {
                    if (Client.SimPrims.ContainsKey(Client.Network.CurrentSim))
                    {
                        if (Client.SimPrims[Client.Network.CurrentSim].ContainsKey(Client.SitAfterPlace))
                        {
                            Client.AvSit(Client.SimPrims[Client.Network.CurrentSim][Client.SitAfterPlace].ID, LLVector3.Zero);
                        }
                    }
                }
            }
            // The killed ID is removed from this simulator's prim cache and from AvatarList,
            // whatever kind of object it was.
            lock (Client.SimPrims)
            {
                if (Client.SimPrims.ContainsKey(simulator))
                    if (Client.SimPrims[simulator].ContainsKey(objectID))
                        Client.SimPrims[simulator].Remove(objectID);
            }
            lock (Client.AvatarList)
            {
                if (Client.AvatarList.ContainsKey(objectID))
                    Client.AvatarList.Remove(objectID);
            }
            // If the followed avatar goes away, following is switched off and its seat state is
            // cleared. botfollow.key stays set, so NewAvatarOverwrite can resume following when
            // the avatar reappears.
            if (Client.botfollow.available)
            {
                if (Client.botfollow.localkey == objectID)
                {
                    Client.botfollow.enabled = false;
                    Client.botfollow.sitkey = 0;
                    Client.botfollow.sitting = false;
                }
            }
        }

        void ObjectPropertiesOverride(Simulator simulator, LLObject.ObjectPropertiesFamily props)
        {
            // The prim cache is keyed by local ID while property replies carry a UUID, so every
            // prim in that simulator is scanned, and each match gets the properties.
            lock (Client.SimPrims)
            {
                if (Client.SimPrims.ContainsKey(simulator))
                {
                    foreach (Primitive prim in Client.SimPrims[simulator].Values)
                    {
                        if (prim.ID == props.ObjectID)
                        {
                            prim.PropertiesFamily = props;
                        }
                    }
                }
            }
        }


        void ObjectUpdateOverwrite(Simulator simulator, ObjectUpdate update, ulong regionHandle, ushort timeDilation)
        {
            if (update.Avatar == true)
            {
                // Any avatar update sets the region coordinates from its handle: the high 32 bits
                // become regionX and the low 32 bits regionY. For example, a handle of (256000 <<
                // 32) | 256768 gives 256000 and 256768.
                Client.regionX = (int)(regionHandle >> 32);
                Client.regionY = (int)(regionHandle & 0xFFFFffff);
            }
            // Only entries already cached are updated and unknown local IDs are ignored. New
            // objects enter the caches through NewPrimOverwrite and NewAvatarOverwrite.
            lock (Client.SimPrims)
            {
                if (Client.SimPrims.ContainsKey(simulator))
                {
                    if (Client.SimPrims[simulator].ContainsKey(update.LocalID))
                    {
                        Client.SimPrims[simulator][update.LocalID].Position = update.Position;
                        Client.SimPrims[simulator][update.LocalID].Rotation = update.Rotation;
                    }
                }
            }
            lock (Client.AvatarList)
            {
                if (Client.AvatarList.ContainsKey(update.LocalID))
                {
                    Client.AvatarList[update.LocalID].Position = update.Position;
                    Client.AvatarList[update.LocalID].Rotation = update.Rotation;
                    Client.AvatarList[update.LocalID].Velocity = update.Velocity;
                    Client.AvatarList[update.LocalID].Acceleration = update.Acceleration;
                }
            }
            // While following is enabled, the target position tracks the followed avatar, or the
            // object it sits on while botfollow.sitting is true.
            if (((update.LocalID == Client.botfollow.sitkey & Client.botfollow.sitting) | (update.LocalID == Client.botfollow.localkey)) & Client.botfollow.enabled)
            {
                Client.botfollow.pos = update.Position;
            }
        }

        private void NewPrimOverwrite(Simulator simulator, Primitive prim, ulong regionHandle, ushort timeDilation)
        {
            lock (Client.SimPrims)
            {
                // The dictionary for a simulator is created on that simulator's first prim, with
                // an initial capacity of 10000.
                if (!Client.SimPrims.ContainsKey(simulator))
                    Client.SimPrims[simulator] = new Dictionary<uint, Primitive>(10000);
                // A prim with no region handle is given the handle of the simulator that sent it.
                if (prim.RegionHandle == 0) prim.RegionHandle = simulator.Handle;
                Client.SimPrims[simulator][prim.LocalID] = prim;
            }
            // The event is raised outside the lock, so subscribers may take the SimPrims lock
            // themselves.
            if ((prim.Flags & LLObject.ObjectFlags.CreateSelected) != 0 && OnPrimCreated != null)
            {
                OnPrimCreated(simulator, prim);
            }
        }
        private LLObject.ObjectData DefaultObjectData(Primitive prim, OptPathCurve PrimType)
        {
            LLObject.ObjectData data = new LLObject.ObjectData();
            LLObject.ProfileCurve ProfileType = LLObject.ProfileCurve.Square;
            LLObject.PathCurve PathType;
            // Maps an OptPathCurve choice to a profile and a path type. For example, Tube gives a
            // half-circle profile on a circular path, and values without a case, such as Wacky or
            // Default, fall back to a square on a line.
            switch (PrimType)
            {
                case OptPathCurve.Line:
                    ProfileType = LLObject.ProfileCurve.Square;
                    PathType = LLObject.PathCurve.Line;
                    break;
                case OptPathCurve.Circle:
                    ProfileType = LLObject.ProfileCurve.Circle;
                    PathType = LLObject.PathCurve.Line;
                    break;
                case OptPathCurve.Circle2:
                    ProfileType = LLObject.ProfileCurve.EqualTriangle;
                    PathType = LLObject.PathCurve.Line;
                    break;
                case OptPathCurve.Tube:
                    ProfileType = LLObject.ProfileCurve.HalfCircle;
                    PathType = LLObject.PathCurve.Circle;
                    break;
                case OptPathCurve.Test:
                    ProfileType = LLObject.ProfileCurve.Circle;
                    PathType = LLObject.PathCurve.Circle;
                    break;
                case OptPathCurve.Test2:
                    ProfileType = LLObject.ProfileCurve.Square;
                    PathType = LLObject.PathCurve.Circle;
                    break;
                case OptPathCurve.Test3:
                    ProfileType = LLObject.ProfileCurve.EqualTriangle;
                    PathType = LLObject.PathCurve.Circle;
                    break;
                default:
                    PrimType = OptPathCurve.Line;
                    ProfileType = LLObject.ProfileCurve.Square;
                    PathType = LLObject.PathCurve.Line;
                    break;
            }
            // A straight path becomes Flexible when any of the prim's flexible settings differs
            // from zero.
            if (PathType == LLObject.PathCurve.Line)
            {
                if (!(prim.Flexible.Drag == 0.0f && prim.Flexible.Force == LLVector3.Zero && prim.Flexible.Gravity == 0.0f && prim.Flexible.Softness == 0 && prim.Flexible.Tension == 0.0f && prim.Flexible.Wind == 0.0f))
                {
                    PathType = LLObject.PathCurve.Flexible;
                }
            }
            return data;
        }
    }
}
