/*
 * Extends the library AppearanceManager for one bot connection, driven by three packet callbacks
 * registered in the constructor. An AgentWearablesUpdate refills the Wearables slots and hands
 * them to the bot. SendAgentIsNowWearing later sends those same slots back. Every AvatarAppearance
 * packet is cached by its sender's ID, so SetAppearanceParams can copy a given avatar's texture
 * entry and visual params into an AgentSetAppearance packet; it sends nothing until such a packet
 * for that key has arrived. HardcodedAppearance sends a fixed set of values instead, and both
 * share one serial counter.
 */
using System.Collections.Generic;
using System.Text;
using libsecondlife;
using libsecondlife.Packets;

namespace RenriVex
{
    public class TBAppearanceManager : AppearanceManager
    {
        /// <summary>
        /// The same BotCore passed to the base constructor, kept typed as BotCore so its own
        /// members (NewWearableKeys, DebugLog) can be reached.
        /// </summary>
        BotCore Client;
        /// <summary>
        /// Holds only the latest AvatarAppearance packet per sender ID. A newer packet replaces the
        /// older one. The network callback writes it and SetAppearanceParams reads it, so both take
        /// a lock on it.
        /// </summary>
        private Dictionary<LLUUID, AvatarAppearancePacket> AppearancePackets = new Dictionary<LLUUID, AvatarAppearancePacket>();
        public LLObject.TextureEntry AgentTextureEntry = new LLObject.TextureEntry((LLUUID)"C228D1CF4B5D4BA884F4899A0796AA97");
        /// <summary>
        /// Starts at 30000 and is post-incremented once per AgentSetAppearance packet built here.
        /// The first send carries 30000, the next 30001, and so on, whichever of the two senders
        /// builds it.
        /// </summary>
        private uint serial = 30000;

        /// <summary>
        /// One slot per wearable type byte, 0 through 12. LLUUID.Zero marks an empty slot. An
        /// update naming a type of 13 or more throws an IndexOutOfRangeException inside the
        /// callback.
        /// </summary>
        public LLUUID[] Wearables = new LLUUID[13];

        /// <summary>
        /// The base constructor receives the same client, so base appearance logic and this class
        /// act on one connection.
        /// </summary>
        public TBAppearanceManager(BotCore client, AssetManager assets)
            : base(client, assets)
        {
            Client = client;

            OnAppearanceUpdated += new AppearanceUpdatedCallback(AppearanceManager_OnAppearanceUpdated);

            // Fills every slot with LLUUID.Zero before any packet can arrive, so
            // SendAgentIsNowWearing never sends a null ID.
            Reset();

            // Registered once per instance, so both handlers run for every matching packet on this
            // connection.
            Client.Network.RegisterCallback(PacketType.PacketAck, new NetworkManager.PacketCallback(NetworkManager_OnPacketAck));
            Client.Network.RegisterCallback(PacketType.AvatarAppearance, new NetworkManager.PacketCallback(NetworkManager_OnAvatarAppearance));

           
            Client.Network.RegisterCallback(PacketType.AgentWearablesUpdate,new NetworkManager.PacketCallback(delegate(Packet packet, Simulator simulator)
            {
                AgentWearablesUpdatePacket reply = (AgentWearablesUpdatePacket)packet;

                // Clearing first means a slot that the new packet does not mention becomes Zero
                // instead of keeping an item from an earlier update.
                Reset();

                foreach (AgentWearablesUpdatePacket.WearableDataBlock data in reply.WearableData)
                    Wearables[data.WearableType] = data.ItemID;

                // Passes the array this class keeps reusing, not a copy, after all of the packet's
                // entries are written.
                Client.NewWearableKeys(Wearables);
            }));
        }

        private void AppearanceManager_OnAppearanceUpdated(LLObject.TextureEntry te)
        {
        }

        void NetworkManager_OnPacketAck(Packet packet, Simulator simulator)
        {
            PacketAckPacket ack = (PacketAckPacket)packet;

            
        }
        
        /// <summary>
        /// Sets all 13 slots to LLUUID.Zero. It is called at construction and at the start of each
        /// wearables update.
        /// </summary>
        private void Reset()
        {
            for (int j = 0; j < Wearables.Length; j++)
                Wearables[j] = LLUUID.Zero;
        }


