/*
 * Declares a 3D object that animations can move, scale, rotate and fade, drawn with a view and
 * frustum.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Animation;

namespace GameLib.Scene
{
    public interface Object3D : MoveAnimationTarget3D, UniformScaleAnimationTarget, RotateAnimationTarget3D, AlphaAnimationTarget
    {
        void draw(GraphicsDevice graphicsDevice, Matrix view, BoundingFrustum boundingFrustum);
    }
}
