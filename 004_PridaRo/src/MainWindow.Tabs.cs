/*
 * Manages the window's archive tabs and the panels around them. Tabs form groups under a root tab
 * whose path equals the group key. The collapsedTabGroups set decides which member tabs are
 * hidden, and each root tab's header is rebuilt from its group's current members. Nested archive
 * tabs are found through their page's parent link, and closing everything walks children before
 * parents. When the last tab goes, the window returns to the home panel with a cross-fade guarded
 * by panelTransitionVersion. Each selection change resets the menus and then enables them from the
 * selected page once its archive has been read.
 */
using CommunityToolkit.WinUI;
using CommunityToolkit.WinUI.Animations;
using CommunityToolkit.WinUI.Helpers;
using Microsoft.UI;
using Microsoft.UI.Input;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.Graphics.Display;
using Microsoft.Win32;
using Microsoft.Windows.Storage.Pickers;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Vanara.PInvoke;
using Windows.ApplicationModel.DataTransfer;
using Windows.Graphics;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.UI;
using WinUIEx;
using PridaRo.Utils;
using static PridaRo.Utils.ArchiveObfuscation;
using MenuFlyoutItem = Microsoft.UI.Xaml.Controls.MenuFlyoutItem;
using ToolTip = Microsoft.UI.Xaml.Controls.ToolTip;


namespace PridaRo
{
  public sealed partial class MainWindow : WindowEx
  {
    /// <summary>
    /// Returns the index just after the last tab in groupKey, compared case-insensitively, so a new
    /// member lands at the end of its group. Example: with five tabs and group members at 1 and 3,
    /// the result is 4; with no member, the result is 5, which appends.
    /// </summary>
    private int GetTabGroupInsertIndex(string groupKey)
    {
      // Stays -1 when no tab matches; the loop overwrites it on every match, so the last match
      // wins.
      var insertIndex = -1;

      for (var index = 0; index < tab1.TabItems.Count; index++)
      {
        if (tab1.TabItems[index] is not TabViewItem tab)
          continue;

        if (tab.DataContext is not TabEntry entry)
          continue;

        if (!string.Equals(entry.tabGroupKey, groupKey, StringComparison.OrdinalIgnoreCase))
          continue;

        insertIndex = index;
      }

      return insertIndex < 0 ? tab1.TabItems.Count : insertIndex + 1;
    }

    private void TabGroupToggle_Click(object sender, RoutedEventArgs e)
    {
      // The button's Tag carries the group key; a missing or blank key does nothing.
      if (sender is not Button button || button.Tag is not string groupKey || string.IsNullOrWhiteSpace(groupKey))
        return;

      // Flips the group's state: a key already in collapsedTabGroups is expanded, any other key is
      // collapsed.
      SetTabGroupCollapsed(groupKey, !collapsedTabGroups.Contains(groupKey));
    }

    /// <summary>
    /// Stores the state in collapsedTabGroups first, then hides or shows the group's tabs and
    /// refreshes the root header, which reads that set.
    /// </summary>
    private void SetTabGroupCollapsed(string groupKey, bool collapsed)
    {
      if (collapsed)
        collapsedTabGroups.Add(groupKey);
      else
        collapsedTabGroups.Remove(groupKey);

      TabViewItem rootTab = null;

      foreach (var tab in tab1.TabItems.OfType<TabViewItem>())
      {
        if (tab.DataContext is not TabEntry entry || !string.Equals(entry.tabGroupKey, groupKey, StringComparison.OrdinalIgnoreCase))
          continue;

        // The root tab is the member whose path equals the group key; it is never hidden, so it
        // stays as the group's handle.
        if (entry.tabArcPath.Equals(groupKey, StringComparison.OrdinalIgnoreCase))
        {
          rootTab = tab;
          continue;
        }

        tab.Visibility = collapsed ? Visibility.Collapsed : Visibility.Visible;
      }

      // Keeps a hidden tab from staying selected by moving the selection to the root; if no root
      // was found, rootTab is null and the selection is cleared.
      if (collapsed && tab1.SelectedItem is TabViewItem selectedTab && selectedTab.Visibility == Visibility.Collapsed)
        tab1.SelectedItem = rootTab;

      RefreshTabGroupHeader(groupKey);
    }

