// Stand-ins for XNA Framework 3.1 members that MonoGame (the XNA 4 API) lacks: thin extension
// members that hand the work on to MonoGame, in the namespaces their callers import.
using System.Runtime.CompilerServices;
using System.Threading;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { None, AlphaBlend, Additive }

    public enum SaveStateMode { None, SaveState }

    /// <summary>XNA 3.1's multisample types; the value is the sample count.</summary>
    public enum MultiSampleType { None = 0, NonMaskable = 1, TwoSamples = 2, FourSamples = 4, EightSamples = 8, SixteenSamples = 16 }

    /// <summary>XNA 3.1's depth buffer object; here it marks whether depth testing is on.</summary>
    public class DepthStencilBuffer { }

    /// <summary>XNA 3.1's base type of render targets, as GetRenderTarget returns it.</summary>
    public class RenderTarget
    {
        private readonly RenderTarget2D mTarget;

        private RenderTarget(RenderTarget2D target) { mTarget = target; }

        public static implicit operator RenderTarget(RenderTarget2D target) { return target == null ? null : new RenderTarget(target); }
        public static explicit operator RenderTarget2D(RenderTarget target) { return target == null ? null : target.mTarget; }
    }

    /// <summary>A texture that the back buffer is copied into by GraphicsDevice.ResolveBackBuffer.</summary>
    public class ResolveTexture2D : Texture2D
    {
        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels > 1, format)
        {
        }
    }

    /// <summary>XNA 3.1's render states; each change is applied to the device's MonoGame state objects.</summary>
    public class RenderState
    {
        private readonly GraphicsDevice mDevice;
        private Blend mSourceBlend = Blend.One, mDestinationBlend = Blend.Zero;
        private BlendFunction mBlendFunction = BlendFunction.Add;
        private bool mAlphaBlendEnable, mScissorTestEnable;

        internal RenderState(GraphicsDevice device) { mDevice = device; }

        public Blend SourceBlend { get { return mSourceBlend; } set { mSourceBlend = value; applyBlend(); } }
        public Blend DestinationBlend { get { return mDestinationBlend; } set { mDestinationBlend = value; applyBlend(); } }
        public BlendFunction BlendFunction { get { return mBlendFunction; } set { mBlendFunction = value; applyBlend(); } }
        public bool AlphaBlendEnable { get { return mAlphaBlendEnable; } set { mAlphaBlendEnable = value; applyBlend(); } }

        public bool ScissorTestEnable
        {
            get { return mScissorTestEnable; }
            set
            {
                mScissorTestEnable = value;
                mDevice.RasterizerState = Rasterizer;
            }
        }

        // MonoGame binds a state object to one device, so each device's RenderState keeps its own pair.
        private readonly RasterizerState ScissorOn = new RasterizerState { CullMode = CullMode.None, ScissorTestEnable = true };
        private readonly RasterizerState ScissorOff = new RasterizerState { CullMode = CullMode.None, ScissorTestEnable = false };

        /// <summary>One state object for each setting, as SpriteBatch.Begin asks for it many times a frame.</summary>
        internal RasterizerState Rasterizer
        {
            get { return mScissorTestEnable ? ScissorOn : ScissorOff; }
        }

        private void applyBlend()
        {
            if (!mAlphaBlendEnable)
            {
                mDevice.BlendState = BlendState.Opaque;
                return;
            }
            mDevice.BlendState = new BlendState
            {
                ColorSourceBlend = mSourceBlend, AlphaSourceBlend = mSourceBlend,
                ColorDestinationBlend = mDestinationBlend, AlphaDestinationBlend = mDestinationBlend,
                ColorBlendFunction = mBlendFunction, AlphaBlendFunction = mBlendFunction
            };
        }
    }

    public static class Xna31GraphicsExtensions
    {
        private static readonly ConditionalWeakTable<GraphicsDevice, RenderState> sRenderStates = new ConditionalWeakTable<GraphicsDevice, RenderState>();
        private static readonly ConditionalWeakTable<GraphicsDevice, DepthStencilBuffer> sDepthBuffers = new ConditionalWeakTable<GraphicsDevice, DepthStencilBuffer>();
        private static readonly ConditionalWeakTable<GraphicsDevice, VertexDeclaration> sDeclarations = new ConditionalWeakTable<GraphicsDevice, VertexDeclaration>();

        extension(GraphicsDevice device)
        {
            public RenderState RenderState
            {
                get { return sRenderStates.GetValue(device, d => new RenderState(d)); }
            }

            /// <summary>Null switches depth testing off; a buffer switches it back on.</summary>
            public DepthStencilBuffer DepthStencilBuffer
            {
                get { return sDepthBuffers.GetValue(device, d => new DepthStencilBuffer()); }
                set
                {
                    sDepthBuffers.AddOrUpdate(device, value);
                    device.DepthStencilState = value == null ? DepthStencilState.None : DepthStencilState.Default;
                }
            }

            /// <summary>MonoGame takes the declaration from the vertex type at each draw; this only keeps it.</summary>
            public VertexDeclaration VertexDeclaration
            {
                get { return sDeclarations.TryGetValue(device, out VertexDeclaration d) ? d : null; }
                set { sDeclarations.AddOrUpdate(device, value); }
            }

            public void SetRenderTarget(int renderTargetIndex, RenderTarget2D renderTarget)
            {
                device.SetRenderTarget(renderTarget);
            }

            public RenderTarget GetRenderTarget(int renderTargetIndex)
            {
                RenderTargetBinding[] bindings = device.GetRenderTargets();
                return renderTargetIndex < bindings.Length ? (RenderTarget2D)bindings[renderTargetIndex].RenderTarget : null;
            }

            /// <summary>Copies what is on the back buffer into the texture.</summary>
            public void ResolveBackBuffer(ResolveTexture2D destination)
            {
                PresentationParameters pp = device.PresentationParameters;
                Color[] pixels = new Color[pp.BackBufferWidth * pp.BackBufferHeight];
                device.GetBackBufferData(pixels);
                if (destination.Width == pp.BackBufferWidth && destination.Height == pp.BackBufferHeight)
                    destination.SetData(pixels);
                else
                {
                    Color[] part = new Color[destination.Width * destination.Height];
                    for (int y = 0; y < destination.Height && y < pp.BackBufferHeight; y++)
                        for (int x = 0; x < destination.Width && x < pp.BackBufferWidth; x++)
                            part[y * destination.Width + x] = pixels[y * pp.BackBufferWidth + x];
                    destination.SetData(part);
                }
            }
        }

        extension(PresentationParameters pp)
        {
            public MultiSampleType MultiSampleType { get { return (MultiSampleType)pp.MultiSampleCount; } }
            public int MultiSampleQuality { get { return 0; } }
        }

        extension(RenderTarget2D target)
        {
            /// <summary>A MonoGame render target is itself the texture.</summary>
            public Texture2D GetTexture() { return target; }
        }

        extension(SpriteBatch batch)
        {
            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
            {
                batch.Begin(blendMode, sortMode, stateMode, Matrix.Identity);
            }

            /// <summary>AlphaBlend is XNA 3.1's non-premultiplied blending; the scissor test set through RenderState is kept.</summary>
            public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode, Matrix transformMatrix)
            {
                BlendState blend = blendMode == SpriteBlendMode.None ? BlendState.Opaque
                    : blendMode == SpriteBlendMode.Additive ? BlendState.Additive : BlendState.NonPremultiplied;
                batch.Begin(sortMode, blend, SamplerState.LinearClamp, DepthStencilState.None,
                    batch.GraphicsDevice.RenderState.Rasterizer, null, transformMatrix);
            }
        }

        extension(Effect effect)
        {
            public void Begin() { }
            public void End() { }
            public Effect Clone(GraphicsDevice device) { return effect.Clone(); }
        }

        extension(EffectPass pass)
        {
            /// <summary>Beginning a pass applies it.</summary>
            public void Begin() { pass.Apply(); }
            public void End() { }
        }

        extension(VertexPositionNormalTexture)
        {
            public static VertexElement[] VertexElements
            {
                get { return VertexPositionNormalTexture.VertexDeclaration.GetVertexElements(); }
            }
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public static class Xna31MathExtensions
    {
        extension(Color)
        {
            public static Color TransparentBlack { get { return new Color(0, 0, 0, 0); } }
            public static Color TransparentWhite { get { return new Color(255, 255, 255, 0); } }
        }

        extension(BoundingSphere sphere)
        {
            public bool Intersects(BoundingFrustum frustum) { return frustum.Intersects(sphere); }
        }
    }
}

namespace System.Threading
{
    public static class Xna31ThreadExtensions
    {
        extension(Thread thread)
        {
            /// <summary>The console pinned threads to hardware threads; there is nothing to pin here.</summary>
            public void SetProcessorAffinity(params int[] hardwareThreads) { }
        }
    }
}
