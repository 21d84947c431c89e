using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using libsecondlife;
using libsecondlife.Packets;
using libsecondlife.Utilities;
using Tao.OpenGl;
using Tao.Platform.Windows;

namespace RenriVex.Tabs.LocalObjects
{
    public partial class Viewer3DTab : System.Windows.Forms.UserControl
    {
         
         
		
        private System.Windows.Forms.Button btnUpdate;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnUpdate = new System.Windows.Forms.Button();
            this.oglrenderpanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // btnUpdate
            // 
            this.btnUpdate.Dock = System.Windows.Forms.DockStyle.Top;
            this.btnUpdate.Location = new System.Drawing.Point(0, 0);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new System.Drawing.Size(444, 23);
            this.btnUpdate.TabIndex = 1;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
            // 
            // oglrenderpanel
            // 
            this.oglrenderpanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.oglrenderpanel.Location = new System.Drawing.Point(0, 29);
            this.oglrenderpanel.Name = "oglrenderpanel";
            this.oglrenderpanel.Size = new System.Drawing.Size(441, 279);
            this.oglrenderpanel.TabIndex = 2;
            this.oglrenderpanel.Resize += new System.EventHandler(this.oglrenderpanel_Resize);
            this.oglrenderpanel.Paint += new System.Windows.Forms.PaintEventHandler(this.onPaint);
            // 
            // Viewer3DTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.oglrenderpanel);
            this.Controls.Add(this.btnUpdate);
            this.Name = "Viewer3DTab";
            this.Size = new System.Drawing.Size(444, 311);
            this.Load += new System.EventHandler(this.loaded);
            this.ResumeLayout(false);
        }
        #endregion

        IContainer components = null;
        private frmSLBOT botform = null;

        private System.Windows.Forms.Panel oglrenderpanel;

		
        private IntPtr hDC;
        private IntPtr hRC;
        
        /// <summary>
        /// The viewer is built only when Program.dViewer is set; otherwise InitializeComponent
        /// never runs, so btnUpdate and oglrenderpanel stay null and every handler below checks the
        /// same flag before touching GL.
        /// </summary>
        public Viewer3DTab(frmSLBOT botform)
        {
           this.botform = botform;
            if (Program.dViewer)
            {
                InitializeComponent();
                // startGL needs the panel handle from InitializeComponent, so it must run after
                // it.
                startGL();
            }
        }

