/*
 * Holds a place count and a place sum for one participant and dance, and notifies bound views of
 * changes. The setters of CountPlaces, SumPlaces and IsUsed also raise LabelValue, because that
 * text is derived from them.
 */
using System.ComponentModel; 
 
namespace Scrutinus.ViewModels 
{ 
  public class ResultCouple : INotifyPropertyChanged 
  { 
    int _countPlaces; 
    bool _isUsed; 
    int _sumPlaces; 
 
    #region properties 
     
    public int CountPlaces 
    { 
      get { return _countPlaces; } 
      set 
      { 
        _countPlaces = value; 
        RaiseEvent("CountPlaces"); 
        RaiseEvent("LabelValue"); 
      } 
    } 
 
    public int SumPlaces 
    { 
      get { return _sumPlaces; } 
      set 
      { 
        _sumPlaces = value; 
        RaiseEvent("SumPlaces"); 
        RaiseEvent("LabelValue"); 
      } 
    } 
 
    /// <summary>
    /// True only when both count and sum match; other must not be null.
    /// </summary>
    public bool OnSamePlace(ResultCouple other) 
    { 
      return CountPlaces == other.CountPlaces && SumPlaces == other.SumPlaces; 
    } 
 
    public bool IsUsed 
    { 
      get { return _isUsed; } 
      set 
      { 
        _isUsed = value; 
        RaiseEvent("LabelValue"); 
        RaiseEvent("IsUsed"); 
      } 
    } 
 
    public string LabelValue 
    { 
      get 
      { 
        // Shows " - " when the count is zero or below or the couple is unused; count 3 with sum 7
        // gives "3 (7)".
        if (_countPlaces <= 0 || !_isUsed) 
          return " - "; 
        else 
          return $"{_countPlaces} ({_sumPlaces})";
      } 
    } 
 
    /// <summary>
    /// These auto-properties raise no change notification.
    /// </summary>
    public int Place { get; set; } 
 
    
    public int DanceId { get; set; }
 
    public int ParticipantId { get; set; }
 
    public bool IsSet { get; set; } 
    #endregion 
 
    #region INotifyPropertyChanged Members 
 
    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaiseEvent(string name)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(name));
    }
 
    #endregion 
  } 
} 
