namespace CyrofenEsvModule.Model
{
    /// <summary>
    /// Report of a competition that did not take place (/api/v1/ausgefallen/{id}): either it was
    /// combined with the competition kombiniertMit, or it was cancelled for the reason grund.
    /// </summary>
    public class AusgefallenesTurnier
    {
        public int? kombiniertMit { get; set; }

        public string grund { get; set; }

        public int anzahlStarter { get; set; }
    }
}
