// Example: imports the first event of the CYROFEN portal into a new database and sends the result
// of its first competition back (placed in start number order).
// Usage: CyrofenImport <portal url> <user> <password> <new database file>
using System;
using System.Linq;
using CyrofenEsvModule;
using DataModel;
using DataModel.Models;

public static class Program
{
    public static void Main(string[] args)
    {
        ScrutinusContext.CurrentDataSource = "Data Source=" + args[3];
        using (var context = new ScrutinusContext())
        {
            var client = new ApiClient(args[0], args[1], args[2]);
            var ev = client.GetEvents().First();
            var importer = new CyrofenApiImporter(args[0], args[1], args[2], context);
            importer.ImportAsync(null, client.GetVeranstaltung(ev.id), MarkingTypes.Binary).Wait();
            Console.WriteLine($"{ev.titel}: {context.Competitions.Count()} competitions, {context.Couples.Count()} couples, {context.Officials.Count()} officials imported");

            var competition = context.Competitions.OrderBy(c => c.ExternalId).First();
            var place = 1;
            foreach (var participant in competition.Participants.OrderBy(p => p.Number))
            {
                participant.PlaceFrom = participant.PlaceTo = place++;
            }

            Console.WriteLine($"Result of {competition.ExternalId} sent: {string.Join(", ", importer.SaveResult(competition))} (checksum {competition.CyrofenChecksum.Substring(0, 6)})");
            context.SaveChanges();
        }
    }
}
