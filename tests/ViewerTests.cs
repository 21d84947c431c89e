using System;
using System.Drawing;
using System.Windows.Forms;
using libsecondlife;
using Tao.OpenGl;
using Xunit;

namespace RenriVex.Tests
{
    /// <summary>
    /// The Local objects tab with the 3D viewer on (the -3d switch), drawing through the GL
    /// stand-in.
    /// </summary>
    public class ViewerTests : BotTest
    {
        [Fact]
        public void TheViewerDrawsPrimsAndAvatarsWithTheirTextures()
        {
            LLUUID texture = LLUUID.Random();
            using (Bitmap red = new Bitmap(8, 8))
            {
                using (Graphics g = Graphics.FromImage(red))
                    g.Clear(Color.Red);
                Grid.AddTexture(texture, J2k.Encode(red));
            }
            Grid.AddPrim("Default Region", "Box", new LLVector3(130, 128, 25), new LLVector3(2, 2, 2), texture);
            // the plank's faces all take its default texture, so none has an entry of its own
            Grid.AddPrim("Default Region", "Plank", new LLVector3(126, 128, 25), new LLVector3(4, 0.5f, 0.1f), LLUUID.Random()).Textures.FaceTextures[0] = null;
            Grid.AddAvatar("Default Region", Owner, new LLVector3(128, 130, 25));
            Program.dViewer = true;
            try
            {
                DrawAndBindTexture(LoginBot(), texture);
            }
            finally
            {
                Program.dViewer = false;
            }
        }

        private void DrawAndBindTexture(frmSLBOT form, LLUUID texture)
        {
            Ui.Eventually(delegate { return form.Bot.SimPrims[form.Bot.Network.CurrentSim].Count == 2 && form.Bot.AvatarList.Count == 2; }, "the region seen");
            Button update = Ui.Run(delegate
            {
                Ui.Field<TabControl>(form.TabBoardPanel, "tabControl1").SelectedIndex = 3;
                return Ui.Field<Button>(form.TabBoardPanel.ViewerTab, "btnUpdate");
            });

            Ui.Run(delegate
            {
                Gl.ClearCalls();
                update.PerformClick();
            });
            // the camera's matrix, then one box per prim and one per other avatar
            Assert.Equal(1 + 2 + 1, Array.FindAll(Gl.Calls, delegate(string call) { return call == "glPushMatrix()"; }).Length);
            Assert.Contains("glScalef(1, 1, 1)", Gl.Calls);
            Assert.Contains("glScalef(1, 2, 1)", Gl.Calls);

            // the texture is fetched on the texture manager's next round, decoded and bound on a later render
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!Array.Exists(Gl.Calls, delegate(string call) { return call.StartsWith("glTexImage2D(3553, 0, 6408, 8, 8"); }))
            {
                Assert.True(DateTime.Now < end, "the texture was never bound");
                System.Threading.Thread.Sleep(500);
                Ui.Run(delegate { update.PerformClick(); });
            }
            Expect("Test Bot: downloads texture " + texture);
        }
    }
}
