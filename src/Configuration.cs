/*
 * Keeps the list of bot accounts and the HTTP settings, reading them from and writing them to
 * settings.conf. Load streams the XML using section flags and the name of the last opened element,
 * collecting each Bot element's text into a BotConfig that goes through AddBot, which drops
 * accounts with the same name and raises OnBotAdded. Save writes the same element names back, so
 * the two methods must change together. BotConfig's Communicationenabled setter saves the file
 * only once Program.rg.Loaded is true.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;

namespace RenriVex
{
    public class Configuration
    {
        /// <summary>
        /// Holds at most one entry per first and last name pair compared without case, as AddBot
        /// enforces.
        /// </summary>
        protected List<BotConfig> botconfigs = new List<BotConfig>();

        public HttpConfig Httpconfig = new HttpConfig();

        protected XmlTextReader xreader = null;
        protected XmlTextWriter xwriter = null;

        /// <summary>
        /// Set at the end of Load whether or not the file could be read.
        /// </summary>
        public bool Loaded = false;

        public delegate void BotAddedHandler(List<BotConfig> botconfig);
        /// <summary>
        /// Handlers receive the configuration's own list object, so later changes to it are visible
        /// to them.
        /// </summary>
        public event BotAddedHandler OnBotAdded;

        #region publiclist

        public Configuration()
        {
        }

        
        public List<BotConfig> GetBotConfigs()
        {
            return botconfigs;
        }

        public void Load()
        {
            // Clearing first makes a reload replace the list instead of extending it; OnBotAdded
            // still fires once per bot read.
            botconfigs.Clear();

            xreader = new XmlTextReader("settings.conf");

            string firstname = "";
            string lastname = "";
            string owner = "";
            string password = "";
            string pandoraID = "";
            string elementName = "";
            // Defaults for any Bot element that lacks these children; they are restored after each
            // Bot so values never carry into the next one.
            string startlocation = "last";
            string grid = "Main";

            bool communicationenabled = false;

            bool botsection = false;
            bool httpsection = false;

            try
            {
                while (xreader.Read())
                {
                    // A section flag becomes true on its start tag and false on its end tag,
                    // because only the Element node type sets it.
                    if (xreader.Name == "Bots") botsection = xreader.NodeType == XmlNodeType.Element;
                    else if (xreader.Name == "Http") httpsection = xreader.NodeType == XmlNodeType.Element;
                    else
                    {
                        if (botsection)
                        {
                            // Text nodes belong to the element named in elementName, which was set
                            // when that element's start tag was read at the bottom of the loop.
                            if (xreader.NodeType == XmlNodeType.Text)
                            {
                                // Only the exact text "True", as bool.ToString writes it in Save,
                                // enables communication; "true" or "yes" leave it false.
                                if (elementName == "firstname") firstname = xreader.Value;
                                else if (elementName == "lastname") lastname = xreader.Value;
                                else if (elementName == "botowner") owner = xreader.Value;
                                else if (elementName == "passw") password = xreader.Value;
                                else if (elementName == "startlocation") startlocation = xreader.Value;
                                else if (elementName == "grid") grid = xreader.Value;
                                else if (elementName == "communicationenabled") communicationenabled = true.ToString() == xreader.Value;
                                else if (elementName == "pandoraid") pandoraID = xreader.Value;
                            }

                            // The closing Bot tag is what commits a record, so a Bot element cut
                            // off by an XML error is never added.
                            if (xreader.Name == "Bot" && xreader.NodeType == XmlNodeType.EndElement)
                            {
                                BotConfig bot = new BotConfig(firstname, lastname, password, owner, startlocation, pandoraID);
                                bot.GridServer = grid;
                                bot.Communicationenabled = communicationenabled;

                                AddBot(bot);

                                firstname = "";
                                lastname = "";
                                owner = "";
                                startlocation = "last";
                                grid = "Main";
                                password = "";
                                pandoraID = "";
                                communicationenabled = false;
                            }
                        }
                        else if (httpsection)
                        {
                            if (xreader.NodeType == XmlNodeType.Text)
                            {
                                if (elementName == "username") Httpconfig.username = xreader.Value;
                                else if (elementName == "password") Httpconfig.password = xreader.Value;
                                else if (elementName == "port")
                                {
                                    // A port that is not an integer, such as "eighty", falls back
                                    // to 80; a missing port element keeps the HttpConfig default.
                                    if (!int.TryParse(xreader.Value, out Httpconfig.port))
                                    {
                                        Httpconfig.port = 80;
                                    }
                                }
                            }
                        }
                    }

                    if (xreader.NodeType == XmlNodeType.Element)
                    {
                        // Updated after the checks above so the next Text node is matched against
                        // this element; end tags do not reset it.
                        elementName = xreader.Name;
                    }
                }
            }
            catch (FileNotFoundException)
            {
            }
            catch (IOException)
            {
            }
            catch (XmlException)
            {

            }

            // A read or XML error stops parsing without a message, keeping the bots and HTTP
            // values read before it.
            xreader.Close();
            Loaded = true;
        }

        public void Save()
        {
            // Overwrites settings.conf in the system's default encoding; no formatting is set, so
            // the XML is written without indentation.
            xwriter = new XmlTextWriter("settings.conf", Encoding.Default);

            // Load does not check the root element's name, only Http, Bots, Bot and their
            // children.
            xwriter.WriteStartElement("", "thoysbot", "");

            xwriter.WriteStartElement("", "Http", "");
            xwriter.WriteStartElement("", "username", "");
            xwriter.WriteString(Httpconfig.username);
            xwriter.WriteEndElement();
            xwriter.WriteStartElement("", "password", "");
            xwriter.WriteString(Httpconfig.password);
            xwriter.WriteEndElement();
            xwriter.WriteStartElement("", "port", "");
            xwriter.WriteString(Httpconfig.port.ToString());
            xwriter.WriteEndElement();
            xwriter.WriteEndElement();


            // Each field is written under the element name Load expects, such as passw for the
            // password and botowner for the owner.
            xwriter.WriteStartElement("", "Bots", "");
            foreach (BotConfig bot in botconfigs)
            {
                xwriter.WriteStartElement("", "Bot", "");

		        xwriter.WriteStartElement("","firstname","");
		        xwriter.WriteString(bot.FirstName);
		        xwriter.WriteEndElement();

                xwriter.WriteStartElement("", "lastname", "");
                xwriter.WriteString(bot.LastName);
		        xwriter.WriteEndElement();

                xwriter.WriteStartElement("", "passw", "");
                xwriter.WriteString(bot.PassWord);
		        xwriter.WriteEndElement();

                xwriter.WriteStartElement("", "botowner", "");
                xwriter.WriteString(bot.BotOwner);
		        xwriter.WriteEndElement();
                
                xwriter.WriteStartElement("", "startlocation", "");
                xwriter.WriteString(bot.StartLocation);
		        xwriter.WriteEndElement();
                
                xwriter.WriteStartElement("", "grid", "");
                xwriter.WriteString(bot.GridServer);
		        xwriter.WriteEndElement();

		        xwriter.WriteStartElement("","pandoraid","");
		        xwriter.WriteString(bot.PandoraID);
		        xwriter.WriteEndElement();

                xwriter.WriteStartElement("", "communicationenabled", "");
                // bool.ToString writes True or False, the exact form Load compares against.
                xwriter.WriteString(bot.Communicationenabled.ToString());
		        xwriter.WriteEndElement();

		        xwriter.WriteEndElement();
            }
	        xwriter.WriteEndElement();

	        xwriter.WriteEndElement();

            xwriter.Flush();
            xwriter.Close();
        }

        /// <summary>
        /// Removes any existing account with the same first and last name, ignoring case, then
        /// appends the new one, so a replaced entry moves to the end: adding "john smith" to [John
        /// Smith, Ann Lee] gives [Ann Lee, john smith]. The loop runs backwards so a removal does
        /// not shift entries still to be checked. OnBotAdded fires on every call, even when the
        /// count is unchanged.
        /// </summary>
        public void AddBot(BotConfig bot)
        {
            //replace if exists
            for (int i = botconfigs.Count-1; i >=0; i--)
            {
                //remove duplicate accounts.
                if (botconfigs[i].FirstName.ToLower() == bot.FirstName.ToLower()
                    && botconfigs[i].LastName.ToLower() == bot.LastName.ToLower())
                {
                    botconfigs.Remove(botconfigs[i]);
                }
            }

            botconfigs.Add(bot);
            if (OnBotAdded != null)
            {
                OnBotAdded(botconfigs);
            }
        }

        #endregion

    }

    /// <summary>
    /// HTTP settings taken from the Http section; the constructor's values stay for any element the
    /// file does not give.
    /// </summary>
    public class HttpConfig
    {
        public string username;
        public string password;
        public int port;

        public HttpConfig()
        {
            this.port = 80;
            this.username = "admin";
            this.password = "admin";
        }
    }


    /// <summary>
    /// One bot account. Every constructor trims its string inputs, so a null argument throws;
    /// GridServer stays "Main" unless it is set after construction.
    /// </summary>
    public class BotConfig
    {
        public string FirstName = "";
        public string LastName = "";
        public string PassWord = "";
        public string BotOwner = "";
        public string PandoraID = "";
        public string StartLocation = "";
        public string GridServer = "Main";


        /// <summary>
        /// Backing field for Communicationenabled, whose setter also saves the configuration.
        /// </summary>
        bool communicationenabled = false;

        /// <summary>
        /// Treats the argument as a full name, with empty password and owner, start location "last"
        /// and an empty PandoraID.
        /// </summary>
        public BotConfig(string name)
            : this(name, "", "", "last", "")
        {

        }

        public BotConfig(string name, string password, string botowner, string startlocation) : this(name, password, botowner, startlocation, "")
        {
        }

        

        public BotConfig(string name, string password, string botowner, string startlocation, string pandoraid)
        {
            // Splits on single spaces: "John Smith" gives John and Smith, "John" leaves LastName
            // empty, and words after the second are dropped.
            string[] names = name.Split(' ');
            if (names.Length > 0)
            {
                this.FirstName = names[0].Trim();
            }
            if (names.Length > 1)
            {
                this.LastName = names[1].Trim();
            }

            this.BotOwner = botowner.Trim();
            this.PandoraID = pandoraid.Trim();
            this.StartLocation = startlocation.Trim();
            this.PassWord = password.Trim();
        }

        /// <summary>
        /// Load uses this constructor with each element's text.
        /// </summary>
        public BotConfig(string firstname, string lastname, string password, string botowner, string startlocation, string pandoraid)
        {
            this.FirstName = firstname.Trim();
            this.LastName = lastname.Trim();
            this.BotOwner = botowner.Trim();
            this.PandoraID = pandoraid.Trim();
            this.StartLocation = startlocation.Trim();
            this.PassWord = password.Trim();
        }
   

        public override string ToString()
        {
            return FirstName+" "+LastName;
        }

        /// <summary>
        /// Accepts exactly two space-separated parts only; "John  Smith" with two spaces splits
        /// into three and returns false, leaving both names unchanged.
        /// </summary>
        public bool ParseFullName(string fullname)
        {
            string[] names = fullname.Split(' ');
            if (names.Length == 2)
            {
                this.FirstName = names[0].Trim();
                this.LastName = names[1].Trim();
                return true;
            }
            return false;
        }
        public bool Communicationenabled
        {
            get
            {
                return communicationenabled;
            }
            set
            {
                communicationenabled = value;
                // Once Program.rg has loaded, every change rewrites the whole file; before that
                // the value is only stored.
                if (Program.rg.Loaded)
                {
                    Program.rg.Save();
                }
            }
        }
    }
}