    private void RefreshTabGroupHeader(string groupKey)
    {
      // Members include the root tab itself.
      var members = tab1.TabItems.OfType<TabViewItem>()
              .Where(tab => tab.DataContext is TabEntry entry && string.Equals(entry.tabGroupKey, groupKey, StringComparison.OrdinalIgnoreCase))
              .ToList();

      var rootTab = members.FirstOrDefault(tab => ((TabEntry)tab.DataContext).tabArcPath.Equals(groupKey, StringComparison.OrdinalIgnoreCase));

      if (rootTab?.DataContext is not TabEntry entry)
        return;

      // With only the root left, the group is dissolved: its key and collapse state are dropped,
      // accent and toggle are hidden, and the hints go back to the tab's own path and name.
      if (members.Count == 1)
      {
        collapsedTabGroups.Remove(groupKey);
        entry.tabGroupKey = null;
        entry.tabGroupBrush = new SolidColorBrush(Microsoft.UI.Colors.Transparent);
        entry.tabGroupAccentVisibility = Visibility.Collapsed;
        entry.tabGroupToggleVisibility = Visibility.Collapsed;
        entry.tabGroupTitleVisibility = Visibility.Visible;
        entry.tabGroupCount = 0;
        entry.tabArcHint = entry.tabArcPath;
        entry.tabArcIconHint = entry.tabArcName;
        rootTab.Visibility = Visibility.Visible;
        // Assigning the same entry object again would not register as a change, so clearing
        // DataContext first forces the bindings to re-read the edited fields.
        rootTab.DataContext = null;
        rootTab.DataContext = entry;
        return;
      }

      // Counts the children without the root: a root plus three children gives 3.
      entry.tabGroupCount = members.Count - 1;
      var collapsed = collapsedTabGroups.Contains(groupKey);
      entry.tabGroupToggleGlyph = collapsed ? "\uE76C" : "\uE76B";
      entry.tabGroupTitleVisibility = collapsed ? Visibility.Collapsed : Visibility.Visible;
      // A collapsed header shows the archive name as its icon hint; an expanded one shows the full
      // path.
      entry.tabArcIconHint = collapsed ? entry.tabArcName : entry.tabArcPath;

      rootTab.DataContext = null;
      rootTab.DataContext = entry;
    }

    public bool HasOpenNestedArchiveForEntries(CorePage parentPage, IEnumerable<string> entryPaths)
    {
      if (parentPage == null || entryPaths == null)
        return false;

      // Normalises to forward slashes without leading or trailing slashes, so "docs\" and "/docs/"
      // both become "docs".
      var selectedEntryPaths = entryPaths
          .Where(path => !string.IsNullOrWhiteSpace(path))
          .Select(path => path.Replace('\\', '/').Trim('/'))
          .ToList();

      foreach (var tab in tab1.TabItems.OfType<TabViewItem>())
      {
        if (tab.Content is not CorePage page)
          continue;

        if (!ReferenceEquals(page.NestedArchiveContext?.ParentPage, parentPage))
          continue;

        var childEntryPath = (page.NestedArchiveContext.EntryPath ?? string.Empty).Replace('\\', '/').Trim('/');

        // The appended slash limits matches to whole path segments: "docs" matches "docs/a.zip"
        // but not "docsx/a.zip". Comparison ignores case.
        if (selectedEntryPaths.Any(path =>
            childEntryPath.Equals(path, StringComparison.OrdinalIgnoreCase) ||
            childEntryPath.StartsWith(path + "/", StringComparison.OrdinalIgnoreCase)))
          return true;
      }

      return false;
    }

    public void BuildMultiOpenMenu()
    {

    }

    public async void CloseCurrentTab()
    {
      // Does nothing when no tab is selected.
      if (tab1.SelectedItem is TabViewItem selectedTab)
        await CloseNestedTabChainAsync(selectedTab);
    }

    private async void CloseTabByName(string tabName)
    {
      // Finds the first tab with this Name; an unknown name closes nothing.
      var tabView = tab1.TabItems.OfType<TabViewItem>()
          .FirstOrDefault(tab => tab.Name == tabName);

      if (tabView != null)
        await CloseNestedTabChainAsync(tabView);
    }