        /// <summary>
        /// Draws one avatar as a box two units tall (a -1..1 cube scaled 1x2x1 on Y) at its global
        /// position, in solid red, between a push and a pop so the translate does not leak into the
        /// next avatar.
        /// </summary>
        private void drawAv(Avatar avatar)
        {
            Gl.glPushMatrix();
            LLVector3 pos = botform.Bot.GlobalPosition(avatar);
            Gl.glTranslatef(pos.X, pos.Y, pos.Z);
            // A zero-degree rotation leaves the matrix unchanged.
            Gl.glRotatef(0.0f, 1.0f, 1.0f, 1.0f); // Rotate The Cube On X, Y & Z
            Gl.glColor3f(1f, 0, 0);
            Gl.glScalef(1f, 2f, 1f);
            Gl.glBegin(Gl.GL_QUADS); 
            Gl.glVertex3f(1.0f, 1.0f, -1.0f); // Top Right Of The Quad (Top)
            Gl.glVertex3f(-1.0f, 1.0f, -1.0f); // Top Left Of The Quad (Top)
            Gl.glVertex3f(-1.0f, 1.0f, 1.0f); // Bottom Left Of The Quad (Top)
            Gl.glVertex3f(1.0f, 1.0f, 1.0f); // Bottom Right Of The Quad (Top)
            Gl.glVertex3f(1.0f, -1.0f, 1.0f); // Top Right Of The Quad (Bottom)
            Gl.glVertex3f(-1.0f, -1.0f, 1.0f); // Top Left Of The Quad (Bottom)
            Gl.glVertex3f(-1.0f, -1.0f, -1.0f); // Bottom Left Of The Quad (Bottom)
            Gl.glVertex3f(1.0f, -1.0f, -1.0f); // Bottom Right Of The Quad (Bottom)
            Gl.glVertex3f(1.0f, 1.0f, 1.0f); // Top Right Of The Quad (Front)
            Gl.glVertex3f(-1.0f, 1.0f, 1.0f); // Top Left Of The Quad (Front)
            Gl.glVertex3f(-1.0f, -1.0f, 1.0f); // Bottom Left Of The Quad (Front)
            Gl.glVertex3f(1.0f, -1.0f, 1.0f); // Bottom Right Of The Quad (Front)
            Gl.glVertex3f(1.0f, -1.0f, -1.0f); // Top Right Of The Quad (Back)
            Gl.glVertex3f(-1.0f, -1.0f, -1.0f); // Top Left Of The Quad (Back)
            Gl.glVertex3f(-1.0f, 1.0f, -1.0f); // Bottom Left Of The Quad (Back)
            Gl.glVertex3f(1.0f, 1.0f, -1.0f); // Bottom Right Of The Quad (Back)
            Gl.glVertex3f(-1.0f, 1.0f, 1.0f); // Top Right Of The Quad (Left)
            Gl.glVertex3f(-1.0f, 1.0f, -1.0f); // Top Left Of The Quad (Left)
            Gl.glVertex3f(-1.0f, -1.0f, -1.0f); // Bottom Left Of The Quad (Left)
            Gl.glVertex3f(-1.0f, -1.0f, 1.0f); // Bottom Right Of The Quad (Left)
            Gl.glVertex3f(1.0f, 1.0f, -1.0f); // Top Right Of The Quad (Right)
            Gl.glVertex3f(1.0f, 1.0f, 1.0f); // Top Left Of The Quad (Right)
            Gl.glVertex3f(1.0f, -1.0f, 1.0f); // Bottom Left Of The Quad (Right)
            Gl.glVertex3f(1.0f, -1.0f, -1.0f); // Bottom Right Of The Quad (Right) 
            Gl.glEnd(); // Done Drawing The Quad
            Gl.glPopMatrix();
        }
        
        // The six faces of the -1..1 cube drawn by drawAv (top, bottom, front, back, left, right),
        // four corners each, and the texture corner of each.
        private static readonly float[,] boxFaces = new float[,] {
            { 1, 1, -1 }, { -1, 1, -1 }, { -1, 1, 1 }, { 1, 1, 1 },
            { 1, -1, 1 }, { -1, -1, 1 }, { -1, -1, -1 }, { 1, -1, -1 },
            { 1, 1, 1 }, { -1, 1, 1 }, { -1, -1, 1 }, { 1, -1, 1 },
            { 1, -1, -1 }, { -1, -1, -1 }, { -1, 1, -1 }, { 1, 1, -1 },
            { -1, 1, 1 }, { -1, 1, -1 }, { -1, -1, -1 }, { -1, -1, 1 },
            { 1, 1, -1 }, { 1, 1, 1 }, { 1, -1, 1 }, { 1, -1, -1 } };
        private static readonly float[,] boxTexCoords = new float[,] { { 1, 1 }, { 0, 1 }, { 0, 0 }, { 1, 0 } };

