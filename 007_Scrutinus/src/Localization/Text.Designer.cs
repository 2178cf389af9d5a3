// Strongly typed access to Text.resx, the program's texts (English; other languages in Text.<culture>.resx).
namespace Scrutinus.Localization
{
    using System.Globalization;
    using System.Resources;

    public class Text
    {
        private static ResourceManager resourceMan;

        public static ResourceManager ResourceManager
        {
            get { return resourceMan ?? (resourceMan = new ResourceManager("Scrutinus.Localization.Text", typeof(Text).Assembly)); }
        }

        public static CultureInfo Culture { get; set; }

        public static string ABCFinal => ResourceManager.GetString("ABCFinal", Culture);

        public static string ABFinal => ResourceManager.GetString("ABFinal", Culture);

        public static string AfterFinal => ResourceManager.GetString("AfterFinal", Culture);

        public static string AfterQualificationRound => ResourceManager.GetString("AfterQualificationRound", Culture);

        public static string AgeGroupNotSet => ResourceManager.GetString("AgeGroupNotSet", Culture);

        public static string All => ResourceManager.GetString("All", Culture);

        public static string BeforFirstRound => ResourceManager.GetString("BeforFirstRound", Culture);

        public static string BeforeFinal => ResourceManager.GetString("BeforeFinal", Culture);

        public static string BeforeQualificationRound => ResourceManager.GetString("BeforeQualificationRound", Culture);

        public static string CYROFENPressExport => ResourceManager.GetString("CYROFENPressExport", Culture);

        public static string CannotDeleteGeneratedClimbUps => ResourceManager.GetString("CannotDeleteGeneratedClimbUps", Culture);

        public static string CertificatePrinterNoRoundCaption => ResourceManager.GetString("CertificatePrinterNoRoundCaption", Culture);

        public static string CertificatePrinterNoRoundMessage => ResourceManager.GetString("CertificatePrinterNoRoundMessage", Culture);

        public static string CheckinStillOpen => ResourceManager.GetString("CheckinStillOpen", Culture);

        public static string ClassNotSet => ResourceManager.GetString("ClassNotSet", Culture);

        public static string CombineCompetetionDifferentDances => ResourceManager.GetString("CombineCompetetionDifferentDances", Culture);

        public static string CombineCompetitionDifferentSection => ResourceManager.GetString("CombineCompetitionDifferentSection", Culture);

        public static string CombineCompetitionSelectTwo => ResourceManager.GetString("CombineCompetitionSelectTwo", Culture);

        public static string Competition => ResourceManager.GetString("Competition", Culture);

        public static string CompetitionClosed => ResourceManager.GetString("CompetitionClosed", Culture);

        public static string CompetitionCombined => ResourceManager.GetString("CompetitionCombined", Culture);

        public static string CompetitionCombinedTitle => ResourceManager.GetString("CompetitionCombinedTitle", Culture);

        public static string CompetitionHasNoDancingCouples => ResourceManager.GetString("CompetitionHasNoDancingCouples", Culture);

        public static string CompetitionTypeNotSet => ResourceManager.GetString("CompetitionTypeNotSet", Culture);

        public static string CouldNotFindAllCouples => ResourceManager.GetString("CouldNotFindAllCouples", Culture);

        public static string CoupleAlreadyOnList => ResourceManager.GetString("CoupleAlreadyOnList", Culture);

        public static string CoupleAssigned => ResourceManager.GetString("CoupleAssigned", Culture);

        public static string CoupleIsExcused => ResourceManager.GetString("CoupleIsExcused", Culture);

        public static string CoupleName => ResourceManager.GetString("CoupleName", Culture);

        public static string CoupleNotFound => ResourceManager.GetString("CoupleNotFound", Culture);

        public static string CouplesDancing => ResourceManager.GetString("CouplesDancing", Culture);

        public static string DanceIsDouble => ResourceManager.GetString("DanceIsDouble", Culture);

        public static string DanceNotFound => ResourceManager.GetString("DanceNotFound", Culture);

        public static string DanceWithShortNameNotFound => ResourceManager.GetString("DanceWithShortNameNotFound", Culture);

        public static string DataAllreadyExistsOverwrite => ResourceManager.GetString("DataAllreadyExistsOverwrite", Culture);

        public static string DeleteCoupleCaption => ResourceManager.GetString("DeleteCoupleCaption", Culture);

        public static string DeleteCoupleMessage => ResourceManager.GetString("DeleteCoupleMessage", Culture);

        public static string DeleteWinnerCertificateCaption => ResourceManager.GetString("DeleteWinnerCertificateCaption", Culture);

        public static string DeleteWinnerCertificateMessage => ResourceManager.GetString("DeleteWinnerCertificateMessage", Culture);

