/*
 * Replies with the texture IDs of the object the requesting user is recorded as pointing at. It
 * finds that user's entry in Bot.AgentsPointingAt, looks the object up among the current
 * simulator's primitives, and lists the default texture plus each face that has a texture of its
 * own.
 */
using System;
using libsecondlife.TestClient;
using libsecondlife;

namespace RenriVex.Commands
{
    public class ThisTexKeyCommand : Command
    {
        public ThisTexKeyCommand(BotCore Bot)
        {
            Name = "thistexkey";
            Description = "gives the texture key of the object that you selected last, by clicking it with right.";
            Category = CommandCategory.Build;
        }

        public override string Execute(CommunicationInfo comminf, string[] args)
        {
            lock (Bot.AgentsPointingAt)
            {
                foreach (AgentPointsAt apa in Bot.AgentsPointingAt)
                {
                    // Only the first entry for the user is used; the method returns after it
                    // whether or not the object was found.
                    if (apa.Avatar == comminf.userkey)
                    {
                        foreach (Primitive prim in Bot.SimPrims[Bot.Network.CurrentSim].Values)
                        {
                            if (prim.ID == apa.Object)
                            {
                                string reply = "The default texture of this prim is: " + prim.Textures.DefaultTexture.TextureID.ToString();

                                // Face slots without their own texture are null and are left out;
                                // faces are numbered from 1, so slot 0 prints as Face 1.
                                for (int i = 0; i < prim.Textures.FaceTextures.Length; i++)
                                {
                                    if (prim.Textures.FaceTextures[i] != null)
                                    {
                                        reply += "\n" + "Face " + (i + 1).ToString() + ": " + prim.Textures.FaceTextures[i].TextureID.ToString();
                                    }
                                }

                                Bot.CommandReply(comminf, reply);
                            }
                        }

                        return "object delete";
                    }
                }
            }

            return "objectbeing delete";
        }
    }
}
