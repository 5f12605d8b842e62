/*
 * Static helpers that search a WPF visual tree depth-first for the first descendant of a given
 * type, and one that deletes a file only if it exists.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace DPSecureApp.Pages.VideoAnalytics.Utility
{
    public class Common
    {
        /// <summary>
        /// Checks each child before its subtree, and searches a whole subtree before moving to the
        /// next sibling. Null input or no match gives null.
        /// </summary>
        public static T GetChildOfType<T>(DependencyObject depObj)
    where T : DependencyObject
        {
            if (depObj == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = child as T
                             ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        /// <summary>
        /// Same search order as GetChildOfType, but obj is not checked for null here.
        /// </summary>
        public static childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem) return (childItem)child;

                childItem childOfChild = FindVisualChild<childItem>(child);

                if (childOfChild != null) return childOfChild;
            }
            return null;
        }

        public static void DeleteFile(string filePath)
        {
            // A missing file is skipped silently, but File.Delete can still throw, e.g. for a
            // locked or read-only file.
            if (File.Exists(filePath)) File.Delete(filePath);
        }

    }
}