    /// <summary>
    /// Closes every tab with nested children before their parents, and returns false at the first
    /// page that refuses. Tabs already closed stay closed, and the rest stay open.
    /// </summary>
    private async Task<bool> CloseAllTabsAsync()
    {
      var initialTabs = tab1.TabItems.OfType<TabViewItem>().ToList();
      var postOrder = new List<TabViewItem>();

      foreach (var tab in initialTabs)
      {
        // Starts a post-order walk only from top-level pages, meaning pages with no nested parent.
        if (tab.Content is CorePage page &&
            ReferenceEquals(page.NestedArchiveContext?.ParentPage, null))
        {
          CollectNestedTabsPostOrder(page, postOrder);
        }
      }

      // Appends tabs the walks did not reach, in their original order, such as tabs without a
      // CorePage or nested tabs whose parent page is not open.
      foreach (var tab in initialTabs)
      {
        if (!postOrder.Contains(tab))
          postOrder.Add(tab);
      }

      foreach (var tab in postOrder)
      {
        // A tab whose content is not a CorePage also stops the loop with false.
        if (tab.Content is not CorePage page || !await page.CloseThisTab())
          return false;

        if (page.ActiveFile != null)
        {
          // Drops only the first MRU entry whose path matches the closed file, ignoring case.
          var mruEntry = mruTabEntries.FirstOrDefault(item =>
              string.Equals(item.tabArcPath, page.ActiveFile.Path, StringComparison.OrdinalIgnoreCase));

          if (mruEntry != null)
            mruTabEntries.Remove(mruEntry);
        }

        tab1.TabItems.Remove(tab);
      }

      // Reached only when every tab closed.
      await UpdateEmptyTabStateAsync();
      return true;
    }

    /// <summary>
    /// Adds parentPage's tab to result after the tabs of all its descendants, recursing through
    /// each tab whose page names parentPage as its parent. Contains keeps a tab from being added
    /// twice.
    /// </summary>
    private void CollectNestedTabsPostOrder(CorePage parentPage, List<TabViewItem> result)
    {
      var childTabs = tab1.TabItems.OfType<TabViewItem>().ToList();

      foreach (var tab in childTabs)
      {
        if (tab.Content is not CorePage page)
          continue;

        if (!ReferenceEquals(page.NestedArchiveContext?.ParentPage, parentPage))
          continue;

        CollectNestedTabsPostOrder(page, result);
      }

      var pageTab = tab1.TabItems.OfType<TabViewItem>()
          .FirstOrDefault(tab => ReferenceEquals(tab.Content, parentPage));

      if (pageTab != null && !result.Contains(pageTab))
        result.Add(pageTab);
    }

    /// <summary>
    /// Refreshes the close and properties menus on every call; the rest runs only once no tabs
    /// remain.
    /// </summary>
    private async Task UpdateEmptyTabStateAsync()
    {
      UpdateCloseMenuState();

      mnuShowArcProp.IsEnabled = tab1.TabItems.Count > 0;

      if (tab1.TabItems.Count != 0)
        return;

      // With StartupMode 1 the work panel stays visible and shows its logo instead of fading back
      // to the home panel.
      bool noHomePanel = prefs.StartupMode == 1;

      tab1.Visibility = Visibility.Collapsed;
      btnClose.IsEnabled = false;
      btnAddFiles.IsEnabled = false;
      btnExtract.IsEnabled = false;

      await LoadMRU();

      if (!noHomePanel)
      {
        ToggleShowWorkPanel(false);

      }
      else
      {
        WorkPanel.Visibility = Visibility.Visible;
        pnlWorkPanelLogo.Visibility = Visibility.Visible;
      }
    }

    /// <summary>
    /// Goes through the name lookup so the close button takes the same nested-chain path; the call
    /// is not awaited.
    /// </summary>
    private async void TItem_CloseRequested(TabViewItem sender, TabViewTabCloseRequestedEventArgs args) => CloseTabByName(sender.Name);

