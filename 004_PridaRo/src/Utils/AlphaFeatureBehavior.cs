/*
 * Hides any UI element flagged through the Restricted attached property and keeps it hidden.
 */
using Microsoft.UI.Xaml;

namespace PridaRo.Utils;

/// <summary>
/// Keeps a restricted UI surface collapsed.
/// </summary>
public sealed class AlphaFeatureBehavior : DependencyObject
{
    public static readonly DependencyProperty RestrictedProperty =
        DependencyProperty.RegisterAttached("Restricted", typeof(bool), typeof(AlphaFeatureBehavior), new PropertyMetadata(false, Changed));

    public static bool GetRestricted(DependencyObject target) => (bool)target.GetValue(RestrictedProperty);
    public static void SetRestricted(DependencyObject target, bool value) => target.SetValue(RestrictedProperty, value);

    private static void Changed(DependencyObject target, DependencyPropertyChangedEventArgs args)
    {
        if (!(bool)args.NewValue)
        {
            return;
        }

        if (target is UIElement element)
        {
            element.Visibility = Visibility.Collapsed;
            // The callback collapses the element again whenever a binding, style or code makes it
            // visible. Because the change handler returns early on false, clearing the flag later
            // neither removes this callback nor restores visibility.
            element.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, (_, _) =>
            {
                if (element.Visibility != Visibility.Collapsed)
                {
                    element.Visibility = Visibility.Collapsed;
                }
            });
        }
    }
}
