// Replacement for the libsecondlife managers of avatars, friends, regions, groups, search and
// assets: each asks the stand-in grid and raises the events the program listens to.
using System;
using System.Collections.Generic;
using libsecondlife.Utilities;

namespace libsecondlife
{
    public class AvatarManager
    {
        public delegate void PointAtCallback(LLUUID sourceID, LLUUID targetID, LLVector3d targetPos, PointAtType pointType, float duration, LLUUID id);
        public delegate void AvatarNamesCallback(Dictionary<LLUUID, string> names);
        public delegate void AvatarAnimationCallback(LLUUID avatarID, List<LLUUID> animations);

        public event PointAtCallback OnPointAt;
        public event AvatarNamesCallback OnAvatarNames;
        /// <summary>The animations an avatar plays now, each time they change.</summary>
        public event AvatarAnimationCallback OnAvatarAnimation;

        private readonly SecondLife client;

        public AvatarManager(SecondLife client)
        {
            this.client = client;
        }

        public void RequestAvatarNames(List<LLUUID> ids)
        {
            Dictionary<LLUUID, string> names = new Dictionary<LLUUID, string>();
            foreach (LLUUID id in ids)
                names[id] = StandInGrid.Current.NameOf(id);
            client.Network.Post(delegate { if (OnAvatarNames != null) OnAvatarNames(names); });
        }

        internal void RaiseAnimations(LLUUID avatar, List<LLUUID> animations)
        {
            if (OnAvatarAnimation != null) OnAvatarAnimation(avatar, animations);
        }

        internal void RaisePointAt(LLUUID source, LLUUID target, LLVector3d position)
        {
            // Always passes Select, a zero duration and a fresh random ID, where the library takes
            // these from the viewer effect it received.
            if (OnPointAt != null) OnPointAt(source, target, position, PointAtType.Select, 0, LLUUID.Random());
        }
    }

    public class FriendsManager
    {
        public delegate void FriendOnlineEvent(FriendInfo friend);
        public delegate void FriendOfflineEvent(FriendInfo friend);
        public delegate void FriendshipTerminatedEvent(LLUUID agentID, string agentName);

        public event FriendOnlineEvent OnFriendOnline;
        public event FriendOfflineEvent OnFriendOffline;
        public event FriendshipTerminatedEvent OnFriendshipTerminated;

        internal List<FriendInfo> Friends = new List<FriendInfo>();

        public FriendsManager(SecondLife client)
        {
        }

        public List<FriendInfo> FriendsList()
        {
            lock (Friends)
                return new List<FriendInfo>(Friends);
        }

        internal void RaiseOnline(FriendInfo friend, bool online)
        {
            if (online && OnFriendOnline != null) OnFriendOnline(friend);
            if (!online && OnFriendOffline != null) OnFriendOffline(friend);
        }

        internal void RaiseTerminated(LLUUID id, string name)
        {
            if (OnFriendshipTerminated != null) OnFriendshipTerminated(id, name);
        }
    }

    public class GridManager
    {
        public delegate void GridRegionCallback(GridRegion region);

        public event GridRegionCallback OnGridRegion;

        private readonly SecondLife client;

        public GridManager(SecondLife client)
        {
            this.client = client;
        }

        /// <summary>Looks a region up by name on the map; false when the grid has none of that name.</summary>
        public bool GetGridRegion(string name, GridLayerType layer, out GridRegion region)
        {
            bool found = StandInGrid.Current.FindRegion(name, out region);
            if (found)
            {
                GridRegion reply = region;
                client.Network.Post(delegate { if (OnGridRegion != null) OnGridRegion(reply); });
            }
            return found;
        }
    }

    public class GroupManager
    {
        public delegate void CurrentGroupsCallback(Dictionary<LLUUID, Group> groups);

        public event CurrentGroupsCallback OnCurrentGroups;

        private readonly SecondLife client;

        public GroupManager(SecondLife client)
        {
            this.client = client;
        }

        public void RequestJoinGroup(LLUUID group)
        {
            StandInGrid.Current.JoinGroup(client.Network, group, true);
        }

        public void LeaveGroup(LLUUID group)
        {
            StandInGrid.Current.JoinGroup(client.Network, group, false);
        }

        public void Invite(LLUUID group, List<LLUUID> roles, LLUUID person)
        {
            StandInGrid.Current.Record(client.Network, "invites " + StandInGrid.Current.NameOf(person) + " to group " + StandInGrid.Current.GroupName(group));
        }

        internal void RaiseCurrentGroups(Dictionary<LLUUID, Group> groups)
        {
            if (OnCurrentGroups != null) OnCurrentGroups(groups);
        }
    }

    public class DirectoryManager
    {
        public enum DirFindFlags
        {
            People = 1, Groups = 16
        }

        public struct GroupSearchData
        {
            public LLUUID GroupID;
            public string GroupName;
        }

        public delegate void DirGroupsReplyCallback(LLUUID queryID, List<GroupSearchData> matchedGroups);

        public event DirGroupsReplyCallback OnDirGroupsReply;

        private readonly SecondLife client;

        public DirectoryManager(SecondLife client)
        {
            this.client = client;
        }

        /// <summary>
        /// The flags and queryStart are ignored: every match comes back in one reply.
        /// </summary>
        public LLUUID StartGroupSearch(DirFindFlags flags, string searchText, int queryStart)
        {
            LLUUID query = LLUUID.Random();
            List<GroupSearchData> found = StandInGrid.Current.SearchGroups(client.Network, searchText);
            client.Network.Post(delegate { if (OnDirGroupsReply != null) OnDirGroupsReply(query, found); });
            return query;
        }
    }

    public class AssetManager
    {
        public delegate void ImageReceivedCallback(ImageDownload image, AssetTexture asset);

        public event ImageReceivedCallback OnImageReceived;

        private readonly SecondLife client;

        public AssetManager(SecondLife client)
        {
            this.client = client;
        }

        /// <summary>
        /// Type, priority and discard level are ignored; each image arrives whole in a single
        /// OnImageReceived event.
        /// </summary>
        public void RequestImages(List<ImageRequest> requests)
        {
            foreach (ImageRequest request in requests)
            {
                ImageDownload image = new ImageDownload();
                image.ID = request.ImageID;
                image.AssetData = StandInGrid.Current.Texture(client.Network, request.ImageID);
                AssetTexture asset = new AssetTexture();
                asset.AssetData = image.AssetData;
                client.Network.Post(delegate { if (OnImageReceived != null) OnImageReceived(image, asset); });
            }
        }
    }
}