        public static string ErrorFirstRoundNotFound => ResourceManager.GetString("ErrorFirstRoundNotFound", Culture);

        public static string ErrorJudgeToLessMarks => ResourceManager.GetString("ErrorJudgeToLessMarks", Culture);

        public static string ErrorJudgeToManyMarks => ResourceManager.GetString("ErrorJudgeToManyMarks", Culture);

        public static string ErrorLoadingEvents => ResourceManager.GetString("ErrorLoadingEvents", Culture);

        public static string ErrorLoadingImage => ResourceManager.GetString("ErrorLoadingImage", Culture);

        public static string ErrorSavingData => ResourceManager.GetString("ErrorSavingData", Culture);

        public static string EventFloor => ResourceManager.GetString("EventFloor", Culture);

        public static string ExportRegisteredAsCsv => ResourceManager.GetString("ExportRegisteredAsCsv", Culture);

        public static string FileDoesNotExistsNoDataToRead => ResourceManager.GetString("FileDoesNotExistsNoDataToRead", Culture);

        public static string FileHasWrongFormat => ResourceManager.GetString("FileHasWrongFormat", Culture);

        public static string FirstRoundRedance => ResourceManager.GetString("FirstRoundRedance", Culture);

        public static string GapBetweenSplittedCompetitions => ResourceManager.GetString("GapBetweenSplittedCompetitions", Culture);

        public static string Heat => ResourceManager.GetString("Heat", Culture);

        public static string HeatNumberString => ResourceManager.GetString("HeatNumberString", Culture);

        public static string ImageDoesNotExists => ResourceManager.GetString("ImageDoesNotExists", Culture);

        public static string ImportFolderDoesNotExist => ResourceManager.GetString("ImportFolderDoesNotExist", Culture);

        public static string JudgeWithSignNotFound => ResourceManager.GetString("JudgeWithSignNotFound", Culture);

        public static string MarkingEqualMarks => ResourceManager.GetString("MarkingEqualMarks", Culture);

        public static string MarkingNotEqualMarks => ResourceManager.GetString("MarkingNotEqualMarks", Culture);

        public static string MarkingsShouldButIs => ResourceManager.GetString("MarkingsShouldButIs", Culture);

        public static string Marks => ResourceManager.GetString("Marks", Culture);

        public static string MarksFrom => ResourceManager.GetString("MarksFrom", Culture);

        public static string MarksFromShouldBeGreateZero => ResourceManager.GetString("MarksFromShouldBeGreateZero", Culture);

        public static string MarksFromShouldBeLowerEqual => ResourceManager.GetString("MarksFromShouldBeLowerEqual", Culture);

        public static string MarksFromTo => ResourceManager.GetString("MarksFromTo", Culture);

        public static string MarksHeaderWithCouplesNumber => ResourceManager.GetString("MarksHeaderWithCouplesNumber", Culture);

        public static string MarksShouldNotBeEmpty => ResourceManager.GetString("MarksShouldNotBeEmpty", Culture);

        public static string MarksSumOnly => ResourceManager.GetString("MarksSumOnly", Culture);

        public static string MarksToGreaterZero => ResourceManager.GetString("MarksToGreaterZero", Culture);

        public static string MarksToShouldBeGreaterMarksFrom => ResourceManager.GetString("MarksToShouldBeGreaterMarksFrom", Culture);

        public static string MaxOneStar => ResourceManager.GetString("MaxOneStar", Culture);

        public static string MaxTwoStar => ResourceManager.GetString("MaxTwoStar", Culture);

        public static string MismatchInputFile => ResourceManager.GetString("MismatchInputFile", Culture);

        public static string MoreThenOneAssociate => ResourceManager.GetString("MoreThenOneAssociate", Culture);

        public static string MoreThenOneChairman => ResourceManager.GetString("MoreThenOneChairman", Culture);

        public static string MoreThenOneSupervisor => ResourceManager.GetString("MoreThenOneSupervisor", Culture);

        public static string MsgStartListNumberCouples => ResourceManager.GetString("MsgStartListNumberCouples", Culture);

        public static string MsgStartListNumberWithStars => ResourceManager.GetString("MsgStartListNumberWithStars", Culture);

        public static string NancyServerCannotStart => ResourceManager.GetString("NancyServerCannotStart", Culture);

        public static string NewPrinter => ResourceManager.GetString("NewPrinter", Culture);

        public static string NoAssociate => ResourceManager.GetString("NoAssociate", Culture);

        public static string NoChairman => ResourceManager.GetString("NoChairman", Culture);

        public static string NoCompetitionassigningIsAllowed => ResourceManager.GetString("NoCompetitionassigningIsAllowed", Culture);

        public static string NoCoupleSelectedForQualification => ResourceManager.GetString("NoCoupleSelectedForQualification", Culture);