    //Fde in toggle beteen home panel and work panel with new opened archive, and viceversa
    private async void ToggleShowWorkPanel(bool status)
    {
      // Each call takes a new version number. After its fade, a call whose number is no longer
      // current returns without collapsing a panel. Example: call A holds 5, call B starts during
      // A's fade and sets 6, so A sees 5 != 6 and leaves the panels to B.
      var transitionVersion = ++panelTransitionVersion;

      // Stops any running fade and resets both panels to opaque, so the new fade starts from a
      // known state rather than mid-animation values.
      panelTransitionStoryboard?.Stop();
      panelTransitionStoryboard = null;

      HomePanel.Opacity = 1;
      WorkPanel.Opacity = 1;

      //Collapse HomePanel message
      double _animTime = 0.3;
      // The drop message is hidden at every transition; ToggleDropMessagePanel fades it back in.
      HomeDropMessage.Visibility = Visibility.Collapsed;
      HomeDropMessage.Opacity = 0.0;


      if (status)
      {
        var exitAnim = new DoubleAnimation()
        {
          To = 0.0,
          Duration = TimeSpan.FromSeconds(_animTime)
        };

        var enterAnim = new DoubleAnimation()
        {
          To = 1,
          Duration = TimeSpan.FromSeconds(_animTime)
        };

        Storyboard.SetTarget(exitAnim, HomePanel);
        Storyboard.SetTargetProperty(exitAnim, "Opacity");
        Storyboard.SetTarget(enterAnim, WorkPanel);
        Storyboard.SetTargetProperty(enterAnim, "Opacity");

        var animStoryboard = new Storyboard();
        animStoryboard.Children.Add(exitAnim);
        animStoryboard.Children.Add(enterAnim);
        panelTransitionStoryboard = animStoryboard;

        // The incoming panel becomes visible before the fade so both panels show during the
        // cross-fade; the outgoing panel is collapsed only afterwards.
        WorkPanel.Visibility = Visibility.Visible;
        await animStoryboard.BeginAsync();
        if (transitionVersion != panelTransitionVersion)
          return;

        HomePanel.Visibility = Visibility.Collapsed;
      }
      else
      {
        var exitAnim = new DoubleAnimation()
        {
          To = 0.0,
          Duration = TimeSpan.FromSeconds(_animTime)
        };

        var enterAnim = new DoubleAnimation()
        {
          To = 1,
          Duration = TimeSpan.FromSeconds(_animTime)
        };

        Storyboard.SetTarget(exitAnim, WorkPanel);
        Storyboard.SetTargetProperty(exitAnim, "Opacity");
        Storyboard.SetTarget(enterAnim, HomePanel);
        Storyboard.SetTargetProperty(enterAnim, "Opacity");

        var animStoryboard = new Storyboard();
        animStoryboard.Children.Add(exitAnim);
        animStoryboard.Children.Add(enterAnim);
        panelTransitionStoryboard = animStoryboard;

        HomePanel.Visibility = Visibility.Visible;
        await animStoryboard.BeginAsync();
        if (transitionVersion != panelTransitionVersion)
          return;

        WorkPanel.Visibility = Visibility.Collapsed;
      }

      // Restores full opacity, since the collapsed panel would otherwise stay at 0 the next time
      // it is shown.
      panelTransitionStoryboard?.Stop();
      panelTransitionStoryboard = null;

      HomePanel.Opacity = 1;
      WorkPanel.Opacity = 1;
    }

    //Fade in the home drop message after MRU list creation
    private async void ToggleDropMessagePanel(bool status)
    {
      // The animation runs in a callback queued on the UI dispatcher, so this method returns
      // before any fade starts.
      DispatcherQueue.TryEnqueue(async () =>
      {
        double _animTime = 0.1;

        if (status)
        {
          // The message is shown only when the home panel is visible and the work panel is not, so
          // it never appears over an open archive.
          if (HomePanel.Visibility != Visibility.Visible || WorkPanel.Visibility == Visibility.Visible)
            return;

          var exitAnim = new DoubleAnimation()
          {
            To = 1,
            Duration = TimeSpan.FromSeconds(_animTime)
          };

          Storyboard.SetTarget(exitAnim, HomeDropMessage);
          Storyboard.SetTargetProperty(exitAnim, "Opacity");

          var animStoryboard = new Storyboard();
          animStoryboard.Children.Add(exitAnim);

          HomeDropMessage.Visibility = Visibility.Visible;
          await animStoryboard.BeginAsync();
          await Task.Delay(500);
        }
        else
        {
          var exitAnim = new DoubleAnimation()
          {
            To = 0,
            Duration = TimeSpan.FromSeconds(_animTime)
          };

          Storyboard.SetTarget(exitAnim, HomeDropMessage);
          Storyboard.SetTargetProperty(exitAnim, "Opacity");

          var animStoryboard = new Storyboard();
          animStoryboard.Children.Add(exitAnim);

          HomeDropMessage.Visibility = Visibility.Collapsed;
          await animStoryboard.BeginAsync();
          await Task.Delay(500);
        }
      });
    }


    /// <summary>
    /// Lazily walks the visual tree depth-first, yielding each matching child before its
    /// descendants, at any depth; a null root yields nothing.
    /// </summary>
    public IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
    {
      if (depObj != null)
      {
        for (int i = 0; i < Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChildrenCount(depObj); i++)
        {
          DependencyObject child = Microsoft.UI.Xaml.Media.VisualTreeHelper.GetChild(depObj, i);
          if (child != null && child is T)
            yield return (T)child;


          foreach (T childOfChild in FindVisualChildren<T>(child))
            yield return childOfChild;
        }
      }
    }

