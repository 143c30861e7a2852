/*
 * Builds a nine-grid dialog background from one of two textures, chosen by opaque, and decorates
 * it with five flower sprites cut from the particles texture, each spinning endlessly. Each flower
 * is a two-layer MultiSprite whose tinted layer b and scale vary, paired with its own looping
 * rotate animation. setDestination addresses the sprites by index 0 to 4, so the order of the
 * constructor's addSprite calls decides where each flower ends up.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using GameLib;
using GameLib.GamePad;
using GameLib.Scene;
using GameLib.Animation;
using GameLib.UI;

namespace Kuchibi.UI {
    public class DialogBackground : UIBackground {
        /// <summary>
        /// Both rects are 74 by 81 pixels at y 71, side by side at x 0 and x 74, so the plain layer
        /// and the flower layer of a sprite have the same size.
        /// </summary>
        private static readonly Rectangle BACKGROUND_SOURCE_RECT = new Rectangle(0, 71, 74, 81);
        private static readonly Rectangle FLOWER_SOURCE_RECT = new Rectangle(74, 71, 74, 81);
        /// <summary>
        /// Tints for the flower layer, from lightest to darkest by RGB value; the first and fifth
        /// sprites both use COLOR_LIGHT.
        /// </summary>
        private static readonly Color COLOR_LIGHT = new Color(20, 98, 151);
        private static readonly Color COLOR_MEDIUM_LIGHT = new Color(16, 81, 123);
        private static readonly Color COLOR_MEDIUM_DARK = new Color(11, 53, 81);
        private static readonly Color COLOR_DARK = new Color(4, 20, 31);

        public DialogBackground(bool opaque, KuchibiGame myGame)
            : base(opaque ? "Images/ui background opaque" : "Images/ui background", Color.White, 46, 46, 44, 44, myGame.Content) {
            Texture2D tex = myGame.Content.Load<Texture2D>("Images/particles");

            // 1st layer
            MultiSprite multiSprite = new MultiSprite();
            // Layer a is identical on all five sprites; only layer b's tint, the scale and the
            // rotation differ from one flower to the next.
            multiSprite.addLayer("a", tex, new Rectangle[] { BACKGROUND_SOURCE_RECT });
            multiSprite.addLayer("b", tex, new Rectangle[] { FLOWER_SOURCE_RECT });
            multiSprite.getLayer("b").Color = COLOR_LIGHT;
            addSprite(multiSprite);

            RotateAnimation2D rotateAnimation2d = new RotateAnimation2D();
            // A full turn of 2π, positive here and negative for the second, third and fifth
            // sprites, so neighbouring flowers turn opposite ways; the first value differs for
            // every layer, so the five spins stay out of step.
            rotateAnimation2d.rotateBy(multiSprite, 14.0f, 1, 0, (float)(Math.PI * 2));
            // Looping repeats the full turn, so the flower keeps spinning for as long as the
            // animation is updated.
            rotateAnimation2d.Loop = true;
            addAnimation(rotateAnimation2d);

            // 2nd layer
            multiSprite = new MultiSprite();
            multiSprite.addLayer("a", tex, new Rectangle[] { BACKGROUND_SOURCE_RECT });
            multiSprite.addLayer("b", tex, new Rectangle[] { FLOWER_SOURCE_RECT });
            multiSprite.getLayer("b").Color = COLOR_MEDIUM_LIGHT;
            // The first sprite keeps its default scale; this one and the rest use 0.75, 0.65, 0.6
            // and 0.8 so each copy has a different size.
            multiSprite.Scale = 0.75f;
            addSprite(multiSprite);

            rotateAnimation2d = new RotateAnimation2D();
            rotateAnimation2d.rotateBy(multiSprite, 20.0f, 1, 0, (float)(Math.PI * -2));
            rotateAnimation2d.Loop = true;
            addAnimation(rotateAnimation2d);

            // 3rd layer
            multiSprite = new MultiSprite();
            multiSprite.addLayer("a", tex, new Rectangle[] { BACKGROUND_SOURCE_RECT });
            multiSprite.addLayer("b", tex, new Rectangle[] { FLOWER_SOURCE_RECT });
            multiSprite.getLayer("b").Color = COLOR_MEDIUM_DARK;
            multiSprite.Scale = 0.65f;
            addSprite(multiSprite);

            rotateAnimation2d = new RotateAnimation2D();
            rotateAnimation2d.rotateBy(multiSprite, 10.0f, 1, 0, (float)(Math.PI * -2));
            rotateAnimation2d.Loop = true;
            addAnimation(rotateAnimation2d);

            // 4th layer
            multiSprite = new MultiSprite();
            multiSprite.addLayer("a", tex, new Rectangle[] { BACKGROUND_SOURCE_RECT });
            multiSprite.addLayer("b", tex, new Rectangle[] { FLOWER_SOURCE_RECT });
            multiSprite.getLayer("b").Color = COLOR_DARK;
            multiSprite.Scale = 0.6f;
            addSprite(multiSprite);

            rotateAnimation2d = new RotateAnimation2D();
            rotateAnimation2d.rotateBy(multiSprite, 16.0f, 1, 0, (float)(Math.PI * 2));
            rotateAnimation2d.Loop = true;
            addAnimation(rotateAnimation2d);

            // 5th layer
            multiSprite = new MultiSprite();
            multiSprite.addLayer("a", tex, new Rectangle[] { BACKGROUND_SOURCE_RECT });
            multiSprite.addLayer("b", tex, new Rectangle[] { FLOWER_SOURCE_RECT });
            multiSprite.getLayer("b").Color = COLOR_LIGHT;
            multiSprite.Scale = 0.8f;
            addSprite(multiSprite);

            rotateAnimation2d = new RotateAnimation2D();
            rotateAnimation2d.rotateBy(multiSprite, 12.0f, 1, 0, (float)(Math.PI * -2));
            rotateAnimation2d.Loop = true;
            addAnimation(rotateAnimation2d);
        }

        /// <summary>
        /// Lets the base place the frame first, then puts the flowers just outside the content
        /// rectangle, pushed out by the frame sizes.
        /// </summary>
        public override void setDestination(Vector2 pos, Vector2 bounds) {
            base.setDestination(pos, bounds);

            // Sprites 0 to 2 cluster at the bottom-right corner. With pos (100, 100), bounds (400,
            // 200) and both frames 20, sprite 0 lands at (510, 310), sprite 1 at (460, 320) and
            // sprite 2 at (520, 260).
            mSprites[0].setPos(pos.X + bounds.X + m9GridRightFrame - 10.0f, pos.Y + bounds.Y + m9GridBottomFrame - 10.0f);
            mSprites[1].setPos(pos.X + bounds.X + m9GridRightFrame - 60.0f, pos.Y + bounds.Y + m9GridBottomFrame);
            mSprites[2].setPos(pos.X + bounds.X + m9GridRightFrame, pos.Y + bounds.Y + m9GridBottomFrame - 60.0f);
            // Sprites 3 and 4 sit at the top-left corner beyond the frame, shifted 30 down and 35
            // right plus 5 down so they overlap without coinciding.
            mSprites[3].setPos(pos.X - m9GridLeftFrame, pos.Y - m9GridTopFrame + 30.0f);
            mSprites[4].setPos(pos.X - m9GridLeftFrame + 35.0f, pos.Y - m9GridTopFrame + 5.0f);
        }
    }
}
