/*
 * Keeps a most-recently-used list of paths, both in memory and in mru.json inside an appName
 * folder under the user's application-data folder. The constructor reads the item limit from
 * PrefUtilsIni and then loads the file. Each add or remove rewrites the whole file, and items are
 * ordered newest first by LastAccessed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PridaRo.Utils;

    public class MruItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public DateTime LastAccessed { get; set; }
    }

public class MruManager
{
    private List<MruItem> mruList;
    private string mruFilePath;
	private int maxItems = 5;


    public MruManager(string appName)
    {
		// The configured limit replaces the initializer value of 5.
		maxItems = new PrefUtilsIni().AdvancedMruPathsLimit;

		// Use the AppData folder for persistent storage
		string appDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName);
        Directory.CreateDirectory(appDataFolder); // Ensure the folder exists
        mruFilePath = Path.Combine(appDataFolder, "mru.json");

        LoadMruList();
    }

    private void LoadMruList()
    {
        if (File.Exists(mruFilePath))
        {
            var json = File.ReadAllText(mruFilePath);
            // A file holding JSON null gives an empty list. Malformed JSON throws out of the
            // constructor, since nothing here catches it.
            mruList = JsonConvert.DeserializeObject<List<MruItem>>(json) ?? new List<MruItem>();
        }
        else
        {
            mruList = new List<MruItem>();
        }
    }

    private void SaveMruList()
    {
        var json = JsonConvert.SerializeObject(mruList, Formatting.Indented);
        File.WriteAllText(mruFilePath, json);
    }

    public void AddOrUpdateItem(string path)
    {
        // Paths match by exact, case-sensitive string equality, so an already known path only has
        // its timestamp refreshed.
        var existingItem = mruList.FirstOrDefault(item => item.Path == path);
        if (existingItem != null)
        {
            existingItem.LastAccessed = DateTime.Now;
        }
        else
        {
            var newItem = new MruItem
            {
                Name = Path.GetFileName(path),
                Path = path,
                LastAccessed = DateTime.Now
            };
            mruList.Add(newItem);
        }

        // Trimming drops the oldest items. With a limit of 5, adding a sixth new path removes the
        // least recently accessed one.
        SortAndTrimMruList();
        SaveMruList();
    }


    // Rimuove un elemento dalla lista MRU
    public void RemoveItem(string path)
    {
        var itemToRemove = mruList.FirstOrDefault(i => i.Path == path);
        if (itemToRemove != null)
        {
            mruList.Remove(itemToRemove);
            SaveMruList();
        }
    }



    private void SortAndTrimMruList()
    {
        // Order by LastAccessed in descending order and keep the top maxItems items
        mruList = mruList.OrderByDescending(item => item.LastAccessed).Take(maxItems).ToList();
    }



    /// <summary>
    /// Sorts again and caps at the limit, so a loaded file with extra items still returns at most
    /// maxItems.
    /// </summary>
    public IEnumerable<MruItem> GetMruItems()
    {
        // Restituisce gli ultimi maxItems
        return mruList.OrderByDescending(item => item.LastAccessed).Take(maxItems);
    }





}
