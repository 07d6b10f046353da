using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace WPFUtils
{
    /// <summary>
    /// Draws a red border round the element that failed validation.
    /// </summary>
    public class ErrorAdorner : Adorner
    {
        public ErrorAdorner(UIElement adornedElement) : base(adornedElement)
        {
            IsHitTestVisible = false;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(null, new Pen(Brushes.Red, 2), new Rect(AdornedElement.RenderSize));
        }
    }
}
