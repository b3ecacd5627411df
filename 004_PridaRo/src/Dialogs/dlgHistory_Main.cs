/*
 * Holds the row model that the history dialog fills for each recorded file, and template selectors
 * for those rows. FileTemplateSelector chooses a template by whether the row's file is on disk at
 * the moment a template is requested.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using Microsoft.UI.Xaml.Navigation;

namespace PridaRo.Dialogs
{
    public class histItemTemplateSelector : DataTemplateSelector
    {
        public bool cFileExists { get; set; }
        public DataTemplate DateTemplate { get; set; }
        public DataTemplate ArchiveTemplate { get; set; }
        public DataTemplate ArchiveNotFoundTemplate { get; set; }
        public DataTemplate PathTemplate { get; set; }
        public DataTemplate PathNotFoundTemplate { get; set; }
        public DataTemplate CountTemplate { get; set; }
        public DataTemplate CountNotFoundTemplate { get; set; }


    }
    public class mHistoryEntry
    {
        public BitmapImage mIcon { get; set; }
        public string mFileName { get; set; }
        public string mFilePath { get; set; }
        public string mFullPath { get; set; }
        public int mClicks { get; set; }
    }



    public class FileTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FileExistsTemplate { get; set; }
        public DataTemplate FileNotExistsTemplate { get; set; }

        /// <summary>
        /// The path is rebuilt from folder and name, which gives the same result as mFullPath. The
        /// existence check runs each time a container asks for a template, so it reflects the disk
        /// at display time.
        /// </summary>
        protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
        {
            if (item is mHistoryEntry h)
            {
                string fullPath = System.IO.Path.Combine(h.mFilePath, h.mFileName);
                return System.IO.File.Exists(fullPath) ? FileExistsTemplate : FileNotExistsTemplate;
            }
            // Items that are not history rows get the base selector's result.
            return base.SelectTemplateCore(item, container);
        }
    }
}
