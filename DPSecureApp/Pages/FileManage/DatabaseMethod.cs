using DPSecureApp.BackUpProc;
using DPSecureApp.Pages.FileManage;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace DPSecureApp.Pages.FileManager
{
    /// <summary>
    /// The catalogue reads and writes of the File Manager and Smart Detection: the DATA rows, the
    /// category and owner names. Values go in as parameters; the header filter fragments that
    /// MenuItem_Click leaves in global_var are ANDed in as written.
    /// </summary>
    static class DatabaseMethod
    {
        private static DatabaseStructure DB = new DatabaseStructure(global_var.DB_Name);

        public static List<VideoInfoTable> getVideoInfoMembers()
        {
            return readVideoInfoMembers("SELECT * FROM " + global_var.DATA_TABLE, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Dates match CreateDate from the start of the start day to the end of the end day; the
        /// keyword matches the file name, owner, category or notes. A missing date or a blank
        /// keyword sets no condition.
        /// </summary>
        public static List<VideoInfoTable> getVideoInfoMembersToListWithConditions(DateTime? start, DateTime? end, string keyword)
        {
            List<string> conditions = new List<string>();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            if (start.HasValue)
            {
                conditions.Add("CreateDate >= @start");
                parameters.Add(new SQLiteParameter("@start", start.Value.ToString("yyyy/MM/dd")));
            }
            if (end.HasValue)
            {
                conditions.Add("CreateDate < @end");
                parameters.Add(new SQLiteParameter("@end", end.Value.AddDays(1).ToString("yyyy/MM/dd")));
            }
            if (!string.IsNullOrWhiteSpace(keyword))
            {
                conditions.Add("(FileName LIKE @keyword OR AgentID LIKE @keyword OR Category LIKE @keyword OR Description LIKE @keyword)");
                parameters.Add(new SQLiteParameter("@keyword", "%" + keyword.Trim() + "%"));
            }
            if (global_var.isImageVideoQuery)
                conditions.Add(global_var.imageVideoQueryCondition);
            if (global_var.isOwnerQuery)
                conditions.Add(global_var.ownerQueryCondition);
            if (global_var.isCategoryQuery)
                conditions.Add(global_var.categoryQueryCondition);

            string sqlCommand = "SELECT * FROM " + global_var.DATA_TABLE;
            if (conditions.Count > 0)
                sqlCommand += " WHERE " + string.Join(" AND ", conditions);
            return readVideoInfoMembers(sqlCommand, parameters.ToArray());
        }

        /// <summary>
        /// The category names, led by the empty value (no category).
        /// </summary>
        public static List<string> getCategory()
        {
            return readNames("SELECT CATEGORY FROM " + global_var.CATEGORY_TABLE);
        }

        /// <summary>
        /// The owner names, led by the empty value (no owner).
        /// </summary>
        public static List<string> getOwner()
        {
            return readNames("SELECT OWNER FROM " + global_var.OWNER_TABLE);
        }

        public static void editVideoInfoMember(VideoInfoTable item, string category, string owner, string description)
        {
            string sqlCommand = "UPDATE " + global_var.DATA_TABLE + " SET Category = @Category, AgentID = @AgentID, Description = @Description WHERE URL = @URL";
            SQLiteParameter[] parameters =
            {
                new SQLiteParameter("@Category", category),
                new SQLiteParameter("@AgentID", owner),
                new SQLiteParameter("@Description", description),
                new SQLiteParameter("@URL", item.URL)
            };
            lock (Backup_Thread.lockerForSqliteCmd)
            {
                DB.SQLiteCmdExecution(global_var.DB_Name, sqlCommand, parameters);
            }
        }

        public static void removeFile(string url)
        {
            lock (Backup_Thread.lockerForSqliteCmd)
            {
                DB.SQLiteCmdExecution(global_var.DB_Name, "DELETE FROM " + global_var.DATA_TABLE + " WHERE URL = @URL",
                    new[] { new SQLiteParameter("@URL", url) });
            }
        }

        /// <summary>
        /// Removes the name from the owner table and from the owner header filter's list.
        /// </summary>
        public static void deleteOwner(string owner)
        {
            deleteName(global_var.OWNER_TABLE, "OWNER", owner, global_var.totalOwnerQueryItemList);
        }

        /// <summary>
        /// Removes the name from the category table and from the category header filter's list.
        /// </summary>
        public static void deleteCategory(string category)
        {
            deleteName(global_var.CATEGORY_TABLE, "CATEGORY", category, global_var.totalCategoryQueryItemList);
        }

        /// <summary>
        /// The query list's entry 0 is the empty value (relabelled for the menu), so the name's
        /// entry is the last one that carries it.
        /// </summary>
        private static void deleteName(string table, string column, string name, List<ComboBoxQueryItem> queryItems)
        {
            lock (Backup_Thread.lockerForSqliteCmd)
            {
                DB.SQLiteCmdExecution(global_var.DB_Name, "DELETE FROM " + table + " WHERE " + column + " = @name",
                    new[] { new SQLiteParameter("@name", name) });
            }
            queryItems.Remove(queryItems.LastOrDefault(item => item.ItemName == name));
        }

        private static List<VideoInfoTable> readVideoInfoMembers(string sqlCommand, SQLiteParameter[] parameters)
        {
            List<VideoInfoTable> list = new List<VideoInfoTable>();
            using (SQLiteConnection conn = DB.OpenConn(global_var.DB_Name))
            using (SQLiteCommand cmd = new SQLiteCommand(sqlCommand, conn))
            {
                cmd.Parameters.AddRange(parameters);
                using (SQLiteDataReader rdr = cmd.ExecuteReader())
                {
                    while (rdr.Read())
                    {
                        string url = rdr["URL"].ToString();
                        string extension = Path.GetExtension(url).ToUpper();
                        list.Add(new VideoInfoTable
                        {
                            FileName = rdr["FileName"].ToString(),
                            FileExtension = extension,
                            Type = extension.TrimStart('.'),
                            Camera = rdr["Camera"].ToString(),
                            AgentID = rdr["AgentID"].ToString(),
                            GPSLatitude = rdr["GPSLatitude"].ToString(),
                            GPSLongitude = rdr["GPSLongitude"].ToString(),
                            UploadDate = rdr["UploadDate"].ToString(),
                            URL = url,
                            Category = rdr["Category"].ToString(),
                            Description = rdr["Description"].ToString(),
                            Retention = rdr["Retention"].ToString(),
                            SHA2 = rdr["SHA2"].ToString(),
                            CreateDate = rdr["CreateDate"].ToString(),
                            SupportGPS = rdr["GPSLatitude"].ToString() != "" && rdr["GPSLongitude"].ToString() != ""
                        });
                    }
                }
            }
            return list;
        }

        private static List<string> readNames(string sqlCommand)
        {
            List<string> list = new List<string> { "" };
            using (SQLiteConnection conn = DB.OpenConn(global_var.DB_Name))
            using (SQLiteCommand cmd = new SQLiteCommand(sqlCommand, conn))
            using (SQLiteDataReader rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                    list.Add(rdr[0].ToString());
            }
            return list;
        }
    }
}
