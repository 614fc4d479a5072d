using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class ModelBase.
    /// Implements the <see cref="System.ComponentModel.INotifyPropertyChanged" />
    /// </summary>
    /// <seealso cref="System.ComponentModel.INotifyPropertyChanged" />
    [DataContract(IsReference=true)]
    public class ModelBase : INotifyPropertyChanged
    {

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="field">The field.</param>
        /// <param name="value">The value.</param>
        /// <param name="property">The property.</param>
        /// <returns><c>true</c> if the value changed, <c>false</c> otherwise</returns>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string property = null)
        {
            // Uses the default comparer, so overridden Equals counts: a HotSpot with the same UID
            // is treated as unchanged and is not stored.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;

            field = value;
            RaisePropertyChanged(property);
            return true;
        }
        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="currentValue">The current value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="DoSet">The do set.</param>
        /// <param name="property">The property.</param>
        /// <returns><c>true</c> if the value changed, <c>false</c> otherwise</returns>
        protected bool SetProperty<T>(T currentValue, T newValue, Action DoSet, [CallerMemberName] string property = null)
        {
            // DoSet runs only when the values differ; the property name comes from the calling
            // member unless passed.
            if (EqualityComparer<T>.Default.Equals(currentValue, newValue)) return false;

            DoSet();
            RaisePropertyChanged(property);
            return true;
        }
        /// <summary>
        /// Raises the property changed.
        /// </summary>
        /// <param name="property">The property.</param>
        protected void RaisePropertyChanged(string property)
        {
            // Nothing is raised when no one is subscribed.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(property));
        }
    }
}
