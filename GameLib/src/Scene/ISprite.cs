/*
 * Declares a 2D sprite's position, rotation, scale and alpha, drawn through a SpriteBatch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameLib.Scene
{
    public interface ISprite
    {
        Vector2 Pos { get; set; }
        float Rotation { get; set; }
        float Scale { get; set; }
        float Alpha { get; set; }
        void setPos(float x, float y);
        void draw(SpriteBatch spriteBatch);
    }
}
