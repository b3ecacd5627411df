/*
 * Manages two SQLite database files in the app data folder. One records extraction destination
 * folders with a last-used time. The other keeps a per-day click history of selected files, as a
 * Days table of yyyyMMdd names plus one table per day, named by that string, holding FilePath and
 * Clicks. Each operation opens its own connection through ConnectDb in the mode it needs, runs its
 * commands and closes it, so no connection is shared between calls. The Init methods create the
 * tables and must run before the ReadWrite writers, which do not create the file; RestoreDbs zips
 * both files to the desktop and then runs those inits.
 */
using System.Globalization;
using Microsoft.Data.Sqlite;
using Microsoft.UI.Xaml.Controls;
using PridaRo;

namespace PridaRo.Utils
{
    /// <summary>
    /// Helper class for handling databases
    /// </summary>
    internal class DbUtils
    {
        /// <summary>
        /// Both paths are computed once, when the class is first used, from the app data folder.
        /// </summary>
        public static string MruExtrPathDb = Path.Combine(FileUtils.GetZGAppData(), "extrpaths.db"); // Extract destination folders most used path history
        public static string HistoryDb = Path.Combine(FileUtils.GetZGAppData(), "history.db");       // History file
        SqliteDataReader dr;

        /// <summary>
        /// Tests the connection of the databases
        /// </summary>
        /// <returns></returns>
        public static async Task<bool> TestDbConnections()
        {
            // Each database is tried on its own, so a failure on the first does not skip the
            // second; ReadWriteCreate means a missing file is created rather than counted as a
            // failure.
            bool ConnectOne = false; bool ConnectTwo = false;
            SqliteConnection ConnectionOne = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = MruExtrPathDb, Mode=SqliteOpenMode.ReadWriteCreate }.ToString());

            try
            {
                // Any exception from Open is swallowed and leaves the matching flag false.
                ConnectionOne.Open();
                ConnectOne = true;
                ConnectionOne.Close();
            }
            catch { }