        /// <summary>
        /// Sends all 13 slots in type order, empty ones as LLUUID.Zero. The packet reflects
        /// whatever the last AgentWearablesUpdate left in Wearables, or all Zero if none has
        /// arrived.
        /// </summary>
        public void SendAgentIsNowWearing()
        {
            Client.DebugLog("SendAgentIsNowWearing()");

            AgentIsNowWearingPacket packet = new AgentIsNowWearingPacket();

            packet.AgentData.AgentID = Client.Self.AgentID;
            packet.AgentData.SessionID = Client.Self.SessionID;
            packet.WearableData = new AgentIsNowWearingPacket.WearableDataBlock[13];

            for (int i = 0; i < 13; i++)
            {
                packet.WearableData[i] = new AgentIsNowWearingPacket.WearableDataBlock();
                packet.WearableData[i].WearableType = (byte)i;
                packet.WearableData[i].ItemID = Wearables[i];
            }

            Client.Network.SendPacket(packet);
        }

        public void UpdateAppearance()
        {
            // Returns silently when the current simulator is not connected. Otherwise the work is
            // left to the base SetPreviousAppearance.
            if (!Client.Network.CurrentSim.Connected) return;
            SetPreviousAppearance(false);
        }

        public void SetAppearanceParams(LLUUID Agentkey)
        {
            // With no cached packet for Agentkey, the method returns without sending and without
            // reporting anything.
            lock (AppearancePackets)
                if (AppearancePackets.ContainsKey(Agentkey))
                {
                    AgentSetAppearancePacket realpacket = new AgentSetAppearancePacket();

                    realpacket.AgentData.AgentID = Client.Self.AgentID;
                    realpacket.AgentData.SessionID = Client.Self.SessionID;

                    realpacket.AgentData.SerialNum = serial++;

                    realpacket.VisualParam = new AgentSetAppearancePacket.VisualParamBlock[218];

                    // The texture entry byte array is taken from the cached packet of the chosen
                    // avatar as is.
                    realpacket.ObjectData.TextureEntry = AppearancePackets[Agentkey].ObjectData.TextureEntry;


                    // Copies one ParamValue per entry of the base class's VisualParams.Params,
                    // index by index, from the cached packet into the new blocks.
                    for (int j = 0; j < VisualParams.Params.Count; j++)
                    {
                        realpacket.VisualParam[j] = new AgentSetAppearancePacket.VisualParamBlock();
                        realpacket.VisualParam[j].ParamValue = AppearancePackets[Agentkey].VisualParam[j].ParamValue;
                    }


                    // Slot 33 is read as the height parameter, its raw byte 0 to 255.
                    float height = realpacket.VisualParam[33].ParamValue;
                   // Width and depth are fixed at 0.45 and 0.6. Height grows linearly from 1.50856: a
                   // raw value of 255 gives 1.50856 + 0.5169461 = 2.0255061.
                   realpacket.AgentData.Size =new LLVector3(0.45f,0.6f,1.50856f + ((height/255) * 0.5169461f));
                   // Raw height 128 gives 1.50856 + (128/255) × 0.5169461 ≈ 1.76805. The packet is
                   // sent while the AppearancePackets lock is still held.
                   Client.Network.SendPacket(realpacket);
                }

        }


