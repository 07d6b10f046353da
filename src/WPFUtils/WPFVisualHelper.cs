using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Threading;

namespace WPFUtils
{
    public static class WPFVisualHelper
    {
        /// <summary>
        /// Creates an adorner of type T for the element and puts it on the element's adorner
        /// layer.
        /// </summary>
        public static T AddAdorner<T>(UIElement element) where T : Adorner
        {
            T adorner = (T)Activator.CreateInstance(typeof(T), element);
            AdornerLayer.GetAdornerLayer(element).Add(adorner);
            return adorner;
        }

        /// <summary>
        /// Removes every adorner of type T from the element.
        /// </summary>
        public static void RemoveAdorner<T>(UIElement element) where T : Adorner
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            Adorner[] adorners = layer.GetAdorners(element) ?? new Adorner[0];
            foreach (T adorner in adorners.OfType<T>())
            {
                layer.Remove(adorner);
            }
        }

        /// <summary>
        /// Runs the action now on the object's own thread, else waits for its dispatcher to run it.
        /// </summary>
        public static void InvokeIfRequired(DispatcherObject target, Action action)
        {
            if (target.Dispatcher.CheckAccess())
                action();
            else
                target.Dispatcher.Invoke(action);
        }

        /// <summary>
        /// Runs the action now on the object's own thread, else queues it on its dispatcher.
        /// </summary>
        public static void BeginInvokeIfRequired(DispatcherObject target, Action action)
        {
            if (target.Dispatcher.CheckAccess())
                action();
            else
                target.Dispatcher.BeginInvoke(action);
        }
    }
}
