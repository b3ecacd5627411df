/*
 * Restyles toolbar buttons, split buttons and tab views so their backgrounds follow an acrylic
 * setting. Apply gives each control its own AcrylicBrush per background key, kept in a weak
 * per-control table and reconfigured in place on later calls. Configure fills each brush either
 * from the shared ToolbarAcrylicBrush material or from a solid fallback color. For plain buttons
 * Apply then repoints the template's Background keyframes at those brushes, and for split buttons
 * it replaces the Background setters of the CommonStates states. Controls rerun Apply on Loaded
 * and on theme change with the last stored acrylic flag.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.UI;

namespace PridaRo.Utils
{
    internal static class ToolbarAppearance
    {
        /// <summary>
        /// Per-control state: the last acrylic flag, the brushes created for each entry of
        /// stateKeys, and the setters this class added to each split-button visual state, so a
        /// later call can remove them instead of stacking duplicates.
        /// </summary>
        private sealed class ControlAppearance
        {
            public bool Acrylic;
            public readonly Dictionary<string, AcrylicBrush> Brushes = new();
            public readonly Dictionary<VisualState, List<Setter>> SplitBackgroundSetters = new();
        }

        /// <summary>
        /// Keyed weakly, so an entry lives only as long as its control.
        /// </summary>
        private static readonly ConditionalWeakTable<Control, ControlAppearance> controlAppearances = new();
        /// <summary>
        /// Background resource keys; each gets its own brush stored under the same key in the
        /// control's Resources.
        /// </summary>
        private static readonly string[] stateKeys =
        {
            "ButtonBackground","ButtonBackgroundPointerOver","ButtonBackgroundPressed","ButtonBackgroundDisabled",
            "SplitButtonBackground","SplitButtonBackgroundPointerOver","SplitButtonBackgroundPressed","SplitButtonBackgroundDisabled"
        };

        /// <summary>
        /// Null entries are skipped. Calling again for the same control reuses its brushes and only
        /// changes their settings, so calls on load or theme change do not add new resources.
        /// </summary>
        public static void Apply(bool acrylic, params Control[] buttons)
        {
            var resources = Application.Current.Resources;
            var material = resources["ToolbarAcrylicBrush"] as Brush;
            foreach (var button in buttons)
            {
                if (button is null) continue;
                // The factory runs only on the first call for a control, so the Loaded and
                // ActualThemeChanged handlers are attached once; they read state.Acrylic when they
                // fire, so they reapply whatever flag the latest call stored.
                var appearance = controlAppearances.GetValue(button, control =>
                {
                    var state = new ControlAppearance();
                    control.Loaded += (_, _) => Apply(state.Acrylic, control);
                    control.ActualThemeChanged += (_, _) => Apply(state.Acrylic, control);
                    return state;
                });
                appearance.Acrylic = acrylic;
                var brushes = appearance.Brushes;
                foreach (var key in stateKeys)
                {
                    // Brushes are created once per key and then mutated, so anything already
                    // holding one, such as an animation keyframe, sees the new settings.
                    if (!brushes.TryGetValue(key, out var brush))
                    {
                        brush = new AcrylicBrush();
                        brushes.Add(key, brush);
                        button.Resources[key] = brush;
                    }
                    // Fallback keys: both normal keys use CustomButtonBackgroundNormal,
                    // ButtonBackgroundDisabled uses SplitButtonBackgroundDisabled, every other key
                    // uses itself. The disabled plain-button brush is never acrylic, so it always
                    // draws its fallback color.
                    Configure(brush, key,
                        key == "ButtonBackground" || key == "SplitButtonBackground" ? "CustomButtonBackgroundNormal" :
                        key == "ButtonBackgroundDisabled" ? "SplitButtonBackgroundDisabled" : key,
                        acrylic && key != "ButtonBackgroundDisabled", material);
                }
                // A SplitButton takes the split-button normal brush, any other control the plain
                // one.
                var normalBrush = brushes[button is SplitButton ? "SplitButtonBackground" : "ButtonBackground"];
                button.Background = normalBrush;
                if (button is Button)
                {
                    // The template is assigned only when it differs; ApplyTemplate makes sure the
                    // template's visual tree exists before its states are searched.
                    var template = (ControlTemplate)resources["ToolbarButtonTemplate"];
                    if (button.Template != template) button.Template = template;
                    button.ApplyTemplate();
                    if (VisualTreeHelper.GetChildrenCount(button) > 0 &&
                        VisualTreeHelper.GetChild(button, 0) is FrameworkElement root)
                    {
                        foreach (var group in VisualStateManager.GetVisualStateGroups(root))
                            foreach (var state in group.States)
                            {
                                // Only these three states are rewritten; their Background
                                // keyframes are pointed at this control's brushes. Normal has no
                                // entry because Background is set directly above.
                                string? brushKey = state.Name switch { "PointerOver" => "ButtonBackgroundPointerOver", "Pressed" => "ButtonBackgroundPressed", "Disabled" => "ButtonBackgroundDisabled", _ => null };
                                if (brushKey is null || state.Storyboard is null) continue;
                                foreach (var timeline in state.Storyboard.Children)
                                    if (timeline is ObjectAnimationUsingKeyFrames animation && Storyboard.GetTargetProperty(animation) == "Background")
                                        foreach (var frame in animation.KeyFrames) frame.Value = brushes[brushKey];
                            }
                        // A disabled control already shows its Disabled storyboard with the old
                        // values; stepping to Normal and back reruns it with the new brushes,
                        // without transitions.
                        if (!button.IsEnabled)
                        {
                            VisualStateManager.GoToState(button, "Normal", false);
                            VisualStateManager.GoToState(button, "Disabled", false);
                        }
                    }
                }
                if (button is SplitButton)
                {
                    // The root Grid carries the normal brush while the primary and secondary
                    // halves are cleared to transparent, so only the state setters below color a
                    // half.
                    button.ApplyTemplate();
                    if (VisualTreeHelper.GetChildrenCount(button) > 0 &&
                        VisualTreeHelper.GetChild(button, 0) is Grid section)
                    {
                        section.Background = normalBrush;
                        if (section.FindName("PrimaryBackgroundGrid") is Grid primary &&
                            section.FindName("SecondaryBackgroundGrid") is Grid secondary)
                        {
                            var transparent = new SolidColorBrush(Colors.Transparent);
                            primary.Background = transparent;
                            secondary.Background = transparent;
                            foreach (var group in VisualStateManager.GetVisualStateGroups(section))
                                foreach (var state in group.States)
                                {
                                    // Only CommonStates entries are edited; states whose names
                                    // start with Checked keep the template's setters.
                                    if (state.Name.StartsWith("Checked") || group.Name != "CommonStates") continue;
                                    // Setters added on an earlier call are removed first, then any
                                    // remaining setter whose target path mentions Background, so
                                    // the three setters added below are the state's only
                                    // background rules.
                                    if (appearance.SplitBackgroundSetters.TryGetValue(state, out var oldSetters))
                                        foreach (var oldSetter in oldSetters) state.Setters.Remove(oldSetter);
                                    for (int i = state.Setters.Count - 1; i >= 0; i--)
                                        if (state.Setters[i] is Setter setter && (setter.Target?.Path?.Path?.Contains("Background") ?? false))
                                            state.Setters.RemoveAt(i);
                                    Brush? primaryBrush = transparent;
                                    Brush? secondaryBrush = transparent;
                                    // PrimaryPointerOver colors only the primary half and any
                                    // other PointerOver state only the secondary. For pressed
                                    // states a Primary prefix colors just the primary half, a
                                    // Secondary prefix just the secondary, and FlyoutOpen or an
                                    // unprefixed Pressed colors both. Other states leave both
                                    // halves transparent.
                                    if (state.Name.Contains("PointerOver"))
                                    {
                                        if (state.Name.StartsWith("Primary"))
                                            primaryBrush = brushes["SplitButtonBackgroundPointerOver"];
                                        else
                                            secondaryBrush = brushes["SplitButtonBackgroundPointerOver"];
                                    }
                                    else if (state.Name.Contains("Pressed") || state.Name == "FlyoutOpen")
                                    {
                                        if (!state.Name.StartsWith("Secondary"))
                                            primaryBrush = brushes["SplitButtonBackgroundPressed"];
                                        if (!state.Name.StartsWith("Primary"))
                                            secondaryBrush = brushes["SplitButtonBackgroundPressed"];
                                    }
                                    // Recorded per state so the next call can remove exactly these
                                    // setters.
                                    appearance.SplitBackgroundSetters[state] = new List<Setter>
                                    {
                                        SetStateBackground(state, section, normalBrush),
                                        SetStateBackground(state, primary, primaryBrush),
                                        SetStateBackground(state, secondary, secondaryBrush)
                                    };
                                }
                            // An already active state keeps its old setter values; leaving it for
                            // Normal and returning applies the new setters at once.
                            foreach (var group in VisualStateManager.GetVisualStateGroups(section))
                                if (group.Name == "CommonStates" && group.CurrentState is VisualState current && current.Name != "Normal")
                                {
                                    VisualStateManager.GoToState(button, "Normal", false);
                                    VisualStateManager.GoToState(button, current.Name, false);
                                }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds a setter that puts the brush on the grid's Background, adds it to the state and
        /// returns it so the caller can track and later remove it.
        /// </summary>
        private static Setter SetStateBackground(VisualState state, Grid target, Brush brush)
        {
            var setter = new Setter
            {
                Target = new TargetPropertyPath { Target = target, Path = new PropertyPath("Background") },
                Value = brush
            };
            state.Setters.Add(setter);
            return setter;
        }

        /// <summary>
        /// Toggles the acrylic brushes defined in each of the tab view's theme dictionaries: with
        /// acrylic off they are forced to draw their fallback color. Missing keys and non-acrylic
        /// values are skipped, and a null tab view does nothing.
        /// </summary>
        public static void ApplyTabs(bool acrylic, TabView? tabs)
        {
            if (tabs is null) return;
            foreach (var dictionaryObject in tabs.Resources.ThemeDictionaries.Values)
            {
                if (dictionaryObject is not ResourceDictionary dictionary) continue;
                foreach (var key in new[] { "TabViewItemHeaderBackgroundSelected", "TabItemBackdropPointerOver", "TabItemBackdropPressed", "TabItemBackdropDisabled" })
                    if (dictionary.TryGetValue(key, out var value) && value is AcrylicBrush brush)
                        brush.AlwaysUseFallback = !acrylic;
            }
        }

        public static void ApplyTabContent(bool acrylic, Grid content)
        {
            // An existing acrylic background is reconfigured in place. The state name TabContent
            // matches neither suffix in Configure, so no extra tint opacity is added.
            var brush = content.Background as AcrylicBrush ?? new AcrylicBrush();
            Configure(brush, "TabContent", "WindowBackground", acrylic,
                Application.Current.Resources["MyAcrylicBrushTabContent"] as Brush);
            content.Background = brush;
        }

        /// <summary>
        /// With acrylic enabled and an AcrylicBrush material, tint and fallback settings are copied
        /// and tint opacity rises by state suffix: Pressed adds 0.08, PointerOver 0.04, others
        /// nothing, clamped to 0..1, so a material opacity of 0.95 gives a pressed brush 1.0 rather
        /// than 1.03.
        /// </summary>
        private static void Configure(AcrylicBrush brush, string state, string fallbackKey, bool enabled, Brush? material)
        {
            var fallback = Application.Current.Resources[fallbackKey] as SolidColorBrush;
            if (enabled && material is AcrylicBrush sourceBrush)
            {
                brush.TintColor = sourceBrush.TintColor;
                double delta = state.EndsWith("Pressed") ? .08 : state.EndsWith("PointerOver") ? .04 : 0;
                brush.TintOpacity = Math.Clamp(sourceBrush.TintOpacity + delta, 0, 1);
                brush.TintLuminosityOpacity = sourceBrush.TintLuminosityOpacity;
                brush.FallbackColor = sourceBrush.FallbackColor;
                brush.Opacity = 1;
                brush.AlwaysUseFallback = sourceBrush.AlwaysUseFallback;
            }
            else
            {
                // Otherwise the brush is locked to a solid color: the material's color when
                // acrylic is on and the material is a SolidColorBrush, else the fallbackKey
                // resource's color, else transparent when that resource is missing or not a
                // SolidColorBrush.
                brush.FallbackColor = enabled && material is SolidColorBrush solid ? solid.Color : fallback?.Color ?? Colors.Transparent;
                brush.Opacity = 1;
                brush.AlwaysUseFallback = true;
            }
        }
    }
}
