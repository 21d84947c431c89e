using System;
using System.Collections.Generic;
using libsecondlife;
using libsecondlife.Packets;
using OpenJPEGNet;
using System.Timers;
using RenriVex.Rendering;

//let's you request textures from grid and use em in your client

//for usage just make instance of the class e.g.:
//TBTextureManager textureManager = new TBTextureManager(coreInstance);
//
//afterwards you can get a texture by calling textureManager.GetTexture(LLUUID);
//please note that this will at the first run just Request the Texture and return null
//calling it later will return the image.

namespace RenriVex
{
    /// <summary>
    /// Caches decoded textures by UUID and fetches missing ones in batches. GetTexture returns null
    /// for an ID until its image has arrived, and the cached image on later calls.
    /// </summary>
    public class TBTextureManager
    {
        private BotCore Bot;
        private Dictionary<LLUUID, System.Drawing.Image> Textures = new Dictionary<LLUUID, System.Drawing.Image>();
        private Dictionary<LLUUID, int> OpenGlTextures = new Dictionary<LLUUID, int>();
        /// <summary>
        /// Queued IDs are sent on this 10000 ms timer, not when they are asked for, so a first miss
        /// waits up to 10 seconds before any request goes out.
        /// </summary>
        private Timer RequestTimer = new Timer(10000);
        private List<LLUUID> RequestedTextures = new List<LLUUID>();
        private List<LLUUID> RequestQueue = new List<LLUUID>(); 
                
        public TBTextureManager(BotCore Bot)
        {
            this.Bot = Bot;
            Bot.Assets.OnImageReceived += new AssetManager.ImageReceivedCallback(ImageReceived);
            //Start the requester timer
            RequestTimer.Elapsed += Tick;
            RequestTimer.Start();
        }

        //Requester timer, timer so client errors are less serious :)
        private void Tick(object source, ElapsedEventArgs e)
        {
            // While disconnected nothing is sent, and queued IDs stay queued for a later tick.
            if (Bot.Network.Connected && RequestQueue.Count > 0) //just to save cpu usage
            {
                //Requests all Queued Textures
                lock (RequestedTextures)
                lock (RequestQueue)
                {
                    List<LLUUID> RequestList;
                    // At most 50 IDs go out per tick. With 120 queued, the next three ticks send
                    // 50, 50 and 20, which is about 30 seconds in all.
                    if (RequestQueue.Count > 50)
                    {
                        RequestList = RequestQueue.GetRange(0,50);
                        RequestQueue.RemoveRange(0, 50);
                        Console.WriteLine("test");
                    }
                    else
                    {
                        RequestList = RequestQueue.GetRange(0, RequestQueue.Count);
                        RequestQueue.Clear();
                    }

                    List<ImageRequest> LLUUIDRequestList = new List<ImageRequest>();
                    
                    foreach (LLUUID ID in RequestList)
                    {
                        LLUUIDRequestList.Add(new ImageRequest(ID, ImageType.Normal, 12500.0f, 1));
                        // Tracking sent IDs stops AddRequest from queueing them again while the
                        // download is pending.
                        RequestedTextures.Add(ID);
                    }
                    Bot.Assets.RequestImages(LLUUIDRequestList);
                }
            }
            
        }
        //Retrieves the Image for a LLUUID, requests it if it don't exist.
        public System.Drawing.Image GetTexture(LLUUID ID)
        {
            System.Drawing.Image image = null;
            lock(Textures)
            {
                if (Textures.ContainsKey(ID))
                {
                    image = Textures[ID];
                }
                else
                {
                    // A miss only queues a fetch and returns null, so the caller must ask again
                    // after the image has arrived.
                    AddRequest(ID);
                }
            }
            return image;
        }

        // Retrieves the OpenGL texture for a LLUUID, requests the texture if it doesn't exist
        public int GetOglTexture(LLUUID ID)
        {
            // 0 == "no texture"
            int glTexture = 0;
            
            // A stored GL texture is reused. Otherwise one is created only if the decoded image is
            // already in Textures.
            lock (OpenGlTextures)
            {
                if (OpenGlTextures.ContainsKey(ID))
                {
                    glTexture = OpenGlTextures[ID];
                }
                else
                {
                    // Try to create a new OpenGL texture
                    glTexture = LoadOpenGlTexture(ID);
                }
            }

            return glTexture;
        }

        // Try to create a new OpenGL texture for the given texture UUID
        private int LoadOpenGlTexture(LLUUID id)
        {
            // 0 == "no texture"
            int glTexture = 0;

            // While the image is pending this returns 0 and stores nothing in OpenGlTextures, so a
            // later call tries again.
            lock (Textures)
            {
                if (Textures.ContainsKey(id))
                {
                    // Texture is available in memory
                    using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(Textures[id]))
                        glTexture = TextureHelper.LoadBitmapToOpenGl(bitmap);
                    // Add throws on a duplicate key. The only caller reaches this after its
                    // ContainsKey check failed under the OpenGlTextures lock.
                    OpenGlTextures.Add(id, glTexture);
                }
                else
                {
                    // Texture is unavailable in memory, send a texture request
                    AddRequest(id);
                }
            }

            return glTexture;
        }
        
        //Adds and item to the Requestqueue, unless it is already requested :)
        private void AddRequest(LLUUID ID)
        {
            // An ID is skipped while it is queued or in flight. If its decode failed it is in
            // neither list nor in Textures, so a later call queues it again.
            lock (RequestQueue)
            {
                if(!RequestedTextures.Contains(ID) && !RequestQueue.Contains(ID))
                {
                    RequestQueue.Add(ID);
                }
            }
        }
        //Image Callback, sends decoded image to "Textures" Dictionary.
        private void ImageReceived(ImageDownload image, AssetTexture assetTexture)
        {
            lock (RequestedTextures)
            {
                lock (Textures)
                {
                    // Images this manager did not request are ignored.
                    if (RequestedTextures.Contains(image.ID))
                    {
                        RequestedTextures.Remove(image.ID);
                        // The ID is already out of RequestedTextures, so empty data or a failed
                        // decode leaves it uncached and open to a new request.
                        if (image.AssetData.Length > 0)
                        {
                            try
                            {
                                System.Drawing.Image bitmap = OpenJPEGNet.OpenJPEG.DecodeToImage(assetTexture.AssetData);
                                Textures[image.ID] = bitmap;
                            }
                            catch (Exception e)
                            {
                                Console.WriteLine(e.Message);
                            }
                            Console.WriteLine("test");
                        }
                    }
                }
            }
        }
    }
}
