using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Documents;
using Microsoft.UI.Xaml.Media;

namespace PridaRo.Dialogs;

/// <summary>
/// Finestra di dialogo per chiedere la conferma prima di sovrascrivere un file
/// </summary>
public sealed partial class dlgOverWritePrompt : ContentDialog
{
    /// <summary>
    /// Contiene la scelta dell'utente riagurdo la sovrascrittura
    /// </summary>
    public int ChoiceMode { get; set; }

    /// <summary>
    /// Contiene lo stato della casella "Applica a tutto"
    /// </summary>
    public bool ApplyToAll { get; set; }

    /// <summary>
    /// Nome del file
    /// </summary>
    public string ovFilename { get; set; }

    public dlgOverWritePrompt()
  {
    this.InitializeComponent();
  }

  private void RadioButton_Checked(object sender, RoutedEventArgs e)
  {
    var item = sender as RadioButton;
    // The radio button Tag holds the choice: 1 overwrite, 2 skip, 3 rename, 4 overwrite if newer.
    ChoiceMode = Convert.ToInt32(item.Tag);
    btnDlgAccept.IsEnabled = true;
  }

  /// <summary>
  /// Fill the first <Run> element inside the contentdialog textblock with the filename, this way
  /// the filename will be styled as a specific inline element inside a samo wrappeg textblock
  /// </summary>
  /// <param name="sender"></param>
  /// <param name="args"></param>
  private void ContentDialog_Opened(ContentDialog sender, ContentDialogOpenedEventArgs args)
  {
    // The filename goes into its own Run so it keeps its semibold style while wrapping with the
    // surrounding text.
    dlgOverWriteHeadFile.Text = ovFilename;
    // Accept stays disabled on every opening until a radio button is checked, so ChoiceMode is
    // always set from a tag before OK.
    btnDlgAccept.IsEnabled = false;
  }

  private void Button_Click(object sender, RoutedEventArgs e)
  {

  }

  private void btnDlgCancel_Click(object sender, RoutedEventArgs e)
  {
    // 99 marks cancel, outside the tag values 1 to 4, so callers can tell it apart from any
    // choice.
    ChoiceMode = 99;
    this.Hide();
    standaloneAnswer?.TrySetResult(ChoiceMode);
  }

  private void btnDlgAccept_Click(object sender, RoutedEventArgs e)
  {
    // The cast assumes the checkbox is two-state; a null IsChecked would throw here.
    ApplyToAll = (bool)cbApplyToAll.IsChecked;
    this.Hide();
    standaloneAnswer?.TrySetResult(ChoiceMode);
  }

  private TaskCompletionSource<int>? standaloneAnswer;

  /// <summary>
  /// For a dialog that is already open (only one ContentDialog can be): fills the controls as an
  /// opening would, then detaches the content so the open dialog can host it. answered completes
  /// with ChoiceMode when OK or Cancel is pressed.
  /// </summary>
  internal FrameworkElement TakeStandaloneContent(out Task<int> answered)
  {
    ContentDialog_Opened(this, null);
    standaloneAnswer = new TaskCompletionSource<int>();
    answered = standaloneAnswer.Task;
    var content = (FrameworkElement)Content;
    Content = null;
    return content;
  }
}
