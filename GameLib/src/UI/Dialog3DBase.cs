/*
 * Base for dialogs made of 3D objects. It keeps the game, an optional selection sound name and a
 * list of Object3D elements, and draws them. Subclasses fill the list and supply the showing,
 * input and animation logic required by IDialog.
 */
using System;
using System.Collections.Generic;

using GameLib.Scene;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace GameLib.UI
{
    public abstract class Dialog3DBase : IDialog
    {
        //ATTRIBUTES
        protected GameBase mMyGame;
        protected String mSelectSoundName;
        protected List<Object3D> mElems;

        public Dialog3DBase(String selectSoundName, GameBase myGame)
        {
            mMyGame = myGame;
            mSelectSoundName = selectSoundName;
            mElems = new List<Object3D>();
        }

        //**************
        //* FOR IDialog
        //**************

        public virtual void preDraw() { }

        public virtual void draw()
        {
            // The device, view and frustum are read from the game once per draw and passed to
            // every element, and the elements are drawn in list order.
            GraphicsDevice device = mMyGame.GraphicsDevice;
            Matrix view = mMyGame.View;
            BoundingFrustum boundingFrustum = mMyGame.BoundingFrustum;
            foreach (Object3D elem in mElems)
            {
                elem.draw(device, view, boundingFrustum);
            }
        }

        /// <summary>
        /// 3D elements are placed by the view; the sprite batch is not transformed.
        /// </summary>
        public virtual Matrix getTransformMatrix() { return Matrix.Identity; }

        public abstract void showDialog();
        public abstract void dialogWasHidden();
        public abstract void update(GamePadState pad, float elapsedSeconds);
        public abstract void startAnimations(bool onlyStartOnShowAnimations);
        public abstract void updateAnimations(float elapsedSeconds);

    } // end class Dialog3DBase
} // end namespace
