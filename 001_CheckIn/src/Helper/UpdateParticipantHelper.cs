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
      // The class must be set, because its id is read without any null check.
      serviceProvider.UpdateStartbuchData(startbuch.Id, startbuch.OriginalPoints,
        startbuch.OriginalPlacings, startbuch.Class.Id);
    }
  }
}