        /// <summary>
        /// Sends one AgentSetAppearance packet built entirely from constants here. It does not read
        /// Wearables or AppearancePackets, but it does advance the shared serial.
        /// </summary>
        public void HardcodedAppearance()
        {

            AgentSetAppearancePacket body = new AgentSetAppearancePacket();

            body.AgentData.AgentID = Client.Self.AgentID;
            body.AgentData.SessionID = Client.Self.SessionID;
            
            body.AgentData.SerialNum = serial++;
            // Size is given directly and is not computed from slot 33 as in SetAppearanceParams.
            body.AgentData.Size = new LLVector3(0.45f, 0.6f, 1.986565f);

            body.VisualParam = new AgentSetAppearancePacket.VisualParamBlock[218];

            string textureEntry = "wijRz0tdS6iE9ImaB5aql4GAAIdWXRFk4sNIWem+q4PVhYPAALEF9g8V3JWZzIYrP5MXdD6gAJABsl1I8A7APhv2NzNqWfuQAFSu8lK1rdMhAXqhKXiOs9aIAJlvtJTwgqyn+4kWOxiqq+GEADI026I0CCd+lDCPeMrD3jOCAIk4by3Sli7/3DaXxODY5dGBADT3SI8gLG8uOHPGuvZmYThAUTyu7udje3xPPeCYvByqzCCJDLlIAYNfYqd15l2n8fYFEBnDc3vKnnH66NtTu4MaRPkIZSLnTRZgTn+2AW9IwWWadwKsCj23E3nJuwNoouECDri6AWyiKtR80sJVYxotyp/tR0kAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA=";

            ASCIIEncoding encoding = new ASCIIEncoding();
            // ASCIIEncoding turns each character of the string into one byte of TextureEntry, so
            // the byte count equals the string length.
            body.ObjectData.TextureEntry = encoding.GetBytes(textureEntry);
          
             

            // All 218 blocks are created before any ParamValue is set. Assigning to a null element
            // would throw, and a null block could not be serialized.
            for (int j = 0; j < 218; j++)
                body.VisualParam[j] = new AgentSetAppearancePacket.VisualParamBlock();

           

            // Every slot from 0 through 217 gets an explicit byte below. The hex literal is the
            // value used and the trailing comment gives it in decimal.
            body.VisualParam[0].ParamValue = 0x30;  // 48;
            body.VisualParam[1].ParamValue = 0x33;  // 51; 
            body.VisualParam[2].ParamValue = 0x44;  // 68; 
            body.VisualParam[3].ParamValue = 0x17;  //23;
             
            body.VisualParam[4].ParamValue = 0x4a;   //74; 
            body.VisualParam[5].ParamValue = 0x56;   // 86; 
            body.VisualParam[6].ParamValue = 0x3f;   //63; 
            body.VisualParam[7].ParamValue = 0x53;   //83; 
            body.VisualParam[8].ParamValue = 0x30;   //48 ; 
            body.VisualParam[9].ParamValue = 0x2a;   //42; 
            body.VisualParam[10].ParamValue = 0x00;   //0; 
            body.VisualParam[11].ParamValue = 0xa4;  // 164; 
            body.VisualParam[12].ParamValue = 0x26;  // 38; 
            body.VisualParam[13].ParamValue = 0x00;  // 0; 
            body.VisualParam[14].ParamValue = 0x53;  // 83;
            body.VisualParam[15].ParamValue = 0x72; // 114; 
            body.VisualParam[16].ParamValue = 0x9e;  // 158; 
            body.VisualParam[17].ParamValue = 0x47;  // 71; 
            body.VisualParam[18].ParamValue = 0x55;  // 85; 
            body.VisualParam[19].ParamValue = 0x3d;  // 61; 
            body.VisualParam[20].ParamValue = 0x05; // 5; 
            body.VisualParam[21].ParamValue = 0x7f;  // 127; 
            body.VisualParam[22].ParamValue = 0x58;  // 88; 
            body.VisualParam[23].ParamValue = 0x8e; // 142;
            body.VisualParam[24].ParamValue = 0x00; //0; 
            body.VisualParam[25].ParamValue = 0xff; //255; 
            body.VisualParam[26].ParamValue = 0x3f;  // 63; 
            body.VisualParam[27].ParamValue = 0x2b;  // 43; 
            body.VisualParam[28].ParamValue = 0x6a;  // 106; 
            body.VisualParam[29].ParamValue = 0xaa;  // 170;
            body.VisualParam[30].ParamValue = 0x91;  // 145; 
            body.VisualParam[31].ParamValue = 0x00;  //0; 
            body.VisualParam[32].ParamValue = 0xcb;  // 203; 
            // Slot 33 is the slot SetAppearanceParams reads as height. Here it takes its top byte
            // value, 255.
            body.VisualParam[33].ParamValue = 0xff; //255; height
            body.VisualParam[34].ParamValue = 0x00;  // 0; 
            body.VisualParam[35].ParamValue = 0xe5;  // 229;
            body.VisualParam[36].ParamValue = 0x00; // 0; 
            body.VisualParam[37].ParamValue = 0x19;  // 25; 
            body.VisualParam[38].ParamValue = 0x16;  // 22; 
            body.VisualParam[39].ParamValue = 0x00;  //0;
            body.VisualParam[40].ParamValue = 0x00;  //0; 
            body.VisualParam[41].ParamValue = 0x7f;  // 127; 
            body.VisualParam[42].ParamValue = 0x00;  //0; 
            body.VisualParam[43].ParamValue = 0x63;  // 99; 
            body.VisualParam[44].ParamValue = 0x00;  // 0; 
            body.VisualParam[45].ParamValue = 0x00;  //   0;
            body.VisualParam[46].ParamValue = 0x72; // 114;    
            body.VisualParam[47].ParamValue = 0x7f; // 127;
            body.VisualParam[48].ParamValue = 0x63;  // 99; 
            body.VisualParam[49].ParamValue = 0x3f;  // 63; 
            body.VisualParam[50].ParamValue = 0x7f;  // 127; 
            body.VisualParam[51].ParamValue = 0x8c;  //  140; 
            body.VisualParam[52].ParamValue = 0x7f;  // 127;
            body.VisualParam[53].ParamValue = 0x7f;  // 127; 
            body.VisualParam[54].ParamValue = 0x00;  //0; 
            body.VisualParam[55].ParamValue = 0x00;  //0; 
            body.VisualParam[56].ParamValue = 0x00;  //0; 
            body.VisualParam[57].ParamValue = 0xbf;  // 191; 
            body.VisualParam[58].ParamValue = 0x26;  // 38; 
            body.VisualParam[59].ParamValue = 0x4a;  // 74;
            body.VisualParam[60].ParamValue = 0x11;  // 17; 
            body.VisualParam[61].ParamValue = 0x16;  // 22; 
            body.VisualParam[62].ParamValue = 0x00; // 0; 
            body.VisualParam[63].ParamValue = 0x00; // 0; 
             body.VisualParam[64].ParamValue = 0x00; //0; 
            body.VisualParam[65].ParamValue = 0x00; // 0; 
            body.VisualParam[66].ParamValue = 0x00; //0; 
            body.VisualParam[67].ParamValue = 0x00;  // 0; 
            body.VisualParam[68].ParamValue = 0x00; //0; 
            body.VisualParam[69].ParamValue = 0x91; // 145; 
            body.VisualParam[70].ParamValue = 0xd8;   // 216; 
            body.VisualParam[71].ParamValue = 0x85;  // 133; 
            body.VisualParam[72].ParamValue = 0x00; // 0; 
            body.VisualParam[73].ParamValue = 0x59;  // 89; 
            body.VisualParam[74].ParamValue = 0x00; // 0; 
            body.VisualParam[75].ParamValue = 0x7c;  //  124; 
            body.VisualParam[76].ParamValue = 0x89;  // 137; 
            body.VisualParam[77].ParamValue = 0x00;  //0; 
            body.VisualParam[78].ParamValue = 0x00;  //0; 
            body.VisualParam[79].ParamValue = 0x89;  // 137; 
            body.VisualParam[80].ParamValue = 0x7f;  // 127; 
            body.VisualParam[81].ParamValue = 0x99;  // 153; 
            body.VisualParam[82].ParamValue = 0x55;  // 85; 
            body.VisualParam[83].ParamValue = 0x7f;  // 127; 
            body.VisualParam[84].ParamValue = 0x7f;  // 127; 
            body.VisualParam[85].ParamValue = 0x07; // 7; 
            body.VisualParam[86].ParamValue = 0x44; // 68;
            body.VisualParam[87].ParamValue = 0xff; //255; 
            body.VisualParam[88].ParamValue = 0xff;  // 255; 
            body.VisualParam[89].ParamValue = 0xff; // 255;
            body.VisualParam[90].ParamValue = 0xd6; //  214; 
            body.VisualParam[91].ParamValue = 0xcc;  // 204; 
            body.VisualParam[92].ParamValue = 0xcc;  // 204; 
            body.VisualParam[93].ParamValue = 0xcc;  // 204; 
            body.VisualParam[94].ParamValue = 0x33;  // 51; 
            body.VisualParam[95].ParamValue = 0x19; // 25; 
            body.VisualParam[96].ParamValue = 0xa0; //160; 
            body.VisualParam[97].ParamValue = 0x4c;  // 76; 
            body.VisualParam[98].ParamValue = 0xcc;  // 204; 
            body.VisualParam[99].ParamValue = 0x00; // 0; 
           
            body.VisualParam[100].ParamValue = 0x7c; //124; 
            body.VisualParam[101].ParamValue = 0x11; // 17; 
            body.VisualParam[102].ParamValue = 0x00; // 0; 
            body.VisualParam[103].ParamValue = 0xa8;  // 168; 
            body.VisualParam[104].ParamValue = 0x55; // 85; 
            body.VisualParam[105].ParamValue = 0x66; // 102; 
            body.VisualParam[106].ParamValue = 0xb0; // 176;
            body.VisualParam[107].ParamValue = 0xd8;  // 216; 
            body.VisualParam[108].ParamValue = 0x4f;  // 79; 
            body.VisualParam[109].ParamValue = 0x00;  //0; 
            body.VisualParam[110].ParamValue = 0x7f; //127;
            body.VisualParam[111].ParamValue = 0xad; // 173;
            body.VisualParam[112].ParamValue = 0x7f; // 127; 
            body.VisualParam[113].ParamValue = 0x7f; // 127; 
            body.VisualParam[114].ParamValue = 0x7f; // 127; 
            body.VisualParam[115].ParamValue = 0x70; // 112; 
            body.VisualParam[116].ParamValue = 0x3b; //  59; 
            body.VisualParam[117].ParamValue = 0x44; // 68; 
            body.VisualParam[118].ParamValue = 0x30; //  48; 
            body.VisualParam[119].ParamValue = 0x7f; // 127; 
            body.VisualParam[120].ParamValue = 0x96; //  150; 
            body.VisualParam[121].ParamValue = 0x61; //  97; 
            body.VisualParam[122].ParamValue = 0x21;  // 33; 
            body.VisualParam[123].ParamValue = 0x4f;  // 79; 
            body.VisualParam[124].ParamValue = 0x6b; // 107; 
            body.VisualParam[125].ParamValue = 0xe5; //  229; 
            body.VisualParam[126].ParamValue = 0x91; // 145; 
            body.VisualParam[127].ParamValue = 0xba;    //186; 
            body.VisualParam[128].ParamValue = 0x99; //  153; 
            body.VisualParam[129].ParamValue = 0x3d; //  61; 
            body.VisualParam[130].ParamValue = 0x2b;  // 43;
            body.VisualParam[131].ParamValue = 0x2d; //45; 
            body.VisualParam[132].ParamValue = 0x7f; // 127; 
            body.VisualParam[133].ParamValue = 0x7f;   // 127; 
            body.VisualParam[134].ParamValue = 0x00; // 0; 
            body.VisualParam[135].ParamValue = 0x00;  // 0; 
            body.VisualParam[136].ParamValue = 0x59;    // 89; 
            body.VisualParam[137].ParamValue = 0x00; // 0; 
            body.VisualParam[138].ParamValue = 0x7f; //127; 
            body.VisualParam[139].ParamValue = 0x0a; //   10; 
            body.VisualParam[140].ParamValue = 0x79; // 121; 
            body.VisualParam[141].ParamValue = 0xff; // 255; 
            body.VisualParam[142].ParamValue = 0x00;  // 0; 
            body.VisualParam[143].ParamValue = 0x00;  // 0; 
            body.VisualParam[144].ParamValue = 0x7f; // 127; 
            body.VisualParam[145].ParamValue = 0x3d; // 61; 
            body.VisualParam[146].ParamValue = 0x55;   // 85; 
            body.VisualParam[147].ParamValue = 0x83; // 131; 
            body.VisualParam[148].ParamValue = 0x77; // 119; 
            body.VisualParam[149].ParamValue = 0x00;   // 0; 
            body.VisualParam[150].ParamValue = 0x91;  // 145; 
            body.VisualParam[151].ParamValue = 0x7a;    // 122; 
            body.VisualParam[152].ParamValue = 0xa0;  // 160; 
            body.VisualParam[153].ParamValue = 0x00;  //0; 
            body.VisualParam[154].ParamValue = 0x00;  //0; 
            body.VisualParam[155].ParamValue = 0xa0; //160; 
            body.VisualParam[156].ParamValue = 0x00;  //0; 
            body.VisualParam[157].ParamValue = 0x70;  //112; 
            body.VisualParam[158].ParamValue = 0x7f;  //127; 
            body.VisualParam[159].ParamValue = 0x00;  //0; 
            body.VisualParam[160].ParamValue = 0xd6;  //214; 
            body.VisualParam[161].ParamValue = 0xcc;  //  204; 
            body.VisualParam[162].ParamValue = 0xff;    // 255; 
            body.VisualParam[163].ParamValue = 0x00;   // 0; 
            body.VisualParam[164].ParamValue = 0x00;   // 0; 
            body.VisualParam[165].ParamValue = 0x7f;  // 127; 
            body.VisualParam[166].ParamValue = 0x21;   // 33; 
            body.VisualParam[167].ParamValue = 0x7f;   // 127; 
            body.VisualParam[168].ParamValue = 0x96;  // 150; 
            body.VisualParam[169].ParamValue = 0xff;    // 255; 
            body.VisualParam[170].ParamValue = 0xff;   // 255; 
            body.VisualParam[171].ParamValue = 0xff; // 255;
            body.VisualParam[172].ParamValue = 0xff;  // 255; 
            body.VisualParam[173].ParamValue = 0xff; // 255;
            body.VisualParam[174].ParamValue = 0xff; // 255;
            body.VisualParam[175].ParamValue = 0xff; // 255;
            body.VisualParam[176].ParamValue = 0xff; // 255;
            body.VisualParam[177].ParamValue = 0x00; // 0; 
            body.VisualParam[178].ParamValue = 0x00;   // 0; 
            body.VisualParam[179].ParamValue = 0xff; // 255;
            body.VisualParam[180].ParamValue = 0x89; // 137; 
            body.VisualParam[181].ParamValue = 0x00;  // 0; 
            body.VisualParam[182].ParamValue = 0x00; // 0; 
            body.VisualParam[183].ParamValue = 0x00; // 0; 
            body.VisualParam[184].ParamValue = 0x00; // 0; 
            body.VisualParam[185].ParamValue = 0x00; // 0;
            body.VisualParam[186].ParamValue = 0xff; // 255;
            body.VisualParam[187].ParamValue = 0xff; // 255;
            body.VisualParam[188].ParamValue = 0xff; // 255;
            body.VisualParam[189].ParamValue = 0xff; // 255;
            body.VisualParam[190].ParamValue = 0xff; // 255;
            body.VisualParam[191].ParamValue = 0xff; // 255;
            body.VisualParam[192].ParamValue = 0x00;  // 0; 
            body.VisualParam[193].ParamValue = 0x00;  // 0; 
            body.VisualParam[194].ParamValue = 0x00;  // 0; 
            body.VisualParam[195].ParamValue = 0x00;  // 0;
            body.VisualParam[196].ParamValue = 0xff; // 255;
            body.VisualParam[197].ParamValue = 0xff; // 255;
            body.VisualParam[198].ParamValue = 0xff; // 255;
            body.VisualParam[199].ParamValue = 0x00;  // 0;
            body.VisualParam[200].ParamValue = 0x84; // 132;
            body.VisualParam[201].ParamValue = 0x11; // 17;
            body.VisualParam[202].ParamValue = 0xff; // 255;
            body.VisualParam[203].ParamValue = 0x19;  // 25;
            body.VisualParam[204].ParamValue = 0x64; // 100;
            body.VisualParam[205].ParamValue = 0xff; // 255;
            body.VisualParam[206].ParamValue = 0xff; // 255;
            body.VisualParam[207].ParamValue = 0xff; // 255;
            body.VisualParam[208].ParamValue = 0xff; // 255;
            body.VisualParam[209].ParamValue = 0x54; // 84; 
            body.VisualParam[210].ParamValue = 0x00;  // 0; 
            body.VisualParam[211].ParamValue = 0x00;  // 0; 
            body.VisualParam[212].ParamValue = 0x00; //  0; 
            body.VisualParam[213].ParamValue = 0x33;  // 51; 
            body.VisualParam[214].ParamValue = 0x6b; // 107; 
            body.VisualParam[215].ParamValue = 0xff; // 255;
            body.VisualParam[216].ParamValue = 0xff; // 255;
            body.VisualParam[217].ParamValue = 0xff; // 255;

            
            // Sent once with no acknowledgement check, so calling the method again sends a second
            // packet with the next serial.
            Client.Network.SendPacket(body);
        }

        /// <summary>
        /// Caches the packet under its sender's ID, replacing any earlier one from that sender.
        /// Only a packet cached here lets SetAppearanceParams send for that key.
        /// </summary>
        void NetworkManager_OnAvatarAppearance(Packet packet, Simulator simulator)
        {
            AvatarAppearancePacket reply = (AvatarAppearancePacket)packet;
            // The write is locked, as SetAppearanceParams's read is.
            lock (AppearancePackets)
                AppearancePackets[reply.Sender.ID] = reply;
        }
    }
}
