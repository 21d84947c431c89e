/*
 * A user control that holds a rotation compass and a MoveControl panel, both built in
 * InitializeComponent. Each heading the compass reports is passed to SetHeadingRotation on the bot
 * form's Bot. The panel is added to the tab's component container, so disposing the tab also
 * disposes the panel.
 */
using System.ComponentModel;
using System.Windows.Forms;
using RenriVex;

namespace RenriVex.Forms.SLBot.Tabs.Movement
{
    public class MovementTab : UserControl
    {
        frmSLBOT botform;
        RotationCompass RCdirection;
        MoveControl MCForward;

        IContainer components = null;

        /// <summary>
        /// The bot form is kept so the compass handler can reach botform.Bot.
        /// </summary>
        public MovementTab(frmSLBOT botform)
        {
            this.botform = botform;
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            this.RCdirection = new RenriVex.Forms.SLBot.Tabs.Movement.RotationCompass();
            this.MCForward = new RenriVex.Forms.SLBot.Tabs.Movement.MoveControl(components);
            ((System.ComponentModel.ISupportInitialize)(this.RCdirection)).BeginInit();
            this.SuspendLayout();
            // 
            // RCdirection
            // 
            this.RCdirection.Location = new System.Drawing.Point(79, 25);
            this.RCdirection.Name = "RCdirection";
            this.RCdirection.Size = new System.Drawing.Size(124, 108);
            this.RCdirection.TabIndex = 0;
            this.RCdirection.TabStop = false;
            this.RCdirection.OnRotationChanged += new RenriVex.Forms.SLBot.Tabs.Movement.RotationCompass.RotationchangedHandler(delegate(double heading)
            {
                botform.Bot.SetHeadingRotation(heading);
            });
            // 
            // MCForward
            // 
            this.MCForward.Location = new System.Drawing.Point(25, 25);
            this.MCForward.Name = "MCForward";
            this.MCForward.Size = new System.Drawing.Size(124, 108);
            this.MCForward.TabIndex = 0;
            // 
            // MovementTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.RCdirection);
            this.Controls.Add(this.MCForward);
            this.Name = "MovementTab";
            this.Size = new System.Drawing.Size(428, 382);
            ((System.ComponentModel.ISupportInitialize)(this.RCdirection)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