        /// <summary>
        /// Draws one prim as a box like drawAv, at its global position and rotation and scaled by
        /// its size, each face with the texture and colour applyTextures gives it.
        /// </summary>
        private void renderPrim(Primitive prim)
        {
            Gl.glPushMatrix();
            LLVector3 pos = botform.Bot.GlobalPosition(prim);
            Gl.glTranslatef(pos.X, pos.Y, pos.Z);
            LLQuaternion rot = botform.Bot.GlobalRotation(prim);
            double angle = 2 * Math.Acos(Math.Max(-1.0, Math.Min(1.0, rot.W)));
            double sin = Math.Sin(angle / 2);
            if (sin > 0.0001)
            {
                Gl.glRotatef((float)(angle * 180 / Math.PI), (float)(rot.X / sin), (float)(rot.Y / sin), (float)(rot.Z / sin));
            }
            // The cube runs from -1 to 1, so half the size scales it to the prim.
            Gl.glScalef(prim.Scale.X / 2, prim.Scale.Y / 2, prim.Scale.Z / 2);
            for (uint face = 0; face < 6; face++)
            {
                applyTextures(face, prim.Textures);
                Gl.glBegin(Gl.GL_QUADS);
                for (int corner = 0; corner < 4; corner++)
                {
                    int v = (int)face * 4 + corner;
                    Gl.glTexCoord2f(boxTexCoords[corner, 0], boxTexCoords[corner, 1]);
                    Gl.glVertex3f(boxFaces[v, 0], boxFaces[v, 1], boxFaces[v, 2]);
                }
                Gl.glEnd();
            }
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Each colour channel is one byte of col: red in the low byte, then green, then blue,
        /// stored inverted (~), while alpha in the top byte is not inverted. For example 0xFF000000
        /// gives red, green and blue of 255 after inversion and alpha 255, so opaque white; zero is
        /// special-cased to white with alpha 0.
        /// </summary>
        private LLVector4 getColor(uint col)
        {
            LLVector4 color;
            if (col != 0)
            {
                color = new LLVector4(Helpers.ByteToFloat((byte)~((col) % 256), 0.0f, 1.0f), Helpers.ByteToFloat((byte)~((col >> 8) % 256), 0.0f, 1.0f), Helpers.ByteToFloat((byte)~((col >> 16) % 256), 0.0f, 1.0f), Helpers.ByteToFloat((byte)((col >> 24) % 256), 0.0f, 1.0f));
            }
            else
            {
                color = new LLVector4(1.0f, 1.0f, 1.0f, 0f);
            }
            return color;
        }
        

        /// <summary>
        /// Faces past the end of FaceTextures, or with a null entry, use the prim's default texture.
        /// </summary>
        private void applyTextures(uint face, LLObject.TextureEntry te)
        {
            LLColor col = LLColor.Black;
            int textureID = 0;
            if(te.FaceTextures.Length > face)
            {
                if (te.FaceTextures[face] != null)
                {
                    col = te.FaceTextures[face].RGBA;
                    textureID = botform.Bot.Textures.GetOglTexture(te.FaceTextures[face].TextureID);
                }
                else
                {
                    col = te.DefaultTexture.RGBA;
                    textureID = botform.Bot.Textures.GetOglTexture(te.DefaultTexture.TextureID);
                }
            }
            else
            {
                col = te.DefaultTexture.RGBA;
                textureID = botform.Bot.Textures.GetOglTexture(te.DefaultTexture.TextureID);
            }
            // Binds the texture and sets the tint for whatever is drawn next, so it must be called
            // before the vertices of that face.
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, textureID);
            Gl.glColor4f(col.R, col.G, col.B, col.A);
        }

        /// <summary>
        /// Runs on the UI thread from Paint and the Update button, and expects the GL context made
        /// current in startGL.
        /// </summary>
        private void Render()
        {
            // Clear the screen and depth buffer.
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);
            // The push and pop below hold the camera transform; the clear and identity here reset
            // state left by the previous frame.
            Gl.glLoadIdentity();

            // Save the current state before we rotate.
            Gl.glPushMatrix();

            // Reset the transformations.
            Gl.glLoadIdentity();

            // Rotate 90 degrees on the X axis, 
            // so that Z is pointing up and X is point east.
            Gl.glRotated(-90.0, 0.0, 1.0, 0.0);
            // The two rotations turn GL's Y-up view into the world's Z-up frame, and they must
            // come before the camera yaw and translation because GL applies them in reverse order.
            Gl.glRotated(-90.0, 1.0, 0.0, 0.0);

