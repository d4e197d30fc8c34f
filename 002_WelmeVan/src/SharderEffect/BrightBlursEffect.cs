/*
 * Wraps a compiled pixel shader as a WPF effect. Each double property is a dependency property
 * whose metadata callback copies every change into its shader constant register, where the shader
 * reads it as a float. Input is sampler register 0; left unset, WPF fills it with the rendering of
 * the element the effect is attached to. The constructor loads the shader and pushes every
 * property once, so the GPU sees the defaults before any setter runs. MainWindow advances Timer,
 * and MainVM writes the other values.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace CoolDesktopProject.SharderEffect
{
    /// <summary>
    /// Pixel-shader effect of the main window's and the about window's background. Each parameter
    /// is a shader constant register (c0..c8); the shader is Resources/Shader/BrightBlurs.ps.
    /// </summary>
    public class BrightBlursEffect : ShaderEffect
    {
        /// <summary>
        /// Sampler register 0, the s0 the shader samples. BgImage's picture arrives here once the
        /// effect is set on it.
        /// </summary>
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(BrightBlursEffect), 0);
        /// <summary>
        /// Register c0, default 0. MainWindow's timer adds 0.03 every 60 milliseconds, so this
        /// value only grows while the animation runs.
        /// </summary>
        public static readonly DependencyProperty TimerProperty = DependencyProperty.Register("Timer", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));
        /// <summary>
        /// The number passed to PixelShaderConstantCallback must match the register the shader
        /// reads; a wrong number moves the value to another parameter.
        /// </summary>
        public static readonly DependencyProperty RefractonProperty = DependencyProperty.Register("Refracton", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(158.0, PixelShaderConstantCallback(1)));
        public static readonly DependencyProperty VerticalTroughWidthProperty = DependencyProperty.Register("VerticalTroughWidth", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(20.0, PixelShaderConstantCallback(2)));
        public static readonly DependencyProperty Wobble2Property = DependencyProperty.Register("Wobble2", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(30.0, PixelShaderConstantCallback(3)));
        public static readonly DependencyProperty ShowOrgProperty = DependencyProperty.Register("ShowOrg", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(4.0, PixelShaderConstantCallback(4)));
        public static readonly DependencyProperty HueProperty = DependencyProperty.Register("Hue", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(5)));
        public static readonly DependencyProperty SaturationProperty = DependencyProperty.Register("Saturation", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(1.5, PixelShaderConstantCallback(6)));
        /// <summary>
        /// The only negative default, -0.25; the values are passed to the shader as they are.
        /// </summary>
        public static readonly DependencyProperty LuminosityProperty = DependencyProperty.Register("Luminosity", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(-0.25, PixelShaderConstantCallback(7)));
        public static readonly DependencyProperty WarpFlagProperty = DependencyProperty.Register("WarpFlag", typeof(double), typeof(BrightBlursEffect), new UIPropertyMetadata(1.0, PixelShaderConstantCallback(8)));

        public BrightBlursEffect()
        {
            // The pack URI points to a resource in the WelmeVan assembly, so the .ps file must be
            // built into it as a resource, or loading the shader fails.
            PixelShader = new PixelShader { UriSource = new Uri("pack://application:,,,/WelmeVan;component/Resources/Shader/BrightBlurs.ps") };
            // Callbacks fire only on change, so without these calls the registers would stay zero
            // until each property is first set.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(TimerProperty);
            UpdateShaderValue(RefractonProperty);
            UpdateShaderValue(VerticalTroughWidthProperty);
            UpdateShaderValue(Wobble2Property);
            UpdateShaderValue(ShowOrgProperty);
            UpdateShaderValue(HueProperty);
            UpdateShaderValue(SaturationProperty);
            UpdateShaderValue(LuminosityProperty);
            UpdateShaderValue(WarpFlagProperty);
        }

        /// <summary>
        /// Like the other properties, it may be set only on the thread that created the effect,
        /// since dependency objects keep thread affinity.
        /// </summary>
        public Brush Input { get => (Brush)GetValue(InputProperty); set => SetValue(InputProperty, value); }
        public double Timer { get => (double)GetValue(TimerProperty); set => SetValue(TimerProperty, value); }
        public double Refracton { get => (double)GetValue(RefractonProperty); set => SetValue(RefractonProperty, value); }
        public double VerticalTroughWidth { get => (double)GetValue(VerticalTroughWidthProperty); set => SetValue(VerticalTroughWidthProperty, value); }
        public double Wobble2 { get => (double)GetValue(Wobble2Property); set => SetValue(Wobble2Property, value); }
        public double ShowOrg { get => (double)GetValue(ShowOrgProperty); set => SetValue(ShowOrgProperty, value); }
        public double Hue { get => (double)GetValue(HueProperty); set => SetValue(HueProperty, value); }
        public double Saturation { get => (double)GetValue(SaturationProperty); set => SetValue(SaturationProperty, value); }
        public double Luminosity { get => (double)GetValue(LuminosityProperty); set => SetValue(LuminosityProperty, value); }
        public double WarpFlag { get => (double)GetValue(WarpFlagProperty); set => SetValue(WarpFlagProperty, value); }
    }
}
