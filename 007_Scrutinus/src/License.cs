namespace Scrutinus
{
    /// <summary>
    /// The features the program's licence unlocks. Nothing loads a licence, so every feature
    /// stays off.
    /// </summary>
    public class License
    {
        public bool Ejudge { get; private set; }

        public bool TabletServer { get; private set; }

        public bool CheckIn { get; private set; }

        public bool SQLServer { get; private set; }
    }
}
