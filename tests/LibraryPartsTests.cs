/*
 * Checks library parts against one running game shared through the class fixture. Graphics checks
 * draw on the game thread into an off-screen target cleared to black, then compare one pixel
 * against black. Animation checks step each animation in fixed 0.05-second ticks against a test
 * target that keeps its positions, rotations, scale, alpha and colour in plain fields. Drawing and
 * culling share one fixed camera, VIEW, combined with the game's projection, so a drawn case and a
 * culled case differ only in where the object stands. Private state is read through
 * GameDriver.Field where no public accessor exists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GameLib;
using GameLib.Animation;
using GameLib.Animation.Predef;
using GameLib.Avatar;
using GameLib.Scene;
using GameLib.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Kuchibi.Tests
{
    /// <summary>Library parts the game does not call, each from its own entry point, on a started game.</summary>
    public class LibraryPartsTests : IClassFixture<StartedGame>
    {
        /// <summary>
        /// The camera sits five units out on +Z and looks at the origin, so an object at the origin
        /// lies ahead of it and covers the centre of the picture.
        /// </summary>
        private static readonly Matrix VIEW = Matrix.CreateLookAt(new Vector3(0, 0, 5), Vector3.Zero, Vector3.Up);
        private readonly KuchibiGame mGame;

        public LibraryPartsTests(StartedGame game) { mGame = game.Driver.Game; }

        /// <summary>
        /// A new frustum is built on every read from the view times the game's current projection,
        /// so it follows any change to Projection.
        /// </summary>
        private BoundingFrustum Frustum { get { return new BoundingFrustum(VIEW * mGame.Projection); } }

        /// <summary>Draws into a black 64x64 target on the game thread and returns its centre pixel.</summary>
        private Color renderCentre(Action<GraphicsDevice> draw)
        {
            // Starts as Transparent rather than Black, so a pixel that was never read cannot pass
            // as the cleared background.
            Color centre = Color.Transparent;
            GameDriver.OnGameThread(() =>
            {
                GraphicsDevice device = mGame.GraphicsDevice;
                // A depth buffer is requested so that DepthStencilState.Default has something to
                // test against; the using block disposes the target once its pixel is read.
                using (RenderTarget2D target = new RenderTarget2D(device, 64, 64, false, SurfaceFormat.Color, DepthFormat.Depth24))
                {
                    device.SetRenderTarget(target);
                    device.Clear(Color.Black);
                    // Fixed states keep earlier game drawing from leaking in: culling is off so
                    // triangle winding cannot hide a shape, and opaque blending writes colours
                    // unchanged.
                    device.DepthStencilState = DepthStencilState.Default;
                    device.RasterizerState = RasterizerState.CullNone;
                    device.BlendState = BlendState.Opaque;
                    draw(device);
                    // The target is unbound before GetData reads it back.
                    device.SetRenderTarget(null);
                    Color[] pixels = new Color[64 * 64];
                    target.GetData(pixels);
                    // Pixels are row-major, so row 32 times width 64 plus column 32 gives index
                    // 2080, the centre pixel.
                    centre = pixels[32 * 64 + 32];
                }
            });
            return centre;
        }

        /// <summary>
        /// Total time is zero and elapsed time is the given span, which is the value the updates
        /// advance by.
        /// </summary>
        private static GameTime elapsed(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void AvatarsPlayPresetAndCustomAnimations()
        {
            Matrix first = Matrix.CreateRotationZ(0.5f), last = Matrix.CreateTranslation(1, 2, 3);
            string animation = TestAssets.AvatarAnimation(first, last);
            // The avatar is placed at (1,0,0), so its world matrix is that translation and nothing
            // else.
            AvatarManager manager = new AvatarManager(0, mGame);
            GameLib.Avatar.Avatar avatar = manager.createAvatar(AvatarBodyType.Female, new Vector3(1, 0, 0));
            GameLib.Avatar.Avatar fromGamer = manager.createAvatar(SignedInGamer.SignedInGamers[PlayerIndex.One], Vector3.Zero);
            Assert.Equal(Matrix.CreateTranslation(1, 0, 0), avatar.getWorld());

            // The custom animation, loaded through the content manager, sets bone 3 from the keyframes reached.
            List<GameLib.Avatar.Avatar> ended = new List<GameLib.Avatar.Avatar>();
            // Loading goes through the game's content manager, so the start runs on the game
            // thread.
            GameDriver.OnGameThread(() => avatar.startAnimation(animation, false, a => ended.Add(a), mGame.Content));
            // After half a second the first keyframe holds on bone 3, bone 4 is still identity,
            // and the end callback has not fired.
            manager.Update(elapsed(0.5));
            IList<Matrix> bones = GameDriver.Field<IList<Matrix>>(avatar, "mBones");
            Assert.Equal(first, bones[3]);
            Assert.Equal(Matrix.Identity, bones[4]);
            Assert.Empty(ended);
            // 0.7 more seconds, 1.2 in total, reach the last keyframe and fire the callback
            // exactly once with the avatar.
            manager.Update(elapsed(0.7));
            Assert.Equal(last, GameDriver.Field<IList<Matrix>>(avatar, "mBones")[3]);
            Assert.Equal(new[] { avatar }, ended);

            // A looping preset animation never ends.
            fromGamer.startAnimation(AvatarAnimationPreset.Wave, true, a => ended.Add(a));
            // Five seconds of the looping Wave leave the list with only the custom animation's
            // entry, so the loop's callback never fired.
            for (int i = 0; i < 5; i++)
                manager.Update(elapsed(1));
            Assert.Single(ended);
            // Draw uses the graphics device, so it runs on the game thread.
            GameDriver.OnGameThread(() => manager.Draw(elapsed(0)));
        }

        [Fact]
        public void ModelsAreDrawnWhereTheyStandAndCulledOutsideTheView()
        {
            string square = TestAssets.Square();
            ObjectModel objectModel = null;
            Model3D model = null;
            // Both constructors load content and create device resources, so they run on the game
            // thread.
            GameDriver.OnGameThread(() =>
            {
                objectModel = new ObjectModel(mGame.Content, square, mGame.Projection);
                model = new Model3D(mGame.Content, square, mGame.Projection, mGame.GraphicsDevice);
            });
            // At the origin the square covers the centre pixel, so something other than the black
            // clear colour shows.
            Assert.NotEqual(Color.Black, renderCentre(d => objectModel.draw(Vector3.Zero, VIEW, Frustum)));
            // Beside the view, the model is culled and nothing is drawn.
            Assert.Equal(Color.Black, renderCentre(d => objectModel.draw(new Vector3(50, 0, 0), VIEW, Frustum)));

            // Position and scale both end up in the World matrix of each mesh part's BasicEffect,
            // which is read below.
            model.setPos(0, 0, -1);
            model.Scale = 2;
            // Scale, then place; World is the parent transform on top of that.
            Assert.Equal(Matrix.CreateScale(2) * Matrix.CreateTranslation(0, 0, -1),
                GameDriver.Field<BasicEffect[][]>(model, "mEffects")[0][0].World);
            Color lit = renderCentre(d => model.draw(d, VIEW, Frustum));
            Assert.NotEqual(Color.Black, lit);
            // Per the check on mDiffuse further down, the first argument is the diffuse colour;
            // with it pure red and the rest zero, only the red channel can light up.
            model.Color = new ModelColor(new Vector3(1, 0, 0), Vector3.Zero, Vector3.Zero, Vector3.Zero);
            Color red = renderCentre(d => model.draw(d, VIEW, Frustum));
            Assert.True(red.R > 0 && red.G == 0 && red.B == 0);
        }

        [Fact]
        public void TexturedQuadIsDrawnWithItsEffect()
        {
            // A 2x2 white quad at the origin; its effect and texture are built in loadContent on
            // the game thread.
            TexturedQuad quad = new TexturedQuad(Vector3.Zero, 2, 2, "Images/white");
            GameDriver.OnGameThread(() => quad.loadContent(mGame.GraphicsDevice, mGame.Content, mGame.Projection));
            Assert.NotEqual(Color.Black, renderCentre(d => quad.draw(d, VIEW, Frustum)));
            // Forty units to the side lies outside the frustum, so the second render stays black.
            quad.setPos(40, 0, 0);
            Assert.Equal(new Vector3(40, 0, 0), quad.Pos);
            Assert.Equal(Color.Black, renderCentre(d => quad.draw(d, VIEW, Frustum)));
        }

        [Fact]
        public void BloomCombinesWhatWasDrawnAfterPrepare()
        {
            Color centre = Color.Transparent;
            GameDriver.OnGameThread(() =>
            {
                GraphicsDevice device = mGame.GraphicsDevice;
                BloomEffect bloom = new BloomEffect(0.25f, 4, 1.25f, 1, 1, 1, mGame);
                PresentationParameters pp = device.PresentationParameters;
                Texture2D white = mGame.Content.Load<Texture2D>("Images/white");
                // The scene target matches the back buffer and uses PreserveContents, so what was
                // drawn is kept when targets are switched inside apply.
                using (RenderTarget2D scene = new RenderTarget2D(device, pp.BackBufferWidth, pp.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents))
                {
                    device.SetRenderTarget(scene);
                    device.Clear(Color.Black);
                    // prepare comes before any scene drawing; the white square drawn after it is
                    // what apply combines.
                    bloom.prepare(device);
                    mGame.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);
                    // The square spans 540 to 740 across and 260 to 460 down, so it covers pixel
                    // (640,360), which is read below.
                    mGame.SpriteBatch.Draw(white, new Rectangle(540, 260, 200, 200), Color.White);
                    mGame.SpriteBatch.End();
                    bloom.apply(mGame.SpriteBatch);
                    // apply must leave the scene target bound, so the caller can keep drawing into
                    // it.
                    Assert.Same(scene, device.GetRenderTargets()[0].RenderTarget);
                    device.SetRenderTarget(null);
                    Color[] pixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];
                    scene.GetData(pixels);
                    centre = pixels[360 * pp.BackBufferWidth + 640];
                }
            });
            Assert.NotEqual(Color.Black, centre);
        }

        [Fact]
        public void BubbleWarpGrowsAndEnds()
        {
            WarpEffect warp = null;
            GameDriver.OnGameThread(() => warp = new WarpEffect(0, mGame));
            // The bubble is centred on the screen point (640,360), the same pixel read back below.
            warp.addBubbleWarp(new Vector2(640, 360), 0.2f, 0.5f, 1f, 1f);
            Assert.True(warp.Enabled && warp.Visible);
            // Half a second in, the bubble is still active and growing.
            warp.Update(elapsed(0.5));
            Color centre = Color.Transparent;
            GameDriver.OnGameThread(() =>
            {
                GraphicsDevice device = mGame.GraphicsDevice;
                PresentationParameters pp = device.PresentationParameters;
                using (RenderTarget2D scene = new RenderTarget2D(device, pp.BackBufferWidth, pp.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None, 0, RenderTargetUsage.PreserveContents))
                {
                    // A scene drawn into a render target is warped back into that target.
                    device.SetRenderTarget(scene);
                    // A uniform white scene stays white wherever the warp moves pixels, so the
                    // centre must come back white.
                    device.Clear(Color.White);
                    warp.Draw(elapsed(0.5));
                    device.SetRenderTarget(null);
                    Color[] pixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];
                    scene.GetData(pixels);
                    centre = pixels[360 * pp.BackBufferWidth + 640];
                }
            });
            Assert.Equal(Color.White, centre);
            Effect effect = GameDriver.Field<Effect>(warp, "mWarpEffect");
            // The position is stored in texture coordinates, so the screen point (640,360) reads
            // as (0.5,0.5).
            Assert.Equal(new Vector2(0.5f, 0.5f), effect.Parameters["pos"].GetValueVector2());
            float radius = effect.Parameters["bulgeRadius"].GetValueSingle();
            // Mid-effect the bulge radius has grown above zero but is still below the 0.2 passed
            // in.
            Assert.True(radius > 0 && radius < 0.2f);
            // A further second, 1.5 in all, ends the warp, which turns off both Enabled and
            // Visible.
            warp.Update(elapsed(1));
            Assert.False(warp.Enabled || warp.Visible);
        }

        /// <summary>
        /// One object implements every animation target interface, keeping each value in a plain
        /// field; the 2D and 3D positions are separate fields behind explicit Pos implementations.
        /// </summary>
        private class Target : MoveAnimationTarget2D, MoveAnimationTarget3D, UniformScaleAnimationTarget, RotateAnimationTarget2D,
            RotateAnimationTarget3D, AlphaAnimationTarget, ModelColorAnimationTarget
        {
            public Vector3 Pos3 = Vector3.Zero;
            public Vector2 Pos2 = Vector2.Zero;
            public Vector3 Rotations = Vector3.Zero;
            Vector2 MoveAnimationTarget2D.Pos { get { return Pos2; } }
            Vector3 MoveAnimationTarget3D.Pos { get { return Pos3; } }
            public void setPos(float x, float y) { Pos2 = new Vector2(x, y); }
            public void setPos(float x, float y, float z) { Pos3 = new Vector3(x, y, z); }
            /// <summary>
            /// Scale and Alpha start at 1, the neutral values the scale and alpha checks below
            /// measure from.
            /// </summary>
            public float Scale { get; set; } = 1;
            public float Rotation { get; set; }
            public float Alpha { get; set; } = 1;
            public ModelColor Color { get; set; }
            /// <summary>
            /// X and Y select their component; any other axis reads Z, matching setRotation.
            /// </summary>
            public float getRotation(RotateAnimation3D.Axis axis) { return axis == RotateAnimation3D.Axis.X ? Rotations.X : axis == RotateAnimation3D.Axis.Y ? Rotations.Y : Rotations.Z; }
            public void setRotation(RotateAnimation3D.Axis axis, float rotation)
            {
                if (axis == RotateAnimation3D.Axis.X) Rotations.X = rotation;
                else if (axis == RotateAnimation3D.Axis.Y) Rotations.Y = rotation;
                else Rotations.Z = rotation;
            }
        }

        /// <summary>
        /// Steps in 0.05-second ticks until the float sum reaches the span, so run(x, 0.5f) makes
        /// about ten updates; float rounding can add one extra tick.
        /// </summary>
        private static void run(IAnimation animation, float seconds)
        {
            for (float t = 0; t < seconds; t += 0.05f)
                animation.update(0.05f);
        }

        [Fact]
        public void AnimationsMoveTurnScaleAndFadeTheirTargets()
        {
            Target a = new Target(), b = new Target();
            MoveAnimation3D move = new MoveAnimation3D();
            move.move(a, 1, 1, new Vector3(10, 0, -4));
            move.start();
            run(move, 0.5f);
            // Partway through, X has left its start but not yet reached 10.
            Assert.InRange(a.Pos3.X, 1f, 9f);
            run(move, 1);
            Assert.Equal(new Vector3(10, 0, -4), a.Pos3);
            Assert.False(move.isRunning());

            MultiMoveAnimation3D multi = new MultiMoveAnimation3D();
            multi.init(a, b);
            multi.addMoveBy(1, 1, new Vector3(1, 2, 3));
            multi.start();
            run(multi, 1.2f);
            // The multi move adds its offset to each target's current position: a goes from
            // (10,0,-4) to (11,2,-1), and b goes from zero to (1,2,3).
            Assert.Equal(new Vector3(11, 2, -1), a.Pos3);
            Assert.Equal(new Vector3(1, 2, 3), b.Pos3);

            RotateAnimation3D rotate = new RotateAnimation3D(RotateAnimation3D.Axis.Y);
            rotate.rotateBy(a, 1, 1, 0, MathHelper.PiOver2);
            rotate.start();
            run(rotate, 1.2f);
            // Compared to four decimal places, since stepped float updates need not land exactly
            // on pi/2.
            Assert.Equal(MathHelper.PiOver2, a.Rotations.Y, 4);

            ModelColor red = new ModelColor(Vector3.UnitX, Vector3.Zero, Vector3.Zero, Vector3.Zero);
            ModelColorAnimation colour = new ModelColorAnimation();
            colour.changeColor(a, 1, 1, new ModelColor(Vector3.One, Vector3.Zero, Vector3.Zero, Vector3.Zero), red);
            colour.start();
            run(colour, 1.2f);
            Assert.Equal(Vector3.UnitX, a.Color.mDiffuse);

            MultiAlphaAnimation alphas = new MultiAlphaAnimation();
            alphas.init(a, b);
            // Both alphas start at 1, so a change of -0.5 leaves each at 0.5.
            alphas.addChangeAlphasBy(1, 1, -0.5f);
            alphas.start();
            run(alphas, 1.2f);
            Assert.Equal(0.5f, a.Alpha, 4);
            Assert.Equal(0.5f, b.Alpha, 4);

            // One 2D move drives several targets; a combo runs its animations together.
            MoveAnimation2D move2 = new MoveAnimation2D();
            // The multi-target wrapper lets one 2D move set the position of a and b together.
            move2.move(new MoveAnimationMultiTarget2D(a, b), 1, 1, new Vector2(3, 4));
            ComboAnimation2D combo = new ComboAnimation2D();
            combo.addAnimation(move2);
            Pulse pulse = new Pulse(a, 2, 1);
            combo.addAnimation(pulse);
            combo.start();
            run(combo, 0.5f);
            // Half a second in, the pulse running alongside the move has already raised a's scale
            // above 1.
            Assert.True(a.Scale > 1);
            run(combo, 2);
            Assert.Equal(new Vector2(3, 4), a.Pos2);
            Assert.Equal(new Vector2(3, 4), b.Pos2);
            // The pulse goes on until stopped.
            Assert.True(pulse.isRunning());
            Assert.True(a.Scale > 1);

            // The loops keep going and stay within their bounds.
            RotateLoop2D loop = new RotateLoop2D(b, -1, 1, 0, 1);
            loop.start();
            run(loop, 0.5f);
            Assert.InRange(b.Rotation, 0.3f, 1f);
            run(loop, 7);
            Assert.True(loop.isRunning());
            Assert.InRange(b.Rotation, -1f, 1f);
            Wobble2D<Target> wobble = new Wobble2D<Target>(b, 2, 1);
            wobble.start();
            run(wobble, 3);
            Assert.InRange(b.Scale, 1f, 1.1f);
            // A wobble of strength zero leaves scale and rotation as they are.
            b.Rotation = 0;
            wobble = new Wobble2D<Target>(b, 0, 1);
            wobble.start();
            run(wobble, 1);
            Assert.Equal(1f, b.Scale);
            Assert.Equal(0f, b.Rotation);

            // Vibration follows its curve; the volume fade lowers the category.
            VibrationAnimation vibration = new VibrationAnimation();
            // Player one's vibration goes from zero to (1,0.5), and CurrentVibration ends on that
            // target.
            vibration.changeVibration(PlayerIndex.One, 1, 1, Vector2.Zero, new Vector2(1, 0.5f));
            vibration.start();
            run(vibration, 1.2f);
            Assert.Equal(new Vector2(1, 0.5f), vibration.CurrentVibration);
            // The fade works on the Music category of the game's audio engine and stops running
            // once it is done.
            VolumeFadeOut fade = new VolumeFadeOut(mGame.AudioEngine.GetCategory("Music"), 1, 1);
            fade.start();
            run(fade, 1.2f);
            Assert.False(fade.isRunning());
        }

        /// <summary>
        /// A minimal concrete dialog: every override does nothing, the base gets null as its first
        /// argument, and the one element added to mElems is what draw renders.
        /// </summary>
        private class Dialog3D : Dialog3DBase
        {
            public Dialog3D(GameBase game, Object3D elem) : base(null, game) { mElems.Add(elem); }
            public override void showDialog() { }
            public override void dialogWasHidden() { }
            public override void update(Microsoft.Xna.Framework.Input.GamePadState pad, float elapsedSeconds) { }
            public override void startAnimations(bool onlyStartOnShowAnimations) { }
            public override void updateAnimations(float elapsedSeconds) { }
        }

        [Fact]
        public void UiPartsAndTheWorkerThreadDoTheirWork()
        {
            // A 3D dialog draws its elements with the game's view.
            TexturedQuad quad = new TexturedQuad(Vector3.Zero, 2, 2, "Images/white");
            GameDriver.OnGameThread(() => quad.loadContent(mGame.GraphicsDevice, mGame.Content, mGame.Projection));
            Dialog3D dialog = new Dialog3D(mGame, quad);
            // With no transform applied, the dialog's transform is identity.
            Assert.Equal(Matrix.Identity, dialog.getTransformMatrix());
            GameDriver.OnGameThread(() => dialog.draw());

            // Frames registered with a container show and hide with it; a background image moves.
            FrameContainer frames = new FrameContainer(mGame);
            Frame frame = new Frame(mGame);
            frames.registerFrame(frame);
            // Registering a frame does not show it; only showFrame does.
            Assert.False(frames.isVisible(frame));
            frames.showFrame(frame);
            Assert.True(frames.isVisible(frame) && frames.Visible);
            frames.hideFrame(frame);
            Assert.False(frames.isVisible(frame));
            BackgroundImage image = null;
            GameDriver.OnGameThread(() => image = new BackgroundImage(mGame.Content, "Images/white"));
            image.setPos(5, 6);
            Assert.Equal(new Vector2(5, 6), image.Pos);

            // The worker thread runs one job per start and reports when it is done.
            WorkerThread worker = new WorkerThread(1);
            int sum = 0;
            // The job runs on the worker thread, so the sum is updated with Interlocked, and the
            // boxed argument is unboxed to int.
            worker.startWork(arg => Interlocked.Add(ref sum, (int)arg), 20);
            // Each job is waited for before the next start, since one job runs per start.
            worker.waitForFinish();
            worker.startWork(arg => Interlocked.Add(ref sum, (int)arg), 22);
            worker.waitForFinish();
            // 20 plus 22 makes 42, which shows that both jobs ran.
            Assert.Equal(42, sum);
            // exit stops the worker so its thread does not outlive the test.
            worker.exit();
        }
    }
}
