/*
 * Shows scrolling credits over the start screen background, faded by an effect. The constructor
 * stacks the credit lines top to bottom and hands their total height to the base animation.
 * showDialog creates an offscreen target that dialogWasHidden releases, so draw relies on running
 * between those two calls. Each draw renders the background and lines offscreen, redraws the plain
 * background on the real target, then lays the offscreen image over it through the fade effect.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Kuchibi.UI;
using GameLib;
using GameLib.IO;
using GameLib.Scene;
using GameLib.UI;


namespace Kuchibi.UI.Help {
    public class CreditsDialog : GameLib.UI.ScrollingCreditsDialogBase {

        // members
        private const int WIDTH = 900;

		/// <summary>
		/// Drawn twice per frame: once under the credit lines offscreen, and once directly as the
		/// visible backdrop.
		/// </summary>
		private Sprite mBackground;
		private Texture2D mStripTexture;
		private Effect mEffect;
		/// <summary>
		/// Back-buffer-sized offscreen image of the background plus lines; it exists only while the
		/// dialog is shown.
		/// </summary>
		private RenderTarget2D mRenderTarget;


		//----------------------------------------------------------------------------------------------------
		private float initLinePos(GameLib.UI.ScrollingCreditsDialogBase.Line line, float offset, float paddingAfter) {
			line.initPos(offset);
			return offset + line.getHeight() + paddingAfter;
		}


        //----------------------------------------------------------------------------------------------------
        public override void showDialog() {
            PresentationParameters settings = mMyGame.GraphicsDevice.PresentationParameters;
            // Matches the back buffer's size, format and multisampling, so the image maps one to
            // one onto the screen when drawn at the origin.
            mRenderTarget = new RenderTarget2D(mMyGame.GraphicsDevice, settings.BackBufferWidth, settings.BackBufferHeight, false, 
				settings.BackBufferFormat, DepthFormat.Depth24Stencil8, (int)settings.MultiSampleType, RenderTargetUsage.PreserveContents);
        }


		//----------------------------------------------------------------------------------------------------
		public override void dialogWasHidden() {
            mRenderTarget.Dispose();
            mRenderTarget = null;
        }


		//----------------------------------------------------------------------------------------------------
		public override void draw() {
			// The sprite batch arrives begun, so it is ended before switching targets; the method
			// ends by beginning it again, so the caller finds it open as it was on entry.
			mSpriteBatch.End();

			GraphicsDevice device = mMyGame.GraphicsDevice;
			// Kept so the original target can be restored after the offscreen pass; null stands
			// for the back buffer.
			RenderTarget prevRenderTarget = device.GetRenderTarget(0);
            device.SetRenderTarget(0, mRenderTarget);

			mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
			device.Clear(Color.White);
            mBackground.draw(mSpriteBatch);
			base.draw();
			mSpriteBatch.End();

			if (prevRenderTarget == null) {
                device.SetRenderTarget(0, null);
            } else {
                device.SetRenderTarget(0, (RenderTarget2D)prevRenderTarget);
            }
            mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
			device.Clear(Color.White);
            mBackground.draw(mSpriteBatch);
			mSpriteBatch.End();

			// Immediate mode is needed here: it applies the sprite shader on Begin, so the custom
			// effect begun after it takes over the pixel stage while the sprite is drawn.
			mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            mEffect.Begin();
            mEffect.CurrentTechnique.Passes[0].Begin();
			// The offscreen image, background included, is drawn through the fade effect whose y
			// positions were set in the constructor.
			mSpriteBatch.Draw(mRenderTarget.GetTexture(), Vector2.Zero, Color.White);
            mEffect.CurrentTechnique.Passes[0].End();
            mEffect.End();				
			mSpriteBatch.End();

			mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
			// The batch is left begun here, matching the state it had on entry.
			Dialog.drawBackStrip(mSpriteBatch, mStripTexture, (KuchibiGame)mMyGame);
		}

//----------------------------------------------------------------------------------------------------
		public CreditsDialog(KuchibiGame myGame) : base("Menu Select", myGame) {
			mBackground = new Sprite(@"Images/Backgrounds/start screen", GameBase.SCREEN_CENTER, Color.White, myGame.Content);

			mStripTexture = myGame.Content.Load<Texture2D>("Images/hudStrips");

			// x keeps the starting y, so y - x at the end gives the stacked height of all lines
			// and paddings.
			float y = 340f + 400f;
			float x = y;

			Line line = addLine(Kuchibi.Properties.Resources.creditsDialog_title, myGame.StandardFont, KuchibiGame.TEXT_COLOR);
			y = initLinePos(line, y, 20f);

			line = addLine(Kuchibi.Properties.Resources.creditsDialog_msg_programming, myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 0f);
			line = addLine("Jane Doe", myGame.StandardFont, KuchibiGame.TEXT_COLOR);
			y = initLinePos(line, y, 20f);

			line = addLine(Kuchibi.Properties.Resources.creditsDialog_msg_contact, myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 60f);

			string msg = Kuchibi.Properties.Resources.creditsDialog_msg_creditsFont;
			// Splits at the first colon: the label including the colon uses the text color and the
			// rest uses the title color. With no colon, IndexOf gives -1, so the label is empty
			// and the whole message goes into the second part.
			int pos = msg.IndexOf(':');
			line = addLine(msg.Substring(0, pos+1), myGame.SmallFont, KuchibiGame.TEXT_COLOR);
			line.addText(msg.Substring(pos+1), myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 30f);

			msg = Kuchibi.Properties.Resources.creditsDialog_msg_creditsSounds;
			pos = msg.IndexOf(':');
			line = addLine(msg.Substring(0, pos+1), myGame.SmallFont, KuchibiGame.TEXT_COLOR);
			line.addText(msg.Substring(pos+1), myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 30f);

			msg = Kuchibi.Properties.Resources.creditsDialog_msg_creditsMusic;
			pos = msg.IndexOf(':');
			line = addLine(msg.Substring(0, pos+1), myGame.SmallFont, KuchibiGame.TEXT_COLOR);
			line.addText(msg.Substring(pos+1), myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 0f);

			line = addLine(Kuchibi.Properties.Resources.creditsDialog_msg_creditsMusic1, myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 0f);
			line = addLine(Kuchibi.Properties.Resources.creditsDialog_msg_creditsMusic2, myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 0f);
			line = addLine(Kuchibi.Properties.Resources.creditsDialog_msg_creditsMusic3, myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 0f);
			line = addLine(Kuchibi.Properties.Resources.creditsDialog_msg_creditsMusic4, myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 0f);
			line = addLine(Kuchibi.Properties.Resources.creditsDialog_msg_creditsMusic5, myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 60f);

			line = addLine(myGame.Content.Load<Texture2D>("Images/braneviaDoctorLogo"), null);
			y = initLinePos(line, y, 0f);
			line = addLine("©2009 Placeholder Studio, ", myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			line.addText("www.placeholder-studio.example", myGame.SmallFont, KuchibiGame.TEXT_COLOR);
			y = initLinePos(line, y, 0f);
			line = addLine(Kuchibi.Properties.Resources.creditsDialog_msg_allRightsReserved, myGame.SmallFont, KuchibiGame.DIALOG_TITLE_COLOR);
			y = initLinePos(line, y, 0f);

			// Receives the total content height computed from the stacked line offsets.
			initAnimation(50f, 280f, y - x);

			mEffect = mMyGame.Content.Load<Effect>("FX/CreditsFade");
			mEffect.Parameters["fadeStartYPos"].SetValue(0.416666667f);
			mEffect.Parameters["fadeEndYPos"].SetValue(0.36944444f);
		}

	}
}
