using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace DataModel.Models
{
    /// <summary>
    /// Base of the entities that announce their changes by name or by a property expression, e.g.
    /// RaisePropertyChanged(() => Roles). Serializable like its entities; the handlers are not.
    /// </summary>
    [Serializable]
    public abstract class ModelBaseClass : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            this.RaisePropertyChanged(((MemberExpression)propertyExpression.Body).Member.Name);
        }
    }
}
