using Microsoft.UI.Xaml;

namespace PridaRo.Utils;

/// <summary>
/// Binds administrative policy availability to a setting control.
/// </summary>
public static class AdminPolicyBehavior
{
    /// <summary>
    /// Applies only when the key value changes, so a control is disabled once and never re-enabled
    /// here, even if the policy later stops managing the key.
    /// </summary>
    public static readonly DependencyProperty PreferenceKeyProperty =
        DependencyProperty.RegisterAttached("PreferenceKey", typeof(string), typeof(AdminPolicyBehavior), new PropertyMetadata(null, OnPreferenceKeyChanged));

    /// <summary>
    /// Gets the centralized preference key represented by the target control.
    /// </summary>
    public static string GetPreferenceKey(DependencyObject element)
    {
        return (string)element.GetValue(PreferenceKeyProperty);
    }

    /// <summary>
    /// Sets the centralized preference key represented by the target control.
    /// </summary>
    public static void SetPreferenceKey(DependencyObject element, string value)
    {
        element.SetValue(PreferenceKeyProperty, value);
    }

    private static void OnPreferenceKeyChanged(DependencyObject element, DependencyPropertyChangedEventArgs args)
    {
        // Non-controls, a null or non-string key, and unmanaged keys leave the element untouched.
        if (element is not Microsoft.UI.Xaml.Controls.Control control ||
            args.NewValue is not string preferenceKey ||
            !AdminPolicyService.IsManaged(preferenceKey))
        {
            return;
        }

        // Disabling alone gives no reason, so a tooltip explains that the setting is centrally
        // managed.
        control.IsEnabled = false;
        Microsoft.UI.Xaml.Controls.ToolTipService.SetToolTip(
            control,
            StringUtils.GetResString("adminPolicyManagedSettingToolTip"));
    }
}
