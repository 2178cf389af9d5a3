using System;

namespace Scrutinus.Reports.Attributes
{
    /// <summary>
    /// Whether the print manager offers the report before the first round.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CanPrintBeforeFirstRoundAttribute : Attribute
    {
        public CanPrintBeforeFirstRoundAttribute(bool canPrint)
        {
            CanPrint = canPrint;
        }

        public bool CanPrint { get; private set; }
    }

    /// <summary>
    /// Whether the print manager offers the report before a qualification round.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CanPrintBeforeQualificationRoundAttribute : Attribute
    {
        public CanPrintBeforeQualificationRoundAttribute(bool canPrint)
        {
            CanPrint = canPrint;
        }

        public bool CanPrint { get; private set; }
    }

    /// <summary>
    /// Whether the print manager offers the report after a qualification round.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CanPrintAfterQualificationRoundAttribute : Attribute
    {
        public CanPrintAfterQualificationRoundAttribute(bool canPrint)
        {
            CanPrint = canPrint;
        }

        public bool CanPrint { get; private set; }
    }

    /// <summary>
    /// Whether the print manager offers the report before the final.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CanPrintBeforeFinalRoundAttribute : Attribute
    {
        public CanPrintBeforeFinalRoundAttribute(bool canPrint)
        {
            CanPrint = canPrint;
        }

        public bool CanPrint { get; private set; }
    }

    /// <summary>
    /// Whether the print manager offers the report after the final.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class CanPrintAfterFinalRoundAttribute : Attribute
    {
        public CanPrintAfterFinalRoundAttribute(bool canPrint)
        {
            CanPrint = canPrint;
        }

        public bool CanPrint { get; private set; }
    }
}
