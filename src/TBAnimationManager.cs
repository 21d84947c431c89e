/*
 * Makes the bot copy another avatar's animations. StartRepeating picks the avatar. Each animation
 * event for that avatar brings its full current list, and the handler stops and starts the bot's
 * own animations to match. StopRepeating and the handler both work under a lock on
 * repeatedAnimations, because the event can arrive while the caller is switching avatars.
 */
using System.Collections.Generic;
using libsecondlife;

namespace RenriVex
{
    /// <summary>
    /// Plays animations on the bot: the busy animation, and the animations of an avatar the bot
    /// repeats.
    /// </summary>
    public class TBAnimationManager
    {
        public class TBAnimation
        {
            public LLUUID ID;

            public TBAnimation(LLUUID id)
            {
                ID = id;
            }
        }

        // the world's built-in busy animation
        public LLUUID busyAnimationID = new LLUUID("efcf670c-2d18-8128-973a-034ebc806b67");

        private BotCore Client;
        private LLUUID repeatedAvatar = LLUUID.Zero;
        private List<LLUUID> repeatedAnimations = new List<LLUUID>();

        public TBAnimationManager(BotCore client)
        {
            Client = client;
            Client.Avatars.OnAvatarAnimation += new AvatarManager.AvatarAnimationCallback(Avatars_OnAvatarAnimation);
        }

        public void PlayAnimation(TBAnimation animation)
        {
            Client.Self.AnimationStart(animation.ID);
        }

        public void StopAnimation(TBAnimation animation)
        {
            Client.Self.AnimationStop(animation.ID);
        }

        public void StartRepeating(LLUUID avatar)
        {
            // Stopping first ends the old avatar's animations on the bot, so none of them linger
            // once another avatar is followed.
            StopRepeating();
            repeatedAvatar = avatar;
        }

        public void StopRepeating()
        {
            lock (repeatedAnimations)
            {
                foreach (LLUUID animation in repeatedAnimations)
                    Client.Self.AnimationStop(animation);
                repeatedAnimations.Clear();
                repeatedAvatar = LLUUID.Zero;
            }
        }

        /// <summary>
        /// While repeating, the bot starts what the avatar started and stops what it stopped.
        /// </summary>
        private void Avatars_OnAvatarAnimation(LLUUID avatarID, List<LLUUID> animations)
        {
            lock (repeatedAnimations)
            {
                // Zero means not repeating, so while idle every event is dropped, including one
                // whose avatar ID is itself zero.
                if (avatarID != repeatedAvatar || repeatedAvatar == LLUUID.Zero)
                    return;
                // This compares the last list with the new one. For example, last [A, B] and now
                // [B, C] stops A and starts C, and B keeps running untouched.
                foreach (LLUUID animation in repeatedAnimations)
                    if (!animations.Contains(animation))
                        Client.Self.AnimationStop(animation);
                foreach (LLUUID animation in animations)
                    if (!repeatedAnimations.Contains(animation))
                        Client.Self.AnimationStart(animation);
                // The handler keeps a copy, so later changes to the event's list cannot alter what
                // the next event is compared with.
                repeatedAnimations = new List<LLUUID>(animations);
            }
        }
    }
}
