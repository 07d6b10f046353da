using System.Windows;

namespace WPFUtils
{
    /// <summary>
    /// The attached ErrorMessage of an element, which its error tooltip binds to.
    /// </summary>
    public static class Error
    {
        public static readonly DependencyProperty ErrorMessageProperty =
                DependencyProperty.RegisterAttached("ErrorMessage", typeof(string), typeof(Error),
                new PropertyMetadata());
    }
}
