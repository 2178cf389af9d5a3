/*
 * Pairs a participant id with a new CoupleState; the type holds only these two values.
 */
namespace DataModel.JsonModels
{
    public class ParticipantStateUpdate
    {
        public int ParticipantId { get; set; }

        public CoupleState State { get; set; }

        #region Constructors and Destructors

        public ParticipantStateUpdate()
        {
        }

        #endregion
    }
}
