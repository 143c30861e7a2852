/*
 * Wraps a game as a game component with a chosen update order; its Update does nothing.
 */
using Microsoft.Xna.Framework;

namespace GameLib {
    public class GameAsComponentWrapper : GameComponent {

        public GameAsComponentWrapper( int updateOrder, GameBase game ) : base( game ) {
            UpdateOrder = updateOrder;
        }

        public override void Update( GameTime gameTime ) { } // disabled

    }

}
