/*
 * Builds the pane's outline expand and collapse button visuals from a single glyph bitmap and nine
 * colors. ApplyStyles seeds the colors, registers a loader for the bitmap and registers six effect
 * factories keyed by StyleEffect. It also attaches change handlers so that changing a color or the
 * bitmap invalidates the cached effects that depend on it. Each factory calls CreateEffect, which
 * picks the expand or collapse half of the bitmap and the color triple for the button state, then
 * wraps them in a custom Direct2D effect.
 */
using C1.Util.DX;
using C1.Util.DX.Direct2D;
using C1.Util.DX.WIC;

namespace C1.Win.FlexViewer
{
	public partial class C1FlexViewerPane
	{
		internal partial class PaneExtension : ExtensionInstance
		{
			/// <summary>
			/// Property key that CreateEffect sets to true through SetValue on every effect it
			/// builds.
			/// </summary>
			private const int CachedProperty = unchecked((int)0x80000006);

			/// <summary>
			/// Each color is assigned and then given a handler that invalidates only the expand and
			/// collapse effects of the same state. For example, changing OutlineButtonBackHot
			/// invalidates OutlineButtonExpandHot and OutlineButtonCollapseHot but leaves the
			/// Normal and Pressed effects alone.
			/// </summary>
			protected override void ApplyStyles()
			{
				// outline buttons using customized colors
				ColorF foreBlack = ColorF.FromArgb(64, 64, 64);
				// Borders are white in every state, and fore stays dark gray (64, 64, 64). Only
				// the back color changes: white when normal, light blue when hot, sky blue when
				// pressed.
				ColorF borderWhite = ColorF.White;
				ColorF backWhite = ColorF.White;
				ColorF backLightBlue = ColorF.LightBlue;
				ColorF backSkyBlue = ColorF.SkyBlue;
				this[StyleColor.OutlineButtonForeNormal] = foreBlack;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonForeNormal, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandNormal, (int)StyleEffect.OutlineButtonCollapseNormal }));
				this[StyleColor.OutlineButtonBackNormal] = backWhite;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonBackNormal, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandNormal, (int)StyleEffect.OutlineButtonCollapseNormal }));
				this[StyleColor.OutlineButtonBorderNormal] = borderWhite;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonBorderNormal, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandNormal, (int)StyleEffect.OutlineButtonCollapseNormal }));
				this[StyleColor.OutlineButtonForeHot] = foreBlack;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonForeHot, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandHot, (int)StyleEffect.OutlineButtonCollapseHot }));
				this[StyleColor.OutlineButtonBackHot] = backLightBlue;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonBackHot, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandHot, (int)StyleEffect.OutlineButtonCollapseHot }));
				this[StyleColor.OutlineButtonBorderHot] = borderWhite;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonBorderHot, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandHot, (int)StyleEffect.OutlineButtonCollapseHot }));
				this[StyleColor.OutlineButtonForePressed] = foreBlack;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonForePressed, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandPressed, (int)StyleEffect.OutlineButtonCollapsePressed }));
				this[StyleColor.OutlineButtonBackPressed] = backSkyBlue;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonBackPressed, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandPressed, (int)StyleEffect.OutlineButtonCollapsePressed }));
				this[StyleColor.OutlineButtonBorderPressed] = borderWhite;
				ColorRules.AddChangeHandler((int)StyleColor.OutlineButtonBorderPressed, store => store.GetEffectStore().Invalidate(new[] { (int)StyleEffect.OutlineButtonExpandPressed, (int)StyleEffect.OutlineButtonCollapsePressed }));
				// Registers a loader instead of loading the bitmap here; the lambda asks the host
				// to load Glyphs.OutlineButtons.png as PNG.
				ResourceTable.Register((int)StyleBitmap.OutlineButtons, (host, store) => host.LoadBitmap("Glyphs.OutlineButtons.png", ContainerFormatGuids.Png));
				// Every effect samples this bitmap, so a bitmap change invalidates all six
				// effects, not just one state pair.
				ResourceTable.AddChangeHandler((int)StyleBitmap.OutlineButtons, store => store.GetEffectStore().Invalidate(new[]
				{
					(int)StyleEffect.OutlineButtonExpandNormal, (int)StyleEffect.OutlineButtonExpandHot, (int)StyleEffect.OutlineButtonExpandPressed,
					(int)StyleEffect.OutlineButtonCollapseNormal, (int)StyleEffect.OutlineButtonCollapseHot, (int)StyleEffect.OutlineButtonCollapsePressed
				}));
				// Each factory casts the store to PaneExtension, so these factories only work when
				// the store passed in is this extension type; any other store throws
				// InvalidCastException.
				EffectFactories.Register((int)StyleEffect.OutlineButtonExpandNormal, (host, store) => ((PaneExtension)store).CreateEffect(host, StyleEffect.OutlineButtonExpandNormal));
				EffectFactories.Register((int)StyleEffect.OutlineButtonExpandHot, (host, store) => ((PaneExtension)store).CreateEffect(host, StyleEffect.OutlineButtonExpandHot));
				EffectFactories.Register((int)StyleEffect.OutlineButtonExpandPressed, (host, store) => ((PaneExtension)store).CreateEffect(host, StyleEffect.OutlineButtonExpandPressed));
				EffectFactories.Register((int)StyleEffect.OutlineButtonCollapseNormal, (host, store) => ((PaneExtension)store).CreateEffect(host, StyleEffect.OutlineButtonCollapseNormal));
				EffectFactories.Register((int)StyleEffect.OutlineButtonCollapseHot, (host, store) => ((PaneExtension)store).CreateEffect(host, StyleEffect.OutlineButtonCollapseHot));
				EffectFactories.Register((int)StyleEffect.OutlineButtonCollapsePressed, (host, store) => ((PaneExtension)store).CreateEffect(host, StyleEffect.OutlineButtonCollapsePressed));
			}

			/// <summary>
			/// Builds one button effect: the source rectangle comes from the effect kind and the
			/// colors from its state. The four parameters are set before FinalizeEffect is called.
			/// </summary>
			private EffectImage CreateEffect(DirectRenderHost host, StyleEffect effect)
			{
				var bitmap = this[StyleBitmap.OutlineButtons];
				var size = bitmap.GetPixelSize();
				// The bitmap holds two equal halves side by side. With a 32x16 bitmap, fgWidth and
				// fgHeight are both 16, and collapse effects shift X by 16. An odd width such as
				// 33 gives 16, leaving the last column unused.
				var fgWidth = size.Width / 2;
				var fgHeight = size.Height;
				RectL sourceRect = new RectL(0, 0, fgWidth, fgHeight);
				// specify rectangle of a button to use
				if (effect == StyleEffect.OutlineButtonCollapseNormal || effect == StyleEffect.OutlineButtonCollapseHot || effect == StyleEffect.OutlineButtonCollapsePressed)
				{
					sourceRect.X += fgWidth; // fetch collapse states from second half of the image
				}
				ColorF fgColor, bgColor, borderColor;
				switch (effect)
				{
					case StyleEffect.OutlineButtonExpandNormal:
					case StyleEffect.OutlineButtonCollapseNormal:
						fgColor = this[StyleColor.OutlineButtonForeNormal];
						bgColor = this[StyleColor.OutlineButtonBackNormal];
						borderColor = this[StyleColor.OutlineButtonBorderNormal];
						break;
					case StyleEffect.OutlineButtonExpandHot:
					case StyleEffect.OutlineButtonCollapseHot:
						fgColor = this[StyleColor.OutlineButtonForeHot];
						bgColor = this[StyleColor.OutlineButtonBackHot];
						borderColor = this[StyleColor.OutlineButtonBorderHot];
						break;
					// Covers the two Pressed effects and any other value, so an unlisted effect
					// silently gets the pressed colors.
					default:
						fgColor = this[StyleColor.OutlineButtonForePressed];
						bgColor = this[StyleColor.OutlineButtonBackPressed];
						borderColor = this[StyleColor.OutlineButtonBorderPressed];
						break;
				}

				Effect customEffect = null;
				// Chooses ArrowCustomEffect when host.IsSupported is false and
				// AlternateOutlineEffect otherwise; both are registered and created with
				// host.IsGpuRequired.
				if (!host.IsSupported)
				{
					customEffect = Effect.RegisterAndCreateCustom<ArrowCustomEffect>(host.Resources, host.IsGpuRequired);
				}
				else
				{
					customEffect = Effect.RegisterAndCreateCustom<AlternateOutlineEffect>(host.Resources, host.IsGpuRequired);
				}
				// The bitmap becomes input 0 of the effect, the one the source rectangle selects
				// from.
				customEffect.SetInput(0, bitmap, true);
				((Properties)customEffect).SetValue(CachedProperty, true);
				// Both custom effect types must expose an ArrowEffectState through CustomEffect,
				// or this cast throws. The same object carries the rectangle and colors and is
				// returned as the EffectImage.
				var param = (ArrowEffectState)customEffect.CustomEffect;
				param.iRect = sourceRect;
				param.iBorderColor = borderColor;
				param.iBackColor = bgColor;
				param.iForeColor = fgColor;
				param.FinalizeEffect(customEffect);
				return param;
			}
		}

		/// <summary>
		/// Numeric values double as int keys into the resource table.
		/// </summary>
		internal enum StyleBitmap : int
		{
			OutlineButtons = 0,
		}

		/// <summary>
		/// Three colors per state, ordered back, border, fore; the int values are the keys that
		/// ColorRules handlers are registered under.
		/// </summary>
		internal enum StyleColor : int
		{
			OutlineButtonBackNormal = 0,
			OutlineButtonBorderNormal = 1,
			OutlineButtonForeNormal = 2,
			OutlineButtonBackHot = 3,
			OutlineButtonBorderHot = 4,
			OutlineButtonForeHot = 5,
			OutlineButtonBackPressed = 6,
			OutlineButtonBorderPressed = 7,
			OutlineButtonForePressed = 8,
		}

		/// <summary>
		/// Values 0 to 2 are expand states and 3 to 5 are collapse states. CreateEffect maps the
		/// collapse values to the right half of the bitmap.
		/// </summary>
		internal enum StyleEffect : int
		{
			OutlineButtonExpandNormal = 0,
			OutlineButtonExpandHot = 1,
			OutlineButtonExpandPressed = 2,
			OutlineButtonCollapseNormal = 3,
			OutlineButtonCollapseHot = 4,
			OutlineButtonCollapsePressed = 5,
		}
	}
}