            // The same variable is reused for the history database connection.
            ConnectionOne = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = HistoryDb, Mode = SqliteOpenMode.ReadWriteCreate }.ToString());
            try
            {
                ConnectionOne.Open();
                ConnectTwo = true;
                ConnectionOne.Close();
            }
            catch { }
            // True only when both files could be opened.
            if (ConnectOne && ConnectTwo) return true;
            return false;
        }


        /// <summary>
        /// Makes a backup of the databases at the desktop as zgx_db_backup-20200323-180926.zip and initializes them
        /// </summary>
        /// <returns>Path of the backup file, or "--ERROR--"</returns>
        public static string RestoreDbs()
        {
            // The timestamp in the name, to the second, gives each backup its own file name.
            String bFile = $"zgx_db_backup-{DateTime.Now.ToString("yyyyMMdd-HHmmss")}.zip";
            // The desktop folder is created if it does not exist, so File.Create below has a
            // folder to write into.
            String deskTop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory); if (!Directory.Exists(deskTop)) { Directory.CreateDirectory(deskTop); }
            string bPath = Path.Combine(deskTop, bFile);

            try
            {
                using (var fs = File.Create(bPath))
                using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(fs))
                {
                    // Level 0 stores the entries without compression.
                    zip.SetLevel(0);
                    FileInfo fi = new FileInfo(MruExtrPathDb);
                    // Entries are named by file name only, so both databases sit at the archive
                    // root with their last-write time and size.
                    var entry = new ICSharpCode.SharpZipLib.Zip.ZipEntry(fi.Name);
                    entry.DateTime = fi.LastWriteTime;
                    entry.Size = fi.Length;
                    zip.PutNextEntry(entry);
                    // FileShare.ReadWrite lets the copy proceed while another connection still has
                    // the database file open.
                    using (var src = new FileStream(MruExtrPathDb, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) { src.CopyTo(zip); }
                    
                    FileInfo fi2 = new FileInfo(HistoryDb);
                    var entry2 = new ICSharpCode.SharpZipLib.Zip.ZipEntry(fi2.Name);
                    entry2.DateTime = fi2.LastWriteTime;
                    entry2.Size = fi2.Length;
                    zip.PutNextEntry(entry2);
                    using (var src2 = new FileStream(HistoryDb, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) { src2.CopyTo(zip); }
                }
            }
            catch (Exception ex) { bPath = "--ERROR--"; }
            // The inits run whether the backup succeeded or not; their tables are created only if
            // missing, so existing rows are kept, and the history init also registers the current
            // day.
            InitHistoryDb();
            InitMruExtrPathDb();

            return bPath;
        }
        /// <summary>
        /// Starts a database connection
        /// </summary>
        /// <param name="DbName"></param>
        /// <returns></returns>
        public static async Task<SqliteConnection> ConnectDb(string DbName, SqliteOpenMode sqlMode=SqliteOpenMode.ReadWriteCreate)
        {
            // Only builds the connection: it is returned closed, and the caller must open it and
            // close or dispose it. The default ReadWriteCreate creates the file on open; ReadWrite
            // and ReadOnly make Open fail if the file is missing.
            SqliteConnection ConnectionOne = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = DbName,Mode=sqlMode }.ToString()); 
            return ConnectionOne;
        }

        /// <summary>
        /// Most used destination folder database init
        /// </summary>
        /// <returns></returns>
        public static async Task InitMruExtrPathDb()
        {
            // database (re)init
            SqliteConnection ConnectionOne = await DbUtils.ConnectDb(MruExtrPathDb);
            // No exception handling here, so a failure to open or create propagates to the caller.
            ConnectionOne.Open();
            // Table init
            using (var initTable = new SqliteCommand("CREATE TABLE IF NOT EXISTS MruPaths( mPath TEXT NOT NULL, mDate INTEGER NOT NULL);", ConnectionOne))
            {
                // IF NOT EXISTS makes repeated calls harmless and keeps any rows already stored.
                initTable.ExecuteNonQuery();
            }
            ConnectionOne.Close();
        }
        /// <summary>
        /// Insert mru path Entry before use "InitMruExtrPathDb"
        /// </summary>
        /// <param name="cMruPath"></param>
        public static async Task<bool> InsertMruPath(string cMruPath)
        {
            // ReadWrite does not create the file, which is why InitMruExtrPathDb must run first; a
            // missing file makes Open throw to the caller.
            SqliteConnection ConnectionOne = await DbUtils.ConnectDb(MruExtrPathDb,SqliteOpenMode.ReadWrite);
            ConnectionOne.Open();
            bool first=false;
            // The lookup chooses between refreshing the timestamp and inserting a row, so each
            // path normally has one row. A null path is stored and matched as an empty string.
            SqliteCommand sSelCmn = new SqliteCommand("SELECT mPath FROM MruPaths WHERE mPath=$path ORDER BY mDate DESC", ConnectionOne);
            sSelCmn.Parameters.AddWithValue("$path", cMruPath ?? string.Empty);
            using (SqliteDataReader sdr = sSelCmn.ExecuteReader())
            {
                if (sdr.Read())
                {
                    SqliteCommand sUpdCmn = new SqliteCommand("UPDATE MruPaths SET mDate=$date WHERE mPath=$path", ConnectionOne);
                    // The timestamp is the OLE Automation date, a day count as a double, turned
                    // into a string; later calls store larger values, which GetMruPaths orders by.
                    sUpdCmn.Parameters.AddWithValue("$date", DateTime.Now.ToOADate().ToString());
                    sUpdCmn.Parameters.AddWithValue("$path", cMruPath ?? string.Empty);
                    sUpdCmn.ExecuteNonQuery();
                    // The update branch returns true without checking how many rows changed.
                    ConnectionOne.Close(); 
                }
                else
                {
                    SqliteCommand sInsCmn = new SqliteCommand("INSERT INTO MruPaths(mPath, mDate) VALUES ($path, $date)", ConnectionOne);
                    sInsCmn.Parameters.AddWithValue("$path", cMruPath ?? string.Empty);
                    sInsCmn.Parameters.AddWithValue("$date", DateTime.Now.ToOADate().ToString());
                    try
                    {
                       // An insert failure returns false; the finally block closes the connection
                       // on both outcomes.
                       sInsCmn.ExecuteNonQuery();
                        
                    }
                    catch (Exception ex) { ConnectionOne.Close(); return false; }
                    finally { ConnectionOne.Close(); }
                }
            }
        // Reached after an update or a successful insert.
        return true;
        }
        /// <summary>
        /// Check for existence of specified table
        /// </summary>
        /// <param name="cCon"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static bool DoTableExists(SqliteConnection cCon,string tableName)
        {
            // Filtering on type='table' skips indexes and views that share the name.
            string qTable = "SELECT name FROM sqlite_master WHERE type='table' AND name=$name;";
            // A closed connection is not opened here; the method just reports false, so callers
            // must open it first.
            if (cCon.State==System.Data.ConnectionState.Open)
            {
                SqliteCommand tCmd = new SqliteCommand(qTable, cCon);
                tCmd.Parameters.AddWithValue("$name", tableName ?? string.Empty);
                // Any returned row means the table exists.
                return tCmd.ExecuteReader().HasRows ? true : false;
            }
            return false;
        }

        /// <summary>
        /// Retrieves most used destination paths
        /// </summary>
        /// <param name="mLimit">Numbers of rows</param>
        /// <returns></returns>
        public static async Task<List<string>> GetMruPaths(int mLimit = 0)
        {
            try
            {
                // A missing file yields null rather than an empty list, as does any exception, so
                // callers must check for null.
                if (File.Exists(MruExtrPathDb))
                {
                    // ReadOnly mode keeps this read from creating the file.
                    SqliteConnection ConnectionOne = await DbUtils.ConnectDb(MruExtrPathDb,SqliteOpenMode.ReadOnly);
                    ConnectionOne.Open();

                    List<string> rPaths = new List<string>();

                    string qCmd = "SELECT * FROM MruPaths ORDER BY mDate DESC";

                    // Zero or a negative limit means no LIMIT clause; for example mLimit 5 appends
                    // " LIMIT 5" and returns the five most recently used paths.
                    if (mLimit > 0) qCmd = qCmd + " LIMIT " + mLimit.ToString();

                    using (SqliteDataReader sdr = new SqliteCommand(qCmd, ConnectionOne).ExecuteReader())
                    {
                        while (sdr.Read())
                        {
                            // Column 0 is mPath, following the column order in InitMruExtrPathDb's
                            // CREATE TABLE.
                            rPaths.Add(sdr.GetString(0));
                        }
                        ConnectionOne.Close();
                        return rPaths;
                    }
                }
                else { return null; }
            }
            catch(Exception ex) { return null; }
        }
        /// <summary>
        /// Init history db with first day
        /// </summary>
        public static async Task InitHistoryDb()
        {
            // The work runs on a thread-pool task; the returned task completes once the tables
            // exist and the day is registered.
            await Task.Run(async () =>
            {
                SqliteConnection hConn = await DbUtils.ConnectDb(HistoryDb);
                try
                {
                    await hConn.OpenAsync();
                    // Create days table
                    using (var dayTable = new SqliteCommand("CREATE TABLE IF NOT EXISTS Days(DayName TEXT NOT NULL);", hConn)) { dayTable.ExecuteNonQuery(); }
                    // The day string in yyyyMMdd form is also the per-day table name, so it is
                    // quoted in the CREATE statement.
                    string CurrDayName = DateTime.Now.ToString("yyyyMMdd");
                    // Create daily table
                    using (var dayTable = new SqliteCommand(@"CREATE TABLE IF NOT EXISTS '" + CurrDayName + "'(FilePath TEXT NOT NULL, Clicks INTEGER DEFAULT(0));", hConn)) { dayTable.ExecuteNonQuery(); }
                    // Check for current day first
                    var dayCmd = new SqliteCommand("SELECT * FROM Days WHERE DayName='"+CurrDayName+"';", hConn);
                    // The day is added to Days only when no row with this name exists, so repeated
                    // calls on the same day add no duplicates.
                    using (SqliteDataReader rdr = dayCmd.ExecuteReader())
                    {
                        if (!rdr.HasRows) { new SqliteCommand("INSERT INTO Days(DayName) VALUES ("+CurrDayName+");", hConn).ExecuteNonQuery(); }
                        // The connection is closed here and disposed again by the finally block.
                        await hConn.CloseAsync(); return;
                    }
                }
                finally { hConn?.Dispose(); }
            });
        }

        /// <summary>
        /// Recreates history database from scratch (for restore operations).
        /// </summary>
        public static async Task<bool> RecreateHistoryDbAsync()
        {
            // Up to 8 attempts. An IOException on attempts 0 to 6 waits 250 ms and retries, so the
            // waits add up to at most 7 × 250 = 1750 ms before the last attempt. An IOException on
            // that last attempt returns false, and other exception types propagate.
            for (int attempt = 0; attempt < 8; attempt++)
            {
                try
                {
                    // Pooled connections and unfinalized handles can keep the file open; clearing
                    // the pools and running finalizers releases them so the deletes can go
                    // through.
                    SqliteConnection.ClearAllPools();
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                    // The -wal and -shm side files are deleted along with the main file, so the
                    // new database starts without leftover journal files.
                    foreach (string p in new[] { HistoryDb, HistoryDb + "-wal", HistoryDb + "-shm" })
                    {
                        if (File.Exists(p)) File.Delete(p);
                    }

                    // Recreates the file, the Days table and today's table.
                    await InitHistoryDb();
                    return true;
                }
                catch (IOException) when (attempt < 7)
                {
                    await Task.Delay(250);
                }
                catch (IOException)
                {
                    return false;
                }
            }

            return false;
        }
        /// <summary>
        /// Check if the day table is instantiated, else add a new day
        /// </summary>
        /// <returns>bool if new Day is added</returns>
        public static async Task<bool> CheckAddDay()
        {
            try
            {
                // ReadWrite fails on a missing file; that failure, and any other exception,
                // returns false.
                using (SqliteConnection hConn = await DbUtils.ConnectDb(HistoryDb, SqliteOpenMode.ReadWrite))
                {
                    string CurrDayName = DateTime.Now.ToString("yyyyMMdd");
                    await hConn.OpenAsync();
                    

                    // Check for current day first
                    var dayCmd = new SqliteCommand("SELECT * FROM Days WHERE DayName='" + CurrDayName + "';", hConn);
                    using (SqliteDataReader rdr = dayCmd.ExecuteReader())
                    {
                        // The day is registered before its table is created; IF NOT EXISTS keeps
                        // repeat calls on the same day harmless.
                        if (!rdr.HasRows) { new SqliteCommand("INSERT INTO Days(DayName) VALUES (" + CurrDayName + ");", hConn).ExecuteNonQuery(); }
                        // Create daily table
                        using (var dayTable = new SqliteCommand(@"CREATE TABLE IF NOT EXISTS '" + CurrDayName + "'(FilePath TEXT NOT NULL, Clicks INTEGER DEFAULT(0));", hConn)) { dayTable.ExecuteNonQuery(); }
                        // Returns true on every successful run, whether the day was new or already
                        // present.
                        await hConn.CloseAsync(); return true;
                    }
                }
            }
            catch (Exception ex) { return false; }
        }
        /// <summary>
        /// Updates history days by selecting file
        /// </summary>
        /// <param name="fName"></param>
        /// <returns></returns>
        public static async Task<bool> UpdateEntryInHistory(string fName)
        {
            try
            {
                // Ensures today's table exists before it is queried. Its result is not checked, so
                // a missing table surfaces as an exception below and returns false.
                await CheckAddDay();

                using (SqliteConnection hConn = await DbUtils.ConnectDb(HistoryDb, SqliteOpenMode.ReadWrite))
                {

                    string CurrDayName = DateTime.Now.ToString("yyyyMMdd");

                    hConn.Open();

                    
                        // The table name is today's yyyyMMdd string, the same one CheckAddDay
                        // uses, while the file path goes in as a parameter.
                        var entryCmd = new SqliteCommand("SELECT FilePath FROM '" + CurrDayName + "' WHERE FilePath=$path", hConn);
                        entryCmd.Parameters.AddWithValue("$path", fName ?? string.Empty);
                        using (SqliteDataReader rdr = entryCmd.ExecuteReader())
                        {
                            // An existing row gets Clicks incremented and a new row starts at 1,
                            // which keeps one row per path per day.
                            if (rdr.Read())
                            {
                                var updCmd = new SqliteCommand("UPDATE '" + CurrDayName + "' SET Clicks=Clicks+1 WHERE FilePath=$path", hConn);
                                updCmd.Parameters.AddWithValue("$path", fName ?? string.Empty);
                                updCmd.ExecuteNonQuery();
                            }
                            else
                            {
                                var insCmd = new SqliteCommand("INSERT INTO  '" + CurrDayName + "'(FilePath,Clicks) VALUES($path, 1)", hConn);
                                insCmd.Parameters.AddWithValue("$path", fName ?? string.Empty);
                                insCmd.ExecuteNonQuery();
                            }
                            await hConn.CloseAsync(); return true;
                        }
                    
                }
            }
            catch(Exception ex) { return false; }

            
        }

       

        /// <summary>
        /// Parses each DayName in Days, in ascending order, into a date. No rows gives an empty
        /// list and any exception gives null; with ReadWriteCreate a missing file is created, and
        /// the missing Days table then throws and yields null.
        /// </summary>
        public static async Task<List<DateTime>> GetHistoryDays()
        {
            SqliteConnection hConn = null;
            try{
                hConn = await DbUtils.ConnectDb(HistoryDb, SqliteOpenMode.ReadWriteCreate);
                await hConn.OpenAsync();

                List<DateTime> lDays = new ();
                var dayCmd = new SqliteCommand("SELECT * FROM Days ORDER BY DayName ASC", hConn);
                using (SqliteDataReader rdr = dayCmd.ExecuteReader())
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read()) 
                        { 
                            // Column 0 is DayName, the only column of Days; a name not in yyyyMMdd
                            // form makes ParseExact throw, so the whole call returns null.
                            DateTime dVal= DateTime.ParseExact(rdr.GetString(0),"yyyyMMdd",null);
                            lDays.Add(dVal);

                        }
                    }
                    await hConn.CloseAsync();
                    return lDays;
                }
            }
            catch (Exception ex) 
            {
                await hConn.CloseAsync();
                return null; 
            }
        }
        /// <summary>
        /// Gets all entries for selected day
        /// </summary>
        /// <param name="rDayName"></param>
        /// <returns></returns>
        public static async Task<Dictionary<string,int>> GetHistoryEntries(string rDayName)
        {
            // ReadOnly mode, so a missing file makes OpenAsync throw to the caller.
            SqliteConnection hConn = await DbUtils.ConnectDb(HistoryDb, SqliteOpenMode.ReadOnly);

            await hConn.OpenAsync();
            
            // Doubling single quotes keeps the day name inside the quoted table name; a day with
            // no table makes ExecuteReader throw, and nothing here catches it.
            SqliteCommand? dayCmd = new SqliteCommand("SELECT * FROM '" + (rDayName ?? string.Empty).Replace("'", "''") + "'", hConn);

            Dictionary<string,int> dEntries= new ();
            if (dayCmd!=null)
            {
                using (SqliteDataReader rdrDay = dayCmd.ExecuteReader())
                {
                    // An existing but empty day table returns null, not an empty dictionary.
                    if (rdrDay.HasRows)
                    {
                        while (rdrDay.Read()) 
                        { 
                            string rPath = rdrDay.GetString(0);
                            int nCl = rdrDay.GetInt32(1);
                            // Column 0 is FilePath and column 1 is Clicks. Dictionary.Add throws
                            // on a repeated path, which UpdateEntryInHistory's single row per path
                            // avoids.
                            dEntries.Add(rPath,nCl);
                        }
                        await hConn.CloseAsync();
                        return dEntries;
                    }
                    else { return null; }
                }
            }
            else { return null;}
            
        }
        /// <summary>
        /// Return full history table as treeview nodes list
        /// </summary>
        /// <returns></returns>
        public static async Task<List<TreeViewNode>> GetHistoryAsTree()
        {
            SqliteConnection hConn = await DbUtils.ConnectDb(HistoryDb, SqliteOpenMode.ReadOnly);

            hConn.Open();

            // One root node is built per day, in ascending day order.
            var dayCmd = new SqliteCommand("SELECT * FROM Days ORDER BY DayName ASC", hConn);
            using (SqliteDataReader rdr = dayCmd.ExecuteReader())
            {
                // No days at all returns null; a listed day without a table makes the inner
                // ExecuteReader throw to the caller.
                if (rdr.HasRows)
                {
                    List<TreeViewNode> dayNodes = new List<TreeViewNode>();
                    while (rdr.Read())
                    {
                        string dayVal = rdr.GetString(0); // the name is YYYYMMDD
                        // now create the parent node...
                        TreeViewNode rootNode = new TreeViewNode();
                        DateTime dValue= DateTime.ParseExact(dayVal, "yyyyMMdd", CultureInfo.InvariantCulture);
                        // The root shows the day as a short date in the current culture.
                        rootNode.Content = dValue.ToString("d");
                        // now fill the parent node with daily data...
                        SqliteCommand dayData = new SqliteCommand("SELECT * FROM '" + dayVal + "'", hConn);
                        if (dayData != null)
                        {
                            using (SqliteDataReader rdrDay = dayData.ExecuteReader())
                            {
                                // A day whose table is empty still gets a root node, with no
                                // children.
                                if (rdrDay.HasRows)
                                {
                                    while (rdrDay.Read()) { 
                                        // Each row becomes a node titled with the file name, with
                                        // two children: the folder and the click count. For
                                        // example D:\x\a.zip with 3 clicks gives a.zip with
                                        // children D:\x and "3 clicks".
                                        string rPath = rdrDay.GetString(0); int nCl = rdrDay.GetInt32(1);
                                        TreeViewNode itemNode = new TreeViewNode();
                                        TreeViewNode pathNode = new TreeViewNode();
                                        TreeViewNode clNode = new TreeViewNode();
                                        itemNode.Content = Path.GetFileName(rPath); // the real filename
                                        pathNode.Content = Path.GetDirectoryName(rPath); // the path
                                        clNode.Content = nCl.ToString() + " clicks"; // clicks times
                                       
                                        // now adds to the master node
                                        itemNode.Children.Add(pathNode);
                                        itemNode.Children.Add(clNode);
                                        rootNode.Children.Add(itemNode);
                                    }
                                }
                            }
                        }
                        else { hConn.Close(); return null; }
                        // add the node to result set...
                        dayNodes.Add(rootNode);
                    }
                    hConn.Close();
                    return dayNodes;
                }
                else {hConn.Close();  return null; }
            }
        }
    }
}
