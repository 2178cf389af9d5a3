using System;
using System.IO;
using DataModel.Models;

namespace DataModel.Tests
{
    /// <summary>
    /// Points ScrutinusContext at a new database file in a temp folder of its own.
    /// </summary>
    public sealed class TestDatabase : IDisposable
    {
        public TestDatabase()
        {
            this.Folder = Path.Combine(Path.GetTempPath(), "DataModel.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.Folder);
            ScrutinusContext.CurrentDataSource = "Data Source=" + Path.Combine(this.Folder, "test.db");
        }

        public string Folder { get; }

        public void Dispose()
        {
            try
            {
                Directory.Delete(this.Folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
