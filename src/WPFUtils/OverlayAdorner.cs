/*
 * Lays a translucent white panel holding a centred text block over an element. The panel is the
 * adorner's only visual child and is measured and arranged at the element's rendered size. It
 * therefore covers the element and, because it has a background, takes its mouse input.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace WPFUtils
{
    /// <summary>
    /// Covers the element with a translucent panel that shows DisplayText and takes the clicks.
    /// </summary>
    public class OverlayAdorner : Adorner
    {
        private Border panel;

        public TextBlock DisplayText { get; private set; }

        public OverlayAdorner(UIElement adornedElement) : base(adornedElement)
        {
            DisplayText = new TextBlock
            {
                FontSize = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            };
            panel = new Border
            {
                Background = new SolidColorBrush(Color.FromArgb(160, 255, 255, 255)),
                Child = DisplayText
            };
            AddVisualChild(panel);
        }

        /// <summary>
        /// Must match the one AddVisualChild call in the constructor; GetVisualChild returns the
        /// panel whatever the index.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return panel;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            panel.Measure(AdornedElement.RenderSize);
            return AdornedElement.RenderSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            panel.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}
