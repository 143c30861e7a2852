#region Using Directives

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameLib.Scene;

#endregion

namespace GameLib.Animation
{
    // interface for time based animation engines
    // eg. start() starts the animation. 
    //
    // before calling update(), check for isRunning()
    // isRunning() indicates whether the animation is still active or not
    public interface IAnimation
    {
        /// <summary>
        /// Implementations are advanced with update(elapsedSeconds) while isRunning() is true.
        /// </summary>
        void start();
        void stop();
        bool isRunning();
        void update(float elapsedSeconds);
    }

    //Move animation targets provide Pos2D-Component
    public interface MoveAnimationTarget2D
    {
        /// <summary>
        /// Read-only here; animations move the target through setPos.
        /// </summary>
        Vector2 Pos { get; }
        void setPos(float x, float y);
    }

    public interface MoveAnimationTarget3D
    {
        Vector3 Pos { get; }
        void setPos(float x, float y, float z);
    }

    //Scale animation targets provide a uniform Scale-Component
    public interface UniformScaleAnimationTarget
    {
        float Scale{ get; set; }
    }

    //Rotate animation targets provide a Rotate-Component (2D)
    public interface RotateAnimationTarget2D
    {
        float Rotation { get; set; }
    }

    //Rotate animation targets provide a Rotate-Component (3D)
    public interface RotateAnimationTarget3D
    {
        /// <summary>
        /// The angle is held per axis, and the axis enum is declared on RotateAnimation3D.
        /// </summary>
        float getRotation(RotateAnimation3D.Axis axis);
        void setRotation(RotateAnimation3D.Axis axis, float rotation);
    }

    public interface FilmStripAnimationTarget
    {
        int CurrentFrame { set; }
    }

    public interface NumberTickAnimationTarget
    {
        long NumberValue { set; }
    }

    public interface AlphaAnimationTarget
    {
        float Alpha { get; set; }
    }

    public interface ColorAnimationTarget
    {
        Color Color { get; set; }
    }

    /// <summary>
    /// Called with the current animated value on each step. WarpEffect uses it for progress from 0
    /// to 1.
    /// </summary>
    public delegate void SetValueDelegate(float currentValue);

    public interface ModelColorAnimationTarget
    {
        ModelColor Color { get; set; }
    }

}
