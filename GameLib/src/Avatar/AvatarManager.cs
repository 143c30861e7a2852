/*
 * Owns every Avatar created through it and forwards per-frame update and draw calls to each one.
 * On content unload it unloads the avatars and clears the list. Each avatar receives the game's
 * current View and Projection when it is created; later camera changes reach it only through
 * updateView or updateViewAndProjection. Game is cast to GameBase throughout.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

namespace GameLib.Avatar
{
	public class AvatarManager : DrawableGameComponent
	{
		protected List<Avatar> mAvatars;

		/// <summary>
		/// drawOrder decides where avatars are drawn relative to other drawable components.
		/// </summary>
		public AvatarManager(int drawOrder, GameBase myGame):base(myGame)
		{
			mAvatars = new List<Avatar>();
			DrawOrder = drawOrder;
		}

		public Avatar createAvatar(SignedInGamer gamer, Vector3 pos)
		{
			Avatar avatar = new Avatar(gamer, pos, ((GameBase)Game).View, ((GameBase)Game).Projection);
			mAvatars.Add(avatar);

			return avatar;
		}

		public Avatar createAvatar(AvatarBodyType type, Vector3 pos)
		{
			Avatar avatar = new Avatar(type, pos, ((GameBase)Game).View, ((GameBase)Game).Projection);
			mAvatars.Add(avatar);

			return avatar;
		}

		public override void Update(GameTime gameTime)
		{
			update(gameTime.ElapsedGameTime);
		}

		protected void update(TimeSpan elapsedGameTime)
		{
			foreach(Avatar avatar in mAvatars)
			{
				avatar.update(elapsedGameTime);
			}
		}

		public override void Draw(GameTime gameTime)
		{
			foreach (Avatar avatar in mAvatars)
			{
				avatar.draw();
			}
		}

		protected override void UnloadContent()
		{
			foreach (Avatar avatar in mAvatars)
			{
				avatar.unload();
			}
			// Clearing after unload means unloaded avatars are no longer updated or drawn.
			mAvatars.Clear();
		}

		public virtual void updateView()
		{
			Matrix view = ((GameBase)Game).View;

			foreach (Avatar avatar in mAvatars)
			{
				avatar.setView(view);
			}
		}

		/// <summary>
		/// Use this instead of updateView when the projection has changed too, for example after a
		/// resize.
		/// </summary>
		public virtual void updateViewAndProjection()
		{
			Matrix view = ((GameBase)Game).View;
			Matrix projection = ((GameBase)Game).Projection;

			foreach (Avatar avatar in mAvatars)
			{
				avatar.setView(view);
				avatar.setProjection(projection);
			}
		}
	}

}
