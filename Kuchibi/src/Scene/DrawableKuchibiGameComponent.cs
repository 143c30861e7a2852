/*
 * Base for drawable components that keeps a reference to the owning KuchibiGame and its
 * SpriteBatch, taken once at construction, for subclasses to draw with.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Kuchibi.Scene {
    public abstract class DrawableKuchibiGameComponent : DrawableGameComponent {
        protected KuchibiGame mMyGame;
        protected SpriteBatch mSpriteBatch;

        public DrawableKuchibiGameComponent(KuchibiGame myGame) :
            base(myGame) {
            mMyGame = myGame;
            mSpriteBatch = myGame.SpriteBatch;
        }
    }
}
