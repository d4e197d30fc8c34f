/*
 * Wraps a pixel shader file as a WPF effect whose inputs can be bound. Each dependency property is
 * tied to a shader register, and the constructor loads the shader from the plugin assembly's
 * resources. It then pushes every property's current value once, so the shader starts with the
 * defaults.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace DefaultPluginModule.Shaders
{
    /// <summary>
    /// Pivot tilt of the clock: Input is the rendered element, PivotAmount (c0) the tilt and Edge (c1)
    /// the side it turns about. The shipped PivotEffect.ps is a pass-through placeholder.
    /// </summary>
    public class PivotEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty = ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(PivotEffect), 0);
        /// <summary>
        /// PixelShaderConstantCallback copies each new value into register c0 (c1 for Edge below),
        /// so setting the property alone updates the rendering.
        /// </summary>
        public static readonly DependencyProperty PivotAmountProperty = DependencyProperty.Register("PivotAmount", typeof(double), typeof(PivotEffect), new UIPropertyMetadata(0.0, PixelShaderConstantCallback(0)));
        public static readonly DependencyProperty EdgeProperty = DependencyProperty.Register("Edge", typeof(double), typeof(PivotEffect), new UIPropertyMetadata(0.5, PixelShaderConstantCallback(1)));

        public PivotEffect()
        {
            PixelShader = new PixelShader { UriSource = new Uri("pack://application:,,,/DefaultPluginModule;component/Shaders/PivotEffect.ps", UriKind.Absolute) };
            // Without these calls a register gets no value until its property changes, so the
            // defaults 0.0 and 0.5 would not reach the shader.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(PivotAmountProperty);
            UpdateShaderValue(EdgeProperty);
        }

        public Brush Input
        {
            get { return (Brush)GetValue(InputProperty); }
            set { SetValue(InputProperty, value); }
        }

        public double PivotAmount
        {
            get { return (double)GetValue(PivotAmountProperty); }
            set { SetValue(PivotAmountProperty, value); }
        }

        public double Edge
        {
            get { return (double)GetValue(EdgeProperty); }
            set { SetValue(EdgeProperty, value); }
        }
    }
}