            // Negate the rotation of the camera so things move
            // the right way
            Gl.glRotated(botform.Bot.BotRotation + 90, 0.0, 0.0, 1.0);

            // Translate to the camera position
            LLVector3 pos = botform.Bot.GlobalPosition(botform.Bot.Self.SittingOn, botform.Bot.Self.SimPosition, botform.Bot.Network.CurrentSim.Handle);
            // Moving the world by minus the bot's global position puts the bot at the origin,
            // which is where the camera sits.
            Gl.glTranslatef(- pos.X, - pos.Y, - pos.Z);

            // SimPrims and AvatarList are locked while iterating because other threads can change
            // them while a frame is drawn.
            lock (botform.Bot.SimPrims)
            {
                if (botform.Bot.SimPrims.ContainsKey(botform.Bot.Network.CurrentSim))
                {
                    foreach (Primitive prim in botform.Bot.SimPrims[botform.Bot.Network.CurrentSim].Values)
                    {
                        renderPrim(prim);
                    }
                }
            }
            lock (botform.Bot.AvatarList)
            {
                foreach (Avatar avatar in botform.Bot.AvatarList.Values)
                {
                    // Only avatars in the bot's current sim are drawn, and the bot itself is
                    // skipped so it does not draw a box around the camera.
                    if (avatar.CurrentSim == botform.Bot.Network.CurrentSim)
                    {
                        if (avatar.ID != botform.Bot.Self.AgentID)
                        {
                            drawAv(avatar);

                        }
                    }
                }
            }

            // Restore the state to where we were before we rotated
            Gl.glPopMatrix();

