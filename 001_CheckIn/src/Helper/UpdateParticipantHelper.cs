using System;
using CheckIn;
using DataModel.Models;
using Scrutinus.Dialogs.DialogViewModels;

namespace CheckIn.Helper
{
  public static class UpdateParticipantHelper
  {
    /// <summary>
    ///   updates all participants for a given startbuch
    /// </summary>
    /// <param name="serviceProvider"></param>
    /// <param name="startbuch"></param>
    public static void UpdateAllParticipants(IServiceProvider serviceProvider, StartbuchViewModel startbuch)
    {
      // The couple, the section and the class must be set, because their ids are read without any
      // null check.
      serviceProvider.UpdateStartbuchData(startbuch.Couple.Id, startbuch.Section.Id, startbuch.OriginalPoints,
        startbuch.OriginalPlacings, startbuch.Class.Id);
    }
  }
}
