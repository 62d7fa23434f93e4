using System;
using System.Collections.Generic;
using System.Configuration;
using Mono.Data.Sqlite;

namespace seltaTec.Business
{
    /// <summary>
    /// Reads and writes the seltaTec_VideoClip table (Setup/seltaTec_VideoClip.sql) of the site's SQLite database.
    /// </summary>
    public class DBVideoClip
    {
        const string SelectClips = "SELECT Guid, Name, VideoURL, ImageURL, Description, IsPublished FROM seltaTec_VideoClip ";

        public void Create(int moduleId, string name, string videoUrl, string imageUrl, string description, bool isPublished)
        {
            Execute("INSERT INTO seltaTec_VideoClip (Guid, ModuleID, Name, VideoURL, ImageURL, Description, IsPublished, CreatedUtc) "
                + "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)",
                Guid.NewGuid().ToString(), moduleId, name, videoUrl, imageUrl ?? string.Empty, description, isPublished ? 1 : 0, DateTime.UtcNow.Ticks);
        }

        public void Update(Guid guid, string name, string videoUrl, string imageUrl, string description, bool isPublished)
        {
            Execute("UPDATE seltaTec_VideoClip SET Name = @p1, VideoURL = @p2, ImageURL = @p3, Description = @p4, IsPublished = @p5 WHERE Guid = @p0",
                guid.ToString(), name, videoUrl, imageUrl ?? string.Empty, description, isPublished ? 1 : 0);
        }

        public void Delete(Guid guid)
        {
            Execute("DELETE FROM seltaTec_VideoClip WHERE Guid = @p0", guid.ToString());
        }

        /// <summary>The clip, or null when there is none with that Guid.</summary>
        public seltaTecClip GetOne(Guid guid)
        {
            List<seltaTecClip> clips = Query(SelectClips + "WHERE Guid = @p0", guid.ToString());
            return clips.Count > 0 ? clips[0] : null;
        }

        /// <summary>Every clip of the module, published or not, newest first.</summary>
        public List<seltaTecClip> GetAll(int moduleId)
        {
            return Query(SelectClips + "WHERE ModuleID = @p0 ORDER BY CreatedUtc DESC", moduleId);
        }

        /// <summary>The newest published clip of the module, or null when it has none.</summary>
        public seltaTecClip GetLatest(int moduleId)
        {
            List<seltaTecClip> clips = GetVideos(moduleId, 1);
            return clips.Count > 0 ? clips[0] : null;
        }

        /// <summary>The module's newest published clips, at most count of them.</summary>
        public List<seltaTecClip> GetVideos(int moduleId, int count)
        {
            return Query(SelectClips + "WHERE ModuleID = @p0 AND IsPublished = 1 ORDER BY CreatedUtc DESC LIMIT @p1", moduleId, count);
        }

        static SqliteCommand CreateCommand(SqliteConnection connection, string sql, object[] values)
        {
            var command = new SqliteCommand(sql, connection);
            for (int i = 0; i < values.Length; i++)
            {
                command.Parameters.AddWithValue("@p" + i, values[i]);
            }
            return command;
        }

        static SqliteConnection OpenConnection()
        {
            var connection = new SqliteConnection(ConfigurationManager.ConnectionStrings["Sqlite"].ConnectionString);
            connection.Open();
            return connection;
        }

        static void Execute(string sql, params object[] values)
        {
            using (SqliteConnection connection = OpenConnection())
            using (SqliteCommand command = CreateCommand(connection, sql, values))
            {
                command.ExecuteNonQuery();
            }
        }

        static List<seltaTecClip> Query(string sql, params object[] values)
        {
            var clips = new List<seltaTecClip>();
            using (SqliteConnection connection = OpenConnection())
            using (SqliteCommand command = CreateCommand(connection, sql, values))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    clips.Add(new seltaTecClip
                    {
                        Guid = new Guid(reader.GetString(0)),
                        Name = reader.GetString(1),
                        VideoURL = reader.GetString(2),
                        ImageURL = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
                        Description = reader.IsDBNull(4) ? null : reader.GetString(4),
                        IsPublished = reader.GetInt64(5) != 0
                    });
                }
            }
            return clips;
        }
    }
}
