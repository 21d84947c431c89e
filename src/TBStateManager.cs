/*
 * Holds the bot's busy flag and keeps the busy animation in step with it: setting busy plays the
 * animation, clearing it stops the animation.
 */
using libsecondlife;
using libsecondlife.Packets;

namespace RenriVex
{
    public class TBStateManager
    {
        private BotCore Client;
        private bool Busy = false;

        public TBStateManager(BotCore client)
        {
            this.Client = client;
        }

        public bool IsBusy()
        {
            return Busy;
        }

        public void SetBusy(bool setbusy)
        {
            // The animation is started or stopped on every call, even when the flag does not
            // change.
            Busy = setbusy;

            if (Busy)
            {
                Client.Animations.PlayAnimation(new TBAnimationManager.TBAnimation(Client.Animations.busyAnimationID));
            }
            else
            {
                Client.Animations.StopAnimation(new TBAnimationManager.TBAnimation(Client.Animations.busyAnimationID));
            }
        }
    }
}
