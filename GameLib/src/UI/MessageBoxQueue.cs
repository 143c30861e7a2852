/*
 * Queues message boxes and shows them one at a time through the XNA Guide. addMessage enqueues a
 * message and enables the component. On each Update, while no Guide is visible, it opens the
 * oldest message and removes it only once the call succeeds, disabling the component when the
 * queue empties.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace GameLib.UI
{
    public class MessageBoxQueue : GameComponent
    {
        /// <summary>
        /// Ready-made single-button list for addMessage's buttons argument.
        /// </summary>
        public static readonly IEnumerable<string> OK_BUTTON = new string[] { "OK" };

        private Queue<MessageInfo> mQueue;

        /// <summary>
        /// Values equal the matching MessageBoxIcon values, so addMessage can convert by cast.
        /// </summary>
        public enum Icon
        {
            RED_X = (int)MessageBoxIcon.Error,
            QUESTION = (int)MessageBoxIcon.Alert,
            EXCLAMATION = (int)MessageBoxIcon.Warning,
            NONE = (int)MessageBoxIcon.None
        }

        public MessageBoxQueue(GameBase myGame)
            : base(myGame)
        {
            mQueue = new Queue<MessageInfo>();
            // Starts disabled and is enabled only while messages wait, so Game skips its Update
            // while the queue is empty.
            Enabled = false;
            myGame.Components.Add(this);
        }

        /**
         * don't call this method! use addMessage() instead!
         */
        public override void Update(GameTime gameTime)
        {
            if (!Guide.IsVisible && mQueue.Count > 0)
            {
                MessageInfo info = mQueue.Peek();
                // If opening the box throws, the message stays at the front and is tried again on
                // the next Update.
                try
                {
                    Guide.BeginShowMessageBox(((GameBase)Game).PlayerIndex, info.mTitle, info.mText, info.mButtons, info.mDefaultIndex, info.mIcon, info.mCallback, info.mState);
                    // Dequeued only after BeginShowMessageBox has returned, so a failed call loses
                    // no message.
                    mQueue.Dequeue();
                    if (mQueue.Count == 0)
                    {
                        Enabled = false;
                    }
                }
                catch (Exception) { }
            }
        }

        public void addMessage(string title, string text, IEnumerable<string> buttons, int defaultIndex, Icon icon, AsyncCallback callback, object state)
        {
            mQueue.Enqueue(new MessageInfo(title, text, buttons, defaultIndex, (MessageBoxIcon)icon, callback, state));
            Enabled = true;
        }

        /** a struct holding all information from addMessage() */
        private struct MessageInfo
        {
            public string mTitle;
            public string mText;
            public IEnumerable<string> mButtons;
            public int mDefaultIndex;
            public MessageBoxIcon mIcon;
            public AsyncCallback mCallback;
            public object mState;

            public MessageInfo(string title, string text, IEnumerable<string> buttons, int defaultIndex, MessageBoxIcon icon, AsyncCallback callback, object state)
            {
                mTitle = title;
                mText = text;
                mButtons = buttons;
                mDefaultIndex = defaultIndex;
                mIcon = icon;
                mCallback = callback;
                mState = state;
            }
        }
    }
}
