/*
 * Creates the four catalogue tables, each only when absent, so every start-up can run it again and
 * existing rows stay as they are.
 */
namespace DPSecureApp.BackUpProc
{
    /// <summary>
    /// Makes the catalogue's tables at start-up, in the file that DatabaseStructure opens.
    /// </summary>
    static class DatabaseSchema
    {
        public static void CreateTables()
        {
            DatabaseStructure DB = new DatabaseStructure(global_var.DB_Name);
            // All columns are TEXT; readVideoInfoMembers reads each one by name, so renaming a
            // column here breaks its reads.
            DB.SQLiteCmdExecution(global_var.DB_Name, "CREATE TABLE IF NOT EXISTS " + global_var.DATA_TABLE +
                " (FileName TEXT, Camera TEXT, AgentID TEXT, GPSLatitude TEXT, GPSLongitude TEXT, UploadDate TEXT, URL TEXT," +
                " Category TEXT, Description TEXT, Retention TEXT, SHA2 TEXT, CreateDate TEXT);");
            // UNIQUE on UID keeps a second row with the same UID from being stored beside the
            // first.
            DB.SQLiteCmdExecution(global_var.DB_Name, "CREATE TABLE IF NOT EXISTS " + global_var.BACKUP_TABLE +
                " (UID TEXT UNIQUE, LastBackupDate TEXT);");
            DB.SQLiteCmdExecution(global_var.DB_Name, "CREATE TABLE IF NOT EXISTS " + global_var.CATEGORY_TABLE + " (CATEGORY TEXT);");
            DB.SQLiteCmdExecution(global_var.DB_Name, "CREATE TABLE IF NOT EXISTS " + global_var.OWNER_TABLE + " (OWNER TEXT);");
        }
    }
}
