// Replacement for the client object and the small managers of the libsecondlife client library.
// The managers are plain fields that the program assigns; they ask the stand-in grid
// (libsecondlife.Utilities.StandInGrid) instead of a network.
using System;

namespace libsecondlife
{
    public class SecondLife
    {
        public NetworkManager Network;
        public Settings Settings;
        public ParcelManager Parcels;
        public AgentManager Self;
        public AvatarManager Avatars;
        public FriendsManager Friends;
        public GridManager Grid;
        public GroupManager Groups;
        public AssetManager Assets;
        public InventoryManager Inventory;
        public DirectoryManager Directory;
        public TerrainManager Terrain;
        public AgentThrottle Throttle;

        public void DebugLog(string message)
        {
            if (Settings != null && Settings.DEBUG)
                Console.WriteLine("[debug] " + message);
        }

        public override string ToString()
        {
            return Self == null ? "" : Self.Name;
        }
    }

    public class Settings
    {
        public string LOGIN_SERVER = "";
        public bool DEBUG, SEND_AGENT_UPDATES, ALWAYS_REQUEST_OBJECTS, ALWAYS_DECODE_OBJECTS, MULTIPLE_SIMS, OBJECT_TRACKING;
        public int LOGIN_TIMEOUT = 60000;

        public Settings(SecondLife client)
        {
        }
    }

    public class ParcelManager
    {
        public ParcelManager(SecondLife client)
        {
        }
    }

    public class TerrainManager
    {
        public TerrainManager(SecondLife client)
        {
        }
    }

    public class AgentThrottle
    {
        public float Wind, Cloud, Land, Task;

        public AgentThrottle(SecondLife client)
        {
        }
    }
}
