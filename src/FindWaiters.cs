using libsecondlife;
using RenriVex;

namespace Professionalbot
{
    /// <summary>
    /// A people search BotCore waits on; key is the query id the reply carries.
    /// </summary>
    public class findpeoplewaiter
    {
        public LLUUID key;
        public string name;
        public PeopleFindAction action;
        public CommunicationInfo comminf;
        public string[] parameters;
    }

    /// <summary>
    /// A group search BotCore waits on.
    /// </summary>
    public class findgroupwaiter
    {
        public LLUUID key;
        public string name;
        public GroupFindAction action;
        public string[] parameters;
    }
}
