// Stand-in for the toolkit's TokenizingTextBox (CommunityToolkit.WinUI.Controls.TokenizingTextBox, not served):
// a list of tokens with an entry box above it. Text typed in the box becomes a token when the delimiter is
// typed or Enter is pressed (TokenItemAdding may refuse it); a token is removed by clicking it or pressing
// Delete/Backspace on it (TokenItemRemoved). Built in code: a ListView whose Header is an AutoSuggestBox.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Windows.Foundation;
using Windows.System;

namespace CommunityToolkit.WinUI.Controls;

public class TokenItemAddingEventArgs : EventArgs
{
    public TokenItemAddingEventArgs(string token) => TokenText = token;

    /// <summary>The text typed for the new token.</summary>
    public string TokenText { get; }

    /// <summary>Set to refuse the token.</summary>
    public bool Cancel { get; set; }
}

public class TokenizingTextBox : ListView
{
    private readonly AutoSuggestBox _box = new() { MinWidth = 120 };
    private int _maximumTokens = -1;

    public TokenizingTextBox()
    {
        Header = _box;
        SelectionMode = ListViewSelectionMode.Extended;
        IsItemClickEnabled = true;
        ItemsPanel = (ItemsPanelTemplate)Microsoft.UI.Xaml.Markup.XamlReader.Load(
            "<ItemsPanelTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
            "<ItemsWrapGrid Orientation='Horizontal'/></ItemsPanelTemplate>");
        _box.TextChanged += Box_TextChanged;
        _box.QuerySubmitted += (s, e) => AddFromText(e.ChosenSuggestion?.ToString() ?? _box.Text);
        ItemClick += (s, e) => RemoveToken(e.ClickedItem);
        KeyDown += TokenizingTextBox_KeyDown;
    }

    public event TypedEventHandler<TokenizingTextBox, TokenItemAddingEventArgs>? TokenItemAdding;
    public event TypedEventHandler<TokenizingTextBox, object>? TokenItemRemoved;

    public string PlaceholderText { get => _box.PlaceholderText; set => _box.PlaceholderText = value; }

    public string Text { get => _box.Text; set => _box.Text = value; }

    public string TextMemberPath { get => _box.TextMemberPath; set => _box.TextMemberPath = value; }

    /// <summary>Typing this ends a token.</summary>
    public string TokenDelimiter { get; set; } = ",";

    public Style AutoSuggestBoxStyle { get => _box.Style; set => _box.Style = value; }

    public Style AutoSuggestBoxTextBoxStyle { get => _box.TextBoxStyle; set => _box.TextBoxStyle = value; }

    public DataTemplate TokenItemTemplate { get => ItemTemplate; set => ItemTemplate = value; }

    public DataTemplateSelector TokenItemTemplateSelector { get => ItemTemplateSelector; set => ItemTemplateSelector = value; }

    public double TokenSpacing { get; set; } = 2;

    public IconSource? QueryIcon
    {
        get => _queryIcon;
        set { _queryIcon = value; _box.QueryIcon = value is SymbolIconSource symbol ? new SymbolIcon(symbol.Symbol) : null; }
    }
    private IconSource? _queryIcon;

    public object SuggestedItemsSource { get => _box.ItemsSource; set => _box.ItemsSource = value; }

    public DataTemplate SuggestedItemTemplate { get => _box.ItemTemplate; set => _box.ItemTemplate = value; }

    public DataTemplateSelector SuggestedItemTemplateSelector { get => _box.ItemTemplateSelector; set => _box.ItemTemplateSelector = value; }

    public Style SuggestedItemContainerStyle { get => _box.ItemContainerStyle; set => _box.ItemContainerStyle = value; }

    /// <summary>Kept for the toolkit's arrow-key navigation option.</summary>
    public bool TabNavigateBackOnArrow { get; set; }

    /// <summary>Most tokens accepted; negative for no limit.</summary>
    public int MaximumTokens
    {
        get => _maximumTokens;
        set => _maximumTokens = value;
    }

    /// <summary>The selected tokens' text, joined by the delimiter.</summary>
    public string SelectedTokenText => string.Join(TokenDelimiter, SelectedItems.Select(item => item?.ToString()));

    /// <summary>Adds a token (at the end), without asking TokenItemAdding.</summary>
    public void AddTokenItem(object data, bool atEnd = false)
    {
        if (_maximumTokens >= 0 && Items.Count >= _maximumTokens)
            return;
        Items.Add(data);
    }

    private void Box_TextChanged(AutoSuggestBox sender, AutoSuggestBoxTextChangedEventArgs args)
    {
        if (string.IsNullOrEmpty(TokenDelimiter) || !sender.Text.Contains(TokenDelimiter))
            return;
        string[] parts = sender.Text.Split(TokenDelimiter);
        sender.Text = parts[^1];
        foreach (var part in parts[..^1])
            AddFromText(part, clearBox: false);
    }

    private void AddFromText(string text, bool clearBox = true)
    {
        string token = text.Trim();
        if (clearBox)
            _box.Text = string.Empty;
        if (token.Length == 0 || (_maximumTokens >= 0 && Items.Count >= _maximumTokens))
            return;
        var args = new TokenItemAddingEventArgs(token);
        TokenItemAdding?.Invoke(this, args);
        if (args.Cancel)
            return;
        Items.Add(token);
    }

    private void RemoveToken(object item)
    {
        if (Items.Remove(item))
            TokenItemRemoved?.Invoke(this, item);
    }

    private void TokenizingTextBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Only keys pressed on a token; Backspace in the entry box edits the text.
        if (e.OriginalSource is not ListViewItem || e.Key is not (VirtualKey.Delete or VirtualKey.Back) || SelectedItems.Count == 0)
            return;
        foreach (var item in SelectedItems.ToList())
            RemoveToken(item);
        e.Handled = true;
    }
}
