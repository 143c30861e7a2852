/*
 * Builds a paged help dialog from resource strings. For a page name, it reads "help_<name>_title"
 * and then "help_<name>_msg1", "msg2" and so on until a key is missing, laying out each page with
 * the static addPage parser. The footer shows previous and next controls plus a "current / total"
 * counter that is updated on every flip. When opened during a game, an intro timer hides the page
 * controls and ignores input for one second. showDialog and dialogClosed switch the background in
 * and out of help mode and, in a game, hand control back to the HowToPlayDialog underneath.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib;
using GameLib.UI;

using Kuchibi.Properties;

namespace Kuchibi.UI.Help
{
    public class HelpPage : PagedDialog
    {
        private Texture2D mStripTexture;

        private const int WIDTH = 930;

        private const string IMAGE_PREFIX = "IMAGE:";
        private const string CENTER_PREFIX = "<center>";

        /// <summary>
        /// Paragraphs in a message are separated by a line of three dashes between CRLF line
        /// breaks.
        /// </summary>
        private const string PARAGRAPH_SPLIT = "\r\n---\r\n";

        private GameTimer mIntroDelayTimer;

        private bool mGameOngoing;

        public HelpPage(string pageName, bool gameOngoing, KuchibiGame myGame)
            : base("Menu Change", "Menu Select", myGame)
        {
            mStripTexture = myGame.Content.Load<Texture2D>("Images/hudStrips");
            mGameOngoing = gameOngoing;
            // Paging stops at the first and last pages instead of wrapping around.
            mWrapEndToStart = false;
            mWrapStartToEnd = false;
            mBackCtrl = new LineElem();
            ((LineElem)mBackCtrl).addElems(myGame.XBoxStickArrowsLeftRightFont, 0.5f, Color.White, "a");
            ((LineElem)mBackCtrl).addElems(myGame.XBoxSticksFont, 0.5f, Color.White, "a");
            ((LineElem)mBackCtrl).addElems(myGame.StandardFont, 0.75f, KuchibiGame.TEXT_COLOR, " " + Resources.msg_previousPage);
            mNextCtrl = new LineElem();
            ((LineElem)mNextCtrl).addElems(myGame.StandardFont, 0.75f, KuchibiGame.TEXT_COLOR, Resources.msg_nextPage + " ");
            ((LineElem)mNextCtrl).addElems(myGame.XBoxSticksFont, 0.5f, Color.White, "a");
            ((LineElem)mNextCtrl).addElems(myGame.XBoxStickArrowsLeftRightFont, 0.5f, Color.White, "b");

            string title = Resources.ResourceManager.GetString("help_" + pageName + "_title", Resources.Culture);
            // Page 1 fills the page the dialog already has, and each later message adds a page
            // first. The loop ends at the first missing message key.
            for (int pageNo = 1; true; pageNo++)
            {
                string msg = Resources.ResourceManager.GetString("help_" + pageName + "_msg" + pageNo, Resources.Culture);
                if (msg == null)
                {
                    break;
                }

                if (pageNo > 1)
                {
                    base.addPage();
                }

                addPage(mLastPage, title, msg, WIDTH, false, myGame);
            }

            // The quit-control slot holds the page counter, starting at page 1.
            mQuitCtrl = new TextElem("1 / " + mPages.Count, myGame.StandardFont, 0.75f, KuchibiGame.TEXT_COLOR);

            if (gameOngoing)
            {
                // In a game, the arrows stay hidden and input is ignored until this one-second
                // timer expires.
                mIntroDelayTimer = new GameTimer(1.0f);
                ((LineElem)mBackCtrl).Alpha = 0;
                ((LineElem)mNextCtrl).Alpha = 0;
            }

            calcBoundsAndPositions();
        }

        public override void update(GamePadState pad, float elapsedSeconds)
        {
            if (mIntroDelayTimer != null)
            {
                mIntroDelayTimer.update(elapsedSeconds);
                // On the expiring frame the controls become visible but no input is handled.
                // base.update runs from the next frame on.
                if (mIntroDelayTimer.isExpired())
                {
                    mIntroDelayTimer = null;
                    ((LineElem)mBackCtrl).Alpha = 1;
                    ((LineElem)mNextCtrl).Alpha = 1;
                }
            }
            else
            {
                base.update(pad, elapsedSeconds);
            }
        }

        public override void draw()
        {
            base.draw();
            // The back strip appears only after the intro delay, together with the controls.
            if (mIntroDelayTimer == null)
            {
                Dialog.drawBackStrip(mSpriteBatch, mStripTexture, (KuchibiGame)mMyGame);
            }
        }

        public override void showDialog()
        {
            ((KuchibiGame)mMyGame).Background.enterHelpPage(mGameOngoing);
            if (!mGameOngoing)
            {
                ((KuchibiGame)mMyGame).Background.hideTitleSprite();
            }
            // Always reopens at the first page.
            selectPage(0);
            base.showDialog();
        }

        protected override void dialogClosed()
        {
            // This dialog is hidden first, so getCurrent returns the one beneath it. The cast
            // assumes that dialog is a HowToPlayDialog.
            mMyGame.Dialogs.hideCurrentDialog();
            ((KuchibiGame)mMyGame).Background.exitHelpPage(mGameOngoing);
            if (mGameOngoing)
            {
                ((HowToPlayDialog)mMyGame.Dialogs.getCurrent()).setDelayTimer(1.0f);
            }
            else
            {
                ((KuchibiGame)mMyGame).Background.showTitleSprite();
            }
        }

        protected override void flipPage(int index)
        {
            // The counter is 1-based, so index 2 of 5 pages shows "3 / 5".
            base.flipPage(index);
            ((TextElem)mQuitCtrl).Text = (mCurrentPageIndex + 1) + " / " + mPages.Count;
        }

        /// <summary>
        /// Lays out a title and then the text's paragraphs. Within a paragraph, "~", CR and LF each
        /// start a new piece. A piece prefixed with IMAGE: or &lt;center&gt; becomes an image or
        /// centred text; other pieces become left-aligned paragraphs.
        /// </summary>
        public static void addPage(LineContainer page, string title, string text, int pageWidth, bool smallText, KuchibiGame myGame)
        {
            if (smallText)
            {
                page.setTextAttributes(myGame.StandardFont, KuchibiGame.DIALOG_TITLE_COLOR);
            }
            else
            {
                page.setTextAttributes(myGame.LargeFont, KuchibiGame.TEXT_COLOR);
            }
            page.addText(title);
            page.addVertPadding(20);

            page.setTextAttributes(myGame.StandardFont, 0.75f, 
                smallText ? KuchibiGame.DIALOG_CHOICE_COLOR : KuchibiGame.DIALOG_TITLE_COLOR, Align.LEFT);
            // Starting one separator length below zero makes the first search begin at index 0.
            int from = -PARAGRAPH_SPLIT.Length;
            int to = 0;
            int i;
            do
            {
                // Adds padding between paragraphs only, never before the first.
                if (from > -1)
                {
                    page.addVertPadding(20);
                }
                // Trace for "A" + separator + "B": the first search finds index 1, so the
                // paragraph is "A" and to = 8. The next search returns -1, so the rest from index
                // 8 gives "B", and the loop ends.
                from = text.IndexOf(PARAGRAPH_SPLIT, from + PARAGRAPH_SPLIT.Length);
                string substr;
                if (from > to)
                {
                    substr = text.Substring(to, from - to);
                }
                else
                {
                    substr = text.Substring(to);
                }
                to = from + PARAGRAPH_SPLIT.Length;

                // Empty pieces, such as the one between CR and LF, are skipped below.
                string[] lines = substr.Split(new char[] { '~', '\r', '\n' });
                for (i = 0; i < lines.Length; i++)
                {
                    if (lines[i] == "")
                    {
                        continue;
                    }
                    if (lines[i].StartsWith(IMAGE_PREFIX))
                    {
                        // Format is IMAGE:<asset>:<x>,<y>,<w>,<h>. The asset name ends at the
                        // first colon and the rest gives the source rectangle.
                        string imageInfos = lines[i].Substring(IMAGE_PREFIX.Length);
                        int colon = imageInfos.IndexOf(':');
                        string[] imageRect = imageInfos.Substring(colon + 1).Split(',');
                        Rectangle rect = new Rectangle(int.Parse(imageRect[0]), int.Parse(imageRect[1]), int.Parse(imageRect[2]), int.Parse(imageRect[3]));
                        // Images are centred, and alignment returns to left afterwards so later
                        // text is unaffected.
                        page.setTextAttributes(myGame.StandardFont, 0.75f, 
                            smallText ? KuchibiGame.DIALOG_CHOICE_COLOR : KuchibiGame.DIALOG_TITLE_COLOR, Align.CENTER);

                        page.addElem(new ImageElem(imageInfos.Substring(0, colon), rect, Color.White, myGame.Content));

                        page.setTextAttributes(myGame.StandardFont, 0.75f, 
                            smallText ? KuchibiGame.DIALOG_CHOICE_COLOR : KuchibiGame.DIALOG_TITLE_COLOR, Align.LEFT);
                    }
                    else if (lines[i].StartsWith(CENTER_PREFIX))
                    {
                        // The prefix is stripped and the text centred, then alignment returns to
                        // left.
                        page.setTextAttributes(myGame.StandardFont, 0.75f, 
                            smallText ? KuchibiGame.DIALOG_CHOICE_COLOR : KuchibiGame.DIALOG_TITLE_COLOR, Align.CENTER);
                        page.addParagraph(pageWidth, lines[i].Substring(CENTER_PREFIX.Length));

                        page.setTextAttributes(myGame.StandardFont, 0.75f, 
                            smallText ? KuchibiGame.DIALOG_CHOICE_COLOR : KuchibiGame.DIALOG_TITLE_COLOR, Align.LEFT);
                    }
                    else
                    {
                        page.addParagraph(pageWidth, lines[i]);
                    }
                }
            } while (from > -1);
        }
    }
}
