/*
 * Stores received notifications in a SQLite table named Notifications inside the GCM database.
 * SQLiteOpenHelper calls OnCreate for a new database and OnUpgrade when the version changes.
 * Insert, GetAll and RemoveAll catch and report their own errors, so callers see no exception, and
 * GetAll may return an empty or partial array.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database.Sqlite;
using Dalbevo.Base.Infrastructure.Plugins;

namespace Dalbevo.Base.Droid.Plugins.NotificationService.DB
{
    public class GcmDatabaseHelper : SQLiteOpenHelper
    {
        /// <summary>
        /// Raising this makes OnUpgrade drop and recreate the table, which discards every stored
        /// notification.
        /// </summary>
        private const int DatabaseVersion = 1;
        private const string DbName = "GCM";
        private const string TableName = "Notifications";

        public GcmDatabaseHelper(Context context)
            : base(context, DbName, null, DatabaseVersion)
        {
        }

        public override void OnCreate(SQLiteDatabase db)
        {
            try
            {
                // GetAll depends on this column order: ID at index 0, then TITLE, MESSAGE and URI
                // at 1 to 3.
                db.ExecSQL("CREATE TABLE Notifications(ID INTEGER PRIMARY KEY AUTOINCREMENT, TITLE STRING, MESSAGE STRING, URI STRING)");
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"GcmDatabaseHelper.OnCreate failed: {ex.Message}");
            }
        }

        public override void OnUpgrade(SQLiteDatabase db, int oldVersion, int newVersion)
        {
            try
            {
                db.ExecSQL("DROP TABLE IF EXISTS Notifications");
                OnCreate(db);
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"GcmDatabaseHelper.OnUpgrade failed: {ex.Message}");
            }
        }

        public void Insert(GcmNotificationRow row)
        {
            try
            {
                // A null row is skipped without a report.
                if (!WritableDatabase.IsOpen || row == null)
                {
                    return;
                }

                ContentValues values = new ContentValues();
                values.Put("TITLE", row.Title);
                values.Put("MESSAGE", row.Message);
                values.Put("URI", row.Url);

                WritableDatabase.Insert(TableName, null, values);
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"GcmDatabaseHelper.Insert failed: {ex.Message}");
            }
        }

        public GcmNotificationRow[] GetAll()
        {
            List<GcmNotificationRow> notificationrows = new List<GcmNotificationRow>();
            Android.Database.ICursor cursor = null;

            try
            {
                if (!WritableDatabase.IsOpen)
                {
                    return notificationrows.ToArray();
                }

                // ID DESC returns the newest notification first, because AUTOINCREMENT ids only
                // grow.
                cursor = WritableDatabase.RawQuery("SELECT  * FROM Notifications ORDER BY ID DESC", null);
                // looping through all rows and adding to list
                if (cursor.MoveToFirst())
                {
                    do
                    {
                        GcmNotificationRow row = new GcmNotificationRow { Title = cursor.GetString(1), Message = cursor.GetString(2), Url = cursor.GetString(3) };
                        notificationrows.Add(row);
                    }
                    while (cursor.MoveToNext());
                }
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"GcmDatabaseHelper.GetAll failed: {ex.Message}");
            }
            finally
            {
                // The cursor is closed on every path, including a failure partway through the
                // rows.
                cursor?.Close();
            }

            return notificationrows.ToArray();
        }

        public void RemoveAll()
        {
            try
            {
                if (!WritableDatabase.IsOpen)
                {
                    return;
                }

                // Dropping and recreating empties the table in one step instead of deleting row by
                // row.
                WritableDatabase.ExecSQL("DROP TABLE IF EXISTS Notifications");
                OnCreate(WritableDatabase);
            }
            catch (Exception ex)
            {
                Tracer.Current.Report(ex, $"GcmDatabaseHelper.RemoveAll failed: {ex.Message}");
            }
        }
    }
}
