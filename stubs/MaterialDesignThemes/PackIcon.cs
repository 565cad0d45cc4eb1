// Stand-in for the MaterialDesignThemes.Wpf library, which no package registry here serves. It holds
// only the PackIcon control and the icon kinds that the program names; the icons' path data comes
// from the Material.Icons package.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Material.Icons;

namespace MaterialDesignThemes.Wpf
{
    public enum PackIconKind { CircleSmall, Microphone }

    /// <summary>
    /// Draws the icon of its Kind, a 24 by 24 path scaled to the control's size, in its Foreground.
    /// </summary>
    public class PackIcon : Control
    {
        public static readonly DependencyProperty KindProperty = DependencyProperty.Register(
            nameof(Kind), typeof(PackIconKind), typeof(PackIcon),
            new FrameworkPropertyMetadata(PackIconKind.CircleSmall, FrameworkPropertyMetadataOptions.AffectsRender));

        static PackIcon()
        {
            ForegroundProperty.OverrideMetadata(typeof(PackIcon),
                new FrameworkPropertyMetadata((d, e) => ((PackIcon)d).InvalidateVisual()));
        }

        public PackIconKind Kind
        {
            get => (PackIconKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            var data = Geometry.Parse(MaterialIconDataProvider.GetData(Enum.Parse<MaterialIconKind>(Kind.ToString())));
            drawingContext.PushTransform(new ScaleTransform(ActualWidth / 24, ActualHeight / 24));
            drawingContext.DrawGeometry(Foreground, null, data);
            drawingContext.Pop();
        }
    }
}
