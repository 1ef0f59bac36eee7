/*
 * Walks up the WPF visual tree and returns the first element of type T, counting the starting
 * element itself, or null once it passes the root.
 */
using System.Windows;
using System.Windows.Media;

namespace YiTranslate
{
    public class CommonControl
    {
        public static T? FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            while (current != null)
            {
                if (current is T dependencyObject)
                {
                    return dependencyObject;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null!;
        }
    }
}
