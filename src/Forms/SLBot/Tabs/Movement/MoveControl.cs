/*
 * A panel that builds its own child controls from ControlType during construction: the Push kind
 * gets one button and the Switch kind gets none. Both constructors run the designer setup first
 * and then InitComponents. The constructor that takes a container first adds the panel to it, so
 * disposing that container also disposes the panel.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace RenriVex.Forms.SLBot.Tabs.Movement
{
    public class MoveControl : Panel
    {
        public enum MoveControlTypes
        {
            Push,Switch
        }

        /// <summary>
        /// Only InitComponents reads this, during construction, when it still holds Push; assigning
        /// it later does not rebuild the children.
        /// </summary>
        public MoveControlTypes ControlType = MoveControlTypes.Push;

        IContainer components = null;

        public MoveControl()
        {
            InitializeComponent();
            InitComponents();
        }

        public MoveControl(IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            InitComponents();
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
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Adds the child controls that ControlType asks for.
        /// </summary>
        private void InitComponents()
        {
            switch (ControlType)
            {
                case MoveControlTypes.Push:
                    Button btnMoveForward = new Button();
                    Controls.Add(btnMoveForward);
                    break;
                case MoveControlTypes.Switch:
                    break;
            }
        }
    }
}