            // Push the drawn pixels out to the frame buffer
            Gl.glFlush();
        }


        private void initializeViewport()
        {
            // Set the shading mode
            Gl.glShadeModel(Gl.GL_SMOOTH);

            // This clear the background color to dark blue
            Gl.glClearColor(0.0f, 0.0f, 0.30f, 0.50f);

            // Enables Depth Testing
            Gl.glClearDepth(1.0f);         // Depth Buffer Setup
            // Needs a depth buffer, which the pixel format in startGL requests at 16 bits.
            Gl.glEnable(Gl.GL_DEPTH_TEST); 

            // Set up the projection matrix
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            // With culling on and counter-clockwise front faces, a face whose vertices wind
            // clockwise from the viewer is not drawn.
            Gl.glEnable(Gl.GL_CULL_FACE);
            Gl.glFrontFace(Gl.GL_CCW);
            Gl.glDepthFunc(Gl.GL_LEQUAL); // The Type Of Depth Testing (Less Or Equal) 
            Gl.glHint(Gl.GL_PERSPECTIVE_CORRECTION_HINT, Gl.GL_NICEST); // Really Nice Perspective Calculations
           

            // Calculate The Aspect Ratio Of The Window
            Glu.gluPerspective(45.0, (double)oglrenderpanel.Width / (double)oglrenderpanel.Height, 1.0, 1000.0);
        }


        /// <summary>
        /// Binds an OpenGL context to the render panel: picks a pixel format on the panel's DC,
        /// creates a context and makes it current. A failed DC or context only shows a message and
        /// setup continues, and the method returns true in all cases.
        /// </summary>
        private Boolean startGL()
        {
            Gdi.PIXELFORMATDESCRIPTOR pfd = new Gdi.PIXELFORMATDESCRIPTOR();
            int PixelFormat;

            pfd.nSize = (Int16)Marshal.SizeOf(pfd); // Size Of This Pixel Format Descriptor
            pfd.nVersion = 1; // The version of this data structure
            // Double buffering is why the paint and update handlers call SwapBuffers after Render.
            pfd.dwFlags = Gdi.PFD_DOUBLEBUFFER | Gdi.PFD_SUPPORT_OPENGL | Gdi.PFD_DRAW_TO_WINDOW;  // Buffer type
            pfd.iPixelType = (byte)Gdi.PFD_TYPE_RGBA; // RGBA color format
            pfd.cColorBits = (byte)16; // OpenGL color depth
            pfd.cRedBits = 0; // Number of red bitplanes
            pfd.cRedShift = 0; // Shift count for red bitplanes
            pfd.cGreenBits = 0; // Number of green bitplanes
            pfd.cGreenShift = 0; // Shift count for green bitplanes
            pfd.cBlueBits = 0; // Number of blue bitplanes
            pfd.cBlueShift = 0; // Shift count for blue bitplanes
            pfd.cAlphaBits = 0; // Not supported
            pfd.cAlphaShift = 0; // Not supported
            pfd.cAccumBits = 0; // No accumulation buffer
            pfd.cAccumRedBits = 0; // Number of red bits in a.buffer
            pfd.cAccumGreenBits = 0; // Number of green bits in a.buffer
            pfd.cAccumBlueBits = 0; // Number of blue bits in a.buffer
            pfd.cAccumAlphaBits = 0; // Number of alpha bits in a.buffer
            pfd.cDepthBits = (byte)16; // Specifies the depth of the depth buffer
            pfd.cStencilBits = 0; // Turn off stencil buffer
            pfd.cAuxBuffers = 0; // Not supported
            pfd.iLayerType = (byte)Gdi.PFD_MAIN_PLANE; // Main drawing layer
            pfd.bReserved = 0; // Number of overlay and underlay planes
            pfd.dwLayerMask = 0; // Obsolete
            pfd.dwVisibleMask = 0; // Transparent color of underlay plane
            pfd.dwDamageMask = 0; // Obsolete
            // Get the device context (DC)
            hDC = User.GetDC(oglrenderpanel.Handle);
            if (hDC == IntPtr.Zero)
            {
                MessageBox.Show("Failed to create OpenGL Device context");
            }
            // Set the pixel format for the DC
            PixelFormat = Gdi.ChoosePixelFormat(hDC, ref pfd);
            // A pixel format can be set on a window only once, so startGL must not run twice for
            // the same panel.
            Gdi.SetPixelFormat(hDC, PixelFormat, ref pfd);
            // Create the OpenGL rendering context (RC)
            hRC = Wgl.wglCreateContext(hDC);
            if (hRC == IntPtr.Zero)
            {
                MessageBox.Show("Failed to create OpenGL Rendering context");
            }
            // Make it the current rendering context
            Wgl.wglMakeCurrent(hDC, hRC);
            // Set up the viewport
            size(oglrenderpanel.Size.Width, oglrenderpanel.Size.Height);
            // Initialize view
            initializeViewport();
            return true;
        }

        private void btnUpdate_Click(object sender, System.EventArgs e)
        {
            if (Program.dViewer)
            {
                Render();
                Gdi.SwapBuffers(hDC);
            }
        }

        
        /// <summary>
        /// Rebuilds the projection for the new panel size and leaves the modelview matrix selected,
        /// which Render depends on. A height of zero gives a divide by zero in the aspect ratio.
        /// </summary>
        private void size(int cx, int cy)
        {
            // Size viewport
            Gl.glViewport(0, 0, cx, cy);
            // Select Projection transformation matrix
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // Calculate aspect ratio of the window
            Glu.gluPerspective(45.0, (double)cx / (double)cy, 1, 1000.0);
            // Select Model View transformation matrix
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
        }
        
        private void onPaint(object sender, PaintEventArgs e)
        {
            if (Program.dViewer)
            {
                Render();
                Gdi.SwapBuffers(hDC);
            }
        }

        private void oglrenderpanel_Resize(object sender, EventArgs e)
        {
            if (Program.dViewer)
            {
                size(oglrenderpanel.Size.Width, oglrenderpanel.Size.Height);
            }
        }

        /// <summary>
        /// Takes the button caption from LanguageStrings so it follows the chosen UI language.
        /// </summary>
        private void loaded(object sender, EventArgs e)
        {
            btnUpdate.Text = LanguageStrings.Update;
        }

       
    }
}
