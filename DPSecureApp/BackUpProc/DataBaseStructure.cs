/*
 * Wraps the per-user SQLite database in which backed-up files are recorded. Each call opens its
 * own connection from the Windows account name and the given file name and closes it afterwards,
 * except SQLiteCmdResultData, which hands the connection to the returned reader. The constructors
 * just open and close one connection. Commands run inside a transaction that is reported, rolled
 * back and rethrown on failure.
 */
using DPSecureApp.BackUpProc;
using Microsoft.AppCenter.Crashes;
using Sentry;
using System;
using System.Data.Common;
using System.Data;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using System.Security.Principal;

namespace DPSecureApp.BackUpProc
{
    /// <summary>
    /// Holds no state; the database name is passed again to every call.
    /// </summary>
    class DatabaseStructure
    {
        public DatabaseStructure()
        {
            CreateSQLiteDatabase("data.db");
        }

        public DatabaseStructure(String Database)
        {
            CreateSQLiteDatabase(Database);
        }

        public SQLiteConnection OpenConn(String Database)
        {
            string connectstr = string.Format(("Data Source= " + getUserName() + Database + ";Version=3;New=False;Compress=True;"), new object[0]);
            SQLiteConnection conn = new SQLiteConnection();
            conn.ConnectionString = connectstr;
            if (conn.State == ConnectionState.Open)
            {
                conn.Close();
            }
            conn.Open();
            return conn;
        }

        /// <summary>
        /// Only opens and closes a connection and creates no tables, so the DATA table that
        /// Backup_Thread queries must be created elsewhere.
        /// </summary>
        public void CreateSQLiteDatabase(String Database)
        {
            string connectstr = string.Format(("Data Source= " + getUserName() + Database + ";Version=3;New=False;Compress=True;"), new object[0]);
            DbConnection conn = new SQLiteConnection();
            conn.ConnectionString = connectstr;
            conn.Open();
            conn.Close();
        }

        public void SQLiteCmdExecution(String Database, String SqlSelectString)
        {
            SQLiteCmdExecution(Database, SqlSelectString, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Runs a non-query such as an INSERT inside its own transaction; a null parameter array
        /// adds no parameters. On failure the error is reported, the transaction rolled back, the
        /// connection closed and the exception rethrown to the caller.
        /// </summary>
        public void SQLiteCmdExecution(String Database, String SqlSelectString, SQLiteParameter[] parameters)
        {
            SQLiteConnection conn = OpenConn(Database);

            using SQLiteCommand DBCommand = new SQLiteCommand(SqlSelectString, conn);
            if (parameters != null)
                DBCommand.Parameters.AddRange(parameters);
            SQLiteTransaction myTransaction = conn.BeginTransaction();

            try
            {
                DBCommand.Transaction = myTransaction;
                DBCommand.ExecuteNonQuery();
                myTransaction.Commit();
            }
            catch (Exception e)
            {
                HandleException(e);
                myTransaction.Rollback();
                conn.Close();
                throw e;
            }

            if (conn.State == ConnectionState.Open)
                conn.Close();
        }

        public Boolean SQLiteCmdResult(String Database, String SqlSelectString)
        {
            return SQLiteCmdResult(Database, SqlSelectString, new SQLiteParameter[0]);
        }

        /// <summary>
        /// Runs a scalar query such as COUNT(*) and returns true when the value is 1 or more. No
        /// result row gives null, which Convert.ToInt32 turns into 0 and so false. Errors are
        /// reported, rolled back and rethrown like in SQLiteCmdExecution.
        /// </summary>
        public Boolean SQLiteCmdResult(String Database, String SqlSelectString, SQLiteParameter[] parameters)
        {
            int result = -1;

            SQLiteConnection conn = OpenConn(Database);
            using SQLiteCommand DBCommand = new SQLiteCommand(SqlSelectString, conn);
            if (parameters != null)
                DBCommand.Parameters.AddRange(parameters);
            SQLiteTransaction myTransaction = conn.BeginTransaction();

            try
            {
                DBCommand.Transaction = myTransaction;
                result = Convert.ToInt32(DBCommand.ExecuteScalar());
                myTransaction.Commit();
            }
            catch (Exception e)
            {
                HandleException(e);
                myTransaction.Rollback();
                conn.Close();
                throw e;
            }

            if (conn.State == ConnectionState.Open)
                conn.Close();

            if (result < 1)
                return false;
            else
                return true;
        }

        /// <summary>
        /// The transaction is committed before the caller reads, and the connection stays open for
        /// the returned reader and closes with it; it returns null if the transaction cannot start.
        /// </summary>
        public SQLiteDataReader SQLiteCmdResultData(String Database, String SqlSelectString)
        {
            Console.WriteLine("SQLiteCmdResult string: \n{0}", SqlSelectString);

            SQLiteConnection conn = OpenConn(Database);
            SQLiteCommand DBCommand = new SQLiteCommand(SqlSelectString, conn);

            SQLiteTransaction myTransaction;
            try
            {
                myTransaction = conn.BeginTransaction();
            }
            catch (Exception e)
            {
                HandleException(e);
                Console.WriteLine("2.NONONONONONONO");
                conn.Close();
                return null;
            }
            

            try
            {
                DBCommand.Transaction = myTransaction;
                // CommandBehavior.CloseConnection ties the connection to the reader, so the caller
                // must dispose the reader to release the connection.
                SQLiteDataReader queryResult = DBCommand.ExecuteReader(CommandBehavior.CloseConnection);
                myTransaction.Commit();
                return queryResult;
            }
            catch (Exception e)
            {
                HandleException(e);
                myTransaction.Rollback();
                conn.Close();
                throw e;
            }
        }

        public static string getUserName()
        {
            return WindowsIdentity.GetCurrent().Name.Replace("\\", "_") + "_";
        }

        /// <summary>
        /// Reports like Backup_Thread.HandleException, but always with the exception's own message
        /// as the attachment text.
        /// </summary>
        private void HandleException(Exception ex)
        {
            string errorMessage = ex.Message ?? "Unknown error";
            ErrorAttachmentLog[] logs = { ErrorAttachmentLog.AttachmentWithText(errorMessage, "Info.txt") };
            Crashes.TrackError(ex, null, logs);
            SentrySdk.CaptureMessage(ex.Message, configureScope: (scope =>
            {
                scope.Level = SentryLevel.Warning;
                byte[] attachment = Encoding.UTF8.GetBytes(errorMessage);
                scope.AddAttachment(attachment, "Info.txt");
            }), level: SentryLevel.Info);
        }
    }
}