    /// <summary>
    /// The result is ignored: if a page refuses to close, the remaining tabs stay open.
    /// </summary>
    private async void btnHome_Click(Microsoft.UI.Xaml.Controls.SplitButton sender, Microsoft.UI.Xaml.Controls.SplitButtonClickEventArgs args) => await CloseAllTabsAsync();

    private async void tab1_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      UpdateSfxAvailability();
      mnuShowArcProp.IsEnabled = tab1.TabItems.Count > 0;
      UpdateCloseMenuState();
      // These menus start disabled on every selection change; they are enabled below only once a
      // page with an open file is found.
      mnuConversionTools.IsEnabled = false;
      mnuScanZipBomb.IsEnabled = false;
      mnuExportFileList.IsEnabled = false;
      mnuShareArchive.IsEnabled = false;

      if (tab1.SelectedIndex > -1)
      { 
          var selectedTab = (TabViewItem)tab1.SelectedItem;
          CorePage cPage = GetCurrentCorePage(selectedTab);

          // Returns with the menus still disabled when the tab has no page or no open file.
          if (cPage == null || cPage.ActiveFile == null)
          {
            mnuRemoveMacOsMetadata.Visibility = Visibility.Collapsed;
            mnuShowNestedArchives.Visibility = Visibility.Collapsed;

            return;
          }

          // A page is read the first time its tab is selected, as the comparison path does; the
          // menus below wait for that read. Reloading can change what the page allows, so SFX
          // availability is worked out again after it.
          if (!cPage.ArchiveLoaded)
          {
            cPage.InitPage();
            // Because of these awaits, the menu state below is set from the page selected when
            // this handler began.
            await cPage.InitialArchiveLoad;
          }
          await cPage.ReloadArchiveContentsIfNeededAsync();
          UpdateSfxAvailability();

          bool isZip = FileUtils.IsZipType(cPage.ActiveFile.Path);
          bool isIso = FileUtils.IsISOType(cPage.ActiveFile.Path);
          mnuScanZipBomb.IsEnabled = isZip;
          mnuShowNestedArchives.Visibility = cPage.HasNestedArchives ? Visibility.Visible : Visibility.Collapsed;
          mnuTestRepairZip.Visibility = isZip ? Visibility.Visible : Visibility.Collapsed;
          // Conversion is offered for ISO and ZIP files, and converting to ZIP is hidden when the
          // file is already a ZIP.
          mnuConversionTools.IsEnabled = isIso || isZip;
          mnuConvertToZip.Visibility = isZip ? Visibility.Collapsed : Visibility.Visible;
          mnuExportFileList.IsEnabled = cPage.ArchiveLoaded;
          mnuShareArchive.IsEnabled = cPage.ArchiveLoaded;
          btnAddFiles.IsEnabled = cPage.CanAdd;
          btnExtract.IsEnabled = cPage.CanExtract;
          mnuTbAddFiles.IsEnabled = cPage.CanAdd;
          mnuTbExtract.IsEnabled = cPage.CanExtract;
          mnuExtrAllFilesTo.IsEnabled = cPage.CanExtract;
          mnuExtrSelFilesTo.IsEnabled = cPage.CanExtract;

          if (FileUtils.IsZipType(cPage.ActiveFile.Path) && cPage.IsObfuscationActive)
          {
            mnuDeobfuscationTools.Visibility = Visibility.Visible;
            mnuObfuscateZip.Visibility = Visibility.Collapsed;
          }
          else if (ArchiveObfuscation.IsZip(cPage.ActiveFile.Path) && !cPage.IsObfuscationActive)
          {
            mnuDeobfuscationTools.Visibility = Visibility.Collapsed;
            mnuObfuscateZip.Visibility = Visibility.Visible;
          }
          else
          {
            mnuDeobfuscationTools.Visibility = Visibility.Collapsed;
            mnuObfuscateZip.Visibility = Visibility.Collapsed;
          }

          // The macOS metadata item shows only for ZIP files where the page reports such metadata.
          mnuRemoveMacOsMetadata.Visibility =
              FileUtils.IsZipType(cPage.ActiveFile.Path) && cPage.HasMacOsMetadata
                  ? Visibility.Visible
                  : Visibility.Collapsed;

      }
      else
      {
        // SelectedIndex -1 means no tab is selected, so the page-specific items are hidden.
        mnuRemoveMacOsMetadata.Visibility = Visibility.Collapsed;
        mnuShowNestedArchives.Visibility = Visibility.Collapsed;
      }
    }
  }
}
