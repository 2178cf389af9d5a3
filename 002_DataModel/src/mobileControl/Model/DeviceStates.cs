/*
 * States numbered 0 to 12, with StartNoData first.
 */
namespace mobileControl.Model
{
    public enum DeviceStates
    {
        StartNoData,
        StartDataLoaded,
        StartRelease,
        StartOldData,
        MarkingFinal,
        FinalAllPlacesSet,
        FinalDanceConfirmed,
        MarkingQualification,
        QualfificationHelpmarks,
        LanguageSelection,
        Message,
        Signature,
        CompleteMarking,
        /// <summary>
        /// Aliases that reuse the values of Signature and CompleteMarking; they add no new states.
        /// </summary>
        Signed = Signature,
        MarkingComplete = CompleteMarking
    }
}
