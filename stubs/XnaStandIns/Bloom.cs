// Stand-in for the "Bloom Postprocess" renderer (namespace BloomPostprocess: BloomComponent and
// BloomSettings) that the game was built with; its effects are not available here. This stand-in
// keeps the component's job in the frame without the glow: BeginDraw binds its own scene target
// (one player's viewport in size, with a depth buffer), the game draws the scene into it, and Draw
// leaves that image, alpha kept, unbloomed in FinalRenderTarget and rebinds whatever target was
// bound before BeginDraw. BloomSettings only carries the preset list the game picks from; the
// pass-through ignores it.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BloomPostprocess
{
    /// <summary>
    /// Scene target plus post-process, one per player. Not a game component: the game never adds
    /// it to Components, never calls Initialize or Dispose, and calls Load, BeginDraw and Draw itself.
    /// </summary>
    public class BloomComponent
    {
        private readonly Game game;
        private RenderTarget2D sceneRenderTarget;
        private RenderTargetBinding[] previousRenderTargets;

        public BloomComponent(Game game)
        {
            this.game = game;
        }

        /// <summary>The preset in use. The pass-through draws the same whatever it is.</summary>
        public BloomSettings Settings { get; set; }

        /// <summary>The finished image of the last Draw (the scene, unbloomed, with its alpha); null before Load.</summary>
        public RenderTarget2D FinalRenderTarget
        {
            get { return sceneRenderTarget; }
        }

        /// <summary>
        /// Creates the scene target at the size of one player's viewport, split from the back buffer
        /// as the game splits it: one player the whole of it, two players half its height each,
        /// three or four players a quarter each.
        /// </summary>
        public void Load(int playerCount)
        {
            GraphicsDevice device = game.GraphicsDevice;
            PresentationParameters pp = device.PresentationParameters;
            int width = pp.BackBufferWidth;
            int height = pp.BackBufferHeight;

            if (playerCount == 2)
            {
                height /= 2;
            }
            else if (playerCount > 2)
            {
                width /= 2;
                height /= 2;
            }

            if (sceneRenderTarget != null)
            {
                sceneRenderTarget.Dispose();
            }
            sceneRenderTarget = new RenderTarget2D(device, width, height, false,
                SurfaceFormat.Color, DepthFormat.Depth24Stencil8);
        }

        /// <summary>
        /// Binds the scene target so the scene that follows is drawn into it. The caller clears it.
        /// </summary>
        public void BeginDraw()
        {
            GraphicsDevice device = game.GraphicsDevice;
            previousRenderTargets = device.GetRenderTargets();
            device.SetRenderTarget(sceneRenderTarget);
        }

        /// <summary>
        /// Ends the scene: the image stays in FinalRenderTarget as drawn (no bloom), and the render
        /// target that was bound before BeginDraw is bound again (the back buffer if none was).
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            if (previousRenderTargets == null)
            {
                return;
            }

            GraphicsDevice device = game.GraphicsDevice;
            if (previousRenderTargets.Length == 0)
            {
                device.SetRenderTarget(null);
            }
            else
            {
                device.SetRenderTargets(previousRenderTargets);
            }
            previousRenderTargets = null;
        }
    }

    /// <summary>
    /// A bloom preset. The game only picks one from PresetSettings (index 3) and hands it to
    /// BloomComponent.Settings, which the pass-through ignores, so it carries no values.
    /// </summary>
    public class BloomSettings
    {
        /// <summary>The presets, in the renderer's order: Default, Soft, Desaturated, Saturated, Blurry, Subtle.</summary>
        public static readonly BloomSettings[] PresetSettings =
        {
            new BloomSettings(),
            new BloomSettings(),
            new BloomSettings(),
            new BloomSettings(),
            new BloomSettings(),
            new BloomSettings(),
        };
    }
}