        public static string NoDancesDefined => ResourceManager.GetString("NoDancesDefined", Culture);

        public static string NoStars => ResourceManager.GetString("NoStars", Culture);

        public static string NoSupervisor => ResourceManager.GetString("NoSupervisor", Culture);

        public static string NotAllMinsSet => ResourceManager.GetString("NotAllMinsSet", Culture);

        public static string NotEnoughJudges => ResourceManager.GetString("NotEnoughJudges", Culture);

        public static string NumberCouples => ResourceManager.GetString("NumberCouples", Culture);

        public static string NumberOfHeatsGreaterZero => ResourceManager.GetString("NumberOfHeatsGreaterZero", Culture);

        public static string NumberOfJudgesWrongFormat => ResourceManager.GetString("NumberOfJudgesWrongFormat", Culture);

        public static string NumberOfMarks => ResourceManager.GetString("NumberOfMarks", Culture);

        public static string NumberOfMarksNotSet => ResourceManager.GetString("NumberOfMarksNotSet", Culture);

        public static string NumbersNotUnique => ResourceManager.GetString("NumbersNotUnique", Culture);

        public static string NumbersNotUniqueShort => ResourceManager.GetString("NumbersNotUniqueShort", Culture);

        public static string OneFirstRound => ResourceManager.GetString("OneFirstRound", Culture);

        public static string OverlappingCompetition => ResourceManager.GetString("OverlappingCompetition", Culture);

        public static string ParticipantWithNumberNotFound => ResourceManager.GetString("ParticipantWithNumberNotFound", Culture);

        public static string PathDoesNotExist => ResourceManager.GetString("PathDoesNotExist", Culture);

        public static string PathToImageFile => ResourceManager.GetString("PathToImageFile", Culture);

        public static string PleaseEnterNameOfCertificate => ResourceManager.GetString("PleaseEnterNameOfCertificate", Culture);

        public static string PleaseEnterNewName => ResourceManager.GetString("PleaseEnterNewName", Culture);

        public static string PointsGeneral => ResourceManager.GetString("PointsGeneral", Culture);

        public static string PointsJudgingSystem1 => ResourceManager.GetString("PointsJudgingSystem1", Culture);

        public static string PointsJudgingSystem2 => ResourceManager.GetString("PointsJudgingSystem2", Culture);

        public static string PrintManager => ResourceManager.GetString("PrintManager", Culture);

        public static string PrintingCanNotMoveNext => ResourceManager.GetString("PrintingCanNotMoveNext", Culture);

        public static string QualificationOrFinalRound => ResourceManager.GetString("QualificationOrFinalRound", Culture);

        public static string Redance => ResourceManager.GetString("Redance", Culture);

        public static string Region => ResourceManager.GetString("Region", Culture);

        public static string RemoveCoupleOnlyInFirstRound => ResourceManager.GetString("RemoveCoupleOnlyInFirstRound", Culture);

        public static string RoundMarkingTypeCannotBeEmpty => ResourceManager.GetString("RoundMarkingTypeCannotBeEmpty", Culture);

        public static string SectionNotSet => ResourceManager.GetString("SectionNotSet", Culture);

        public static string SelectClimbUpMessage => ResourceManager.GetString("SelectClimbUpMessage", Culture);

        public static string SelectCoupleForClimbup => ResourceManager.GetString("SelectCoupleForClimbup", Culture);

        public static string SelectCoupleToDisqualify => ResourceManager.GetString("SelectCoupleToDisqualify", Culture);

        public static string SelectJudgeCaption => ResourceManager.GetString("SelectJudgeCaption", Culture);

        public static string SelectJudgeMessage => ResourceManager.GetString("SelectJudgeMessage", Culture);

        public static string Skating => ResourceManager.GetString("Skating", Culture);

        public static string StartnumberAlreadyInUs => ResourceManager.GetString("StartnumberAlreadyInUs", Culture);

        public static string StaticText => ResourceManager.GetString("StaticText", Culture);

        public static string Stichrunde => ResourceManager.GetString("Stichrunde", Culture);

        public static string Sum => ResourceManager.GetString("Sum", Culture);

        public static string TeamMatch => ResourceManager.GetString("TeamMatch", Culture);

        public static string TwoFirstRounds => ResourceManager.GetString("TwoFirstRounds", Culture);

        public static string UnknownJudgeSign => ResourceManager.GetString("UnknownJudgeSign", Culture);

        public static string WarningTwoFirstRounds => ResourceManager.GetString("WarningTwoFirstRounds", Culture);

        public static string WrongNumberOfMarks => ResourceManager.GetString("WrongNumberOfMarks", Culture);

        public static string ZeroIsNotAValidNumber => ResourceManager.GetString("ZeroIsNotAValidNumber", Culture);
    }
}
