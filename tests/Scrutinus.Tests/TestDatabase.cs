using System;
using System.IO;
using DataModel.Models;

namespace Scrutinus.Tests
{
    internal static class TestDatabase
    {
        /// <summary>
        /// Points the program at a new database file and opens a context on it.
        /// </summary>
        public static ScrutinusContext Create()
        {
            ScrutinusContext.CurrentDataSource = "Data Source=" + Path.Combine(Path.GetTempPath(), "scrutinus-tests-" + Guid.NewGuid() + ".db");
            return new ScrutinusContext();
        }
    }
}
