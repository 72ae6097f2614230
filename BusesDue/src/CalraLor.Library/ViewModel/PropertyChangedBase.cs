/*
 * View-model base whose setters call SetProperty, which stores a value and raises PropertyChanged
 * only when the value differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace CalraLor.Library.ViewModel
{
    /// <summary>
    /// INotifyPropertyChanged base; SetProperty names the property by an expression.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void SetProperty<T>(ref T field, T value, Expression<Func<T>> property)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;

            field = value;
            // The expression must be a plain member access such as () => Name, or the cast fails.
            // The field is set first so handlers read the new value.
            RaisePropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
