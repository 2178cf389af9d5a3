/*
 * Pairs an event with its database file, file name and last access time for listing.
 */
using System;

using DataModel.Models;

namespace Scrutinus.Dialogs.DialogViewModels
{
    internal class EventListElement
    {
        public Event Event { get; set; }
        public string DatabaseFile { get; set; }
        public DateTime LastAccess { get; set; }
        public string FileName { get; set; }
    }
}
