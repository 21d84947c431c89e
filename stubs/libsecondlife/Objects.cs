// Replacement for the data classes of the libsecondlife client library (objects, avatars,
// regions, inventory, messages): the members the program reads and writes.
using System;
using System.Collections.Generic;

namespace libsecondlife
{
    public class LLObject
    {
        [Flags]
        public enum ObjectFlags : uint
        {
            /// <summary>
            /// Only three flags are defined in this stub, far fewer than the library has.
            /// </summary>
            None = 0, Touch = 1, CreateSelected = 2
        }

        public enum ProfileCurve
        {
            Circle, Square, EqualTriangle, HalfCircle
        }

        public enum PathCurve
        {
            Line, Circle, Flexible
        }

        /// <summary>
        /// Has no members in this stub.
        /// </summary>
        public class ObjectData
        {
        }

        public class ObjectPropertiesFamily
        {
            public LLUUID ObjectID = LLUUID.Zero;
        }

        public class FlexibleData
        {
            public int Softness;
            public float Gravity, Drag, Wind, Tension;
            public LLVector3 Force = LLVector3.Zero;
        }

        public class TextureEntryFace
        {
            public LLUUID TextureID;
            public LLColor RGBA = new LLColor(1, 1, 1, 1);

            public TextureEntryFace(LLUUID textureID)
            {
                TextureID = textureID;
            }
        }

        /// <summary>The default texture of an object and the faces that differ from it (null where
        /// a face has no texture of its own).</summary>
        public class TextureEntry
        {
            public TextureEntryFace DefaultTexture;
            public TextureEntryFace[] FaceTextures = new TextureEntryFace[8];

            public TextureEntry(LLUUID defaultTexture)
            {
                DefaultTexture = new TextureEntryFace(defaultTexture);
            }
        }

        public LLUUID ID = LLUUID.Zero;
        public uint LocalID;
        public uint ParentID;
        public ulong RegionHandle;
        public LLVector3 Position;
        public LLQuaternion Rotation = LLQuaternion.Identity;
        public LLVector3 Velocity, Acceleration;
        public LLObject.TextureEntry Textures = new TextureEntry(LLUUID.Zero);
    }

    public class Primitive : LLObject
    {
        public string Name = "Object";
        public LLVector3 Scale = new LLVector3(0.5f, 0.5f, 0.5f);
        public ObjectFlags Flags;
        public ObjectPropertiesFamily PropertiesFamily;
        public FlexibleData Flexible = new FlexibleData();

        internal Primitive Copy()
        {
            return (Primitive)MemberwiseClone();
        }
    }

    public class Avatar : LLObject
    {
        public string Name;
        public uint SittingOn;
        public Simulator CurrentSim;

        internal Avatar Copy()
        {
            return (Avatar)MemberwiseClone();
        }
    }

    public struct ObjectUpdate
    {
        public bool Avatar;
        public uint LocalID;
        public LLVector3 Position, Velocity, Acceleration;
        public LLQuaternion Rotation;
    }

    /// <summary>A region of the grid: one simulator.</summary>
    public class Simulator
    {
        public string Name = "";
        public ulong Handle;
        public LLUUID ID = LLUUID.Random();
        public bool Connected;

        public override string ToString()
        {
            return Name;
        }
    }

    public struct GridRegion
    {
        public string Name;
        public int X, Y;
        public ulong RegionHandle;
        public LLUUID MapImageID;

        public override string ToString()
        {
            return Name + " (" + X + ", " + Y + ") handle " + RegionHandle + " map " + MapImageID + "\r";
        }
    }

    public class Group
    {
        public LLUUID ID;
        public string Name;
    }

    public class FriendInfo
    {
        public LLUUID UUID;
        public string Name;
        public bool IsOnline;
        public bool CanSeeMeOnline;
    }

    public struct InstantMessage
    {
        public LLUUID FromAgentID;
        public string FromAgentName;
        public LLUUID ToAgentID;
        public InstantMessageDialog Dialog;
        public LLUUID IMSessionID;
        public string Message;
    }

    public class LoginParams
    {
        public string FirstName, LastName, Password, UserAgent, Author;
        public string Start = "last";
    }

    public class InventoryBase
    {
        public LLUUID UUID;
        public LLUUID ParentUUID;
        public string Name;
    }

    public class InventoryFolder : InventoryBase
    {
        public AssetType PreferredType = AssetType.Unknown;
    }

    public class InventoryCategory : InventoryBase
    {
    }

    public class InventoryItem : InventoryBase
    {
        public LLUUID AssetUUID = LLUUID.Zero;
    }

    public class InventoryAnimation : InventoryItem { }
    public class InventoryAttachment : InventoryItem { }
    public class InventoryCallingCard : InventoryItem { }
    public class InventoryGesture : InventoryItem { }
    public class InventoryLandmark : InventoryItem { }
    public class InventoryLSL : InventoryItem { }
    public class InventoryNotecard : InventoryItem { }
    public class InventoryObject : InventoryItem { }
    public class InventorySnapshot : InventoryItem { }
    public class InventorySound : InventoryItem { }
    public class InventoryTexture : InventoryItem { }

    public class InventoryWearable : InventoryItem
    {
        public WearableType WearableType;
    }

    public class ImageRequest
    {
        public LLUUID ImageID;
        public ImageType Type;
        public float Priority;
        public int DiscardLevel;

        public ImageRequest(LLUUID imageID, ImageType type, float priority, int discardLevel)
        {
            ImageID = imageID;
            Type = type;
            Priority = priority;
            DiscardLevel = discardLevel;
        }
    }

    public class ImageDownload
    {
        public LLUUID ID;
        public byte[] AssetData;
    }

    public class AssetTexture
    {
        public byte[] AssetData;
    }
}
