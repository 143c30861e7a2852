using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameLib.UI
{
    /// <summary>
    /// A dialog on the DialogContainer's stack: only the top one is updated and drawn, inside a
    /// sprite batch begun with its transform matrix.
    /// </summary>
    public interface IDialog
    {
        void update(GamePadState pad, float elapsedSeconds);
        void updateAnimations(float elapsedSeconds);
        void preDraw();
        Matrix getTransformMatrix();
        void draw();
        void showDialog();
        void dialogWasHidden();
        void startAnimations(bool onlyStartOnShowAnimations);
    }
}
