/*
 * Keeps a stack of dialogs drawn over the rest of the game. Only the top dialog is updated and
 * drawn. When another dialog is pushed, the one below is told it was hidden. When the top is
 * popped, the one below is shown again. The component's Enabled and Visible flags are turned on
 * only while the stack holds a dialog, so Update and Draw do not peek an empty stack.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib.UI
{	
	public class DialogContainer : DrawableGameComponent
	{
		/// <summary>
		/// The top of the stack is the dialog the player sees and controls; lower dialogs wait,
		/// untouched, until everything above them is popped.
		/// </summary>
		private Stack<IDialog> mDialogStack;
		private SpriteBatch mSpriteBatch;
		public DialogContainer(GameBase myGame) : base(myGame)
		{
			mSpriteBatch = myGame.SpriteBatch;
			mDialogStack = new Stack<IDialog>();
			
			//update last, draw last as we want the textboxes to cover everything
			DrawOrder = 10000;
			UpdateOrder = 10000;
			
			//disabling us makes the update and draw not run
			Visible = false; Enabled = false;
		}
		
		public override void Update(GameTime gameTime)
		{
			// XNA skipped a component disabled earlier in the same frame (the last dialog hidden);
			// MonoGame still calls it, so the check is made here.
			if(!Enabled)
				return;
			// Input and animations advance only while the game window is active, so a game in the
			// background leaves the dialog frozen but still drawn.
			if(((GameBase)Game).IsActive)
			{
				IDialog current = mDialogStack.Peek();
				current.update(Microsoft.Xna.Framework.Input.GamePad.GetState(((GameBase)Game).PlayerIndex), (float) gameTime.ElapsedGameTime.TotalSeconds);
				current.updateAnimations((float) gameTime.ElapsedGameTime.TotalSeconds);
			}
		}
		
		public override void Draw(GameTime gameTime)
		{
			if(!Visible)
				return;
			IDialog current = mDialogStack.Peek();
			current.preDraw();
			// The batch uses the dialog's own transform, so a dialog can be moved or scaled as a
			// whole; SaveState restores device state for later drawing after End.
			mSpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState, current.getTransformMatrix());
			current.draw();
			mSpriteBatch.End();
		}
		
		public void showDialog(IDialog dialog)
		{
			if (mDialogStack.Count > 0)
			{
				mDialogStack.Peek().dialogWasHidden();
			}
			mDialogStack.Push(dialog);
			dialog.startAnimations(true);
			dialog.showDialog();
			
			Visible = true;
			Enabled = true;
		}
		
		public void hideCurrentDialog()
		{
			if (mDialogStack.Count > 0)
			{
				mDialogStack.Pop().dialogWasHidden();
				if (mDialogStack.Count > 0)
				{
					mDialogStack.Peek().showDialog();
				}
				else
				{
					Visible = false;
					Enabled = false;
				}
			}
		}
		
		public void hideAllDialogs()
		{
			while (mDialogStack.Count > 0)
			{
				mDialogStack.Pop().dialogWasHidden();
			}
			Visible = false;
			Enabled = false;
		}
		
		public void setDialogsVisible(bool visible)
		{
			if (!visible || mDialogStack.Count == 0)
			{
				Visible = false;
				Enabled = false;
			}
			else
			{
				Visible = true;
				Enabled = true;
			}
		}
		
		public bool isCurrentlyShowing(IDialog dialog)
		{
			return mDialogStack.Count > 0 && mDialogStack.Peek() == dialog;
		}
		
		public IDialog getCurrent()
		{
			if (mDialogStack.Count == 0) return null;
			else return mDialogStack.Peek();
		}
	}
}
