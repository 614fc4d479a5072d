using CYVIVEX.WinX.HotSpotting.Common;
using System;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class ValueHotSpot.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.HotSpot" />
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.IValueHotSpot" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.HotSpot" />
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.IValueHotSpot" />
    [DataContract(IsReference = true)]
    public abstract class ValueHotSpot : HotSpot, IValueHotSpot
    {

        /// <summary>
        /// The value
        /// </summary>
        private object _value;

        /// <summary>
        /// Occurs when [value changed].
        /// </summary>
        public event ValueHotSpotChangedEventHandler ValueChanged;

        /// <summary>
        /// The update action
        /// </summary>
        private Action _updateAction;
        /// <summary>
        /// Occurs when [value editing started].
        /// </summary>
        public event ValueHotSpotEventHandler ValueEditingStarted;
        /// <summary>
        /// The is value editable
        /// </summary>
        private bool _isValueEditable;
        /// <summary>
        /// The value editing
        /// </summary>
        private bool _valueEditing;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValueHotSpot"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public ValueHotSpot(IHotSpottingLayer layer)
            : base(layer)
        { }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>The value.</value>
        [DataMember]
        public object Value
        {
            get { return _value; }
            set
            {
                // OldValue is captured before the field is overwritten, and ValueChanged fires on
                // every set, even when old and new are equal.
                var oldValue = _value;
                _value = value;
                RaisePropertyChanged("Value");
                OnValueChanged(new ValueHotSpotChangedEventArgs() { OldValue = oldValue, NewValue = _value });
            }
        }

        /// <summary>
        /// Gets or sets the update action.
        /// </summary>
        /// <value>The update action.</value>
        public Action UpdateAction
        {
            get { return _updateAction; }
            // Assigning an action runs it at once, before UpdateAction is announced; assigning
            // null runs nothing.
            set { _updateAction = value; 
            if (_updateAction != null)
                _updateAction();
            RaisePropertyChanged("UpdateAction");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [edit value external].
        /// </summary>
        /// <value><c>true</c> if [edit value external]; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool EditValueExternal { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether [is value editable].
        /// </summary>
        /// <value><c>true</c> if [is value editable]; otherwise, <c>false</c>.</value>
        public bool IsValueEditable
        {
            // Value editability is not serialized, so a loaded spot starts with it false.
            get { return _isValueEditable; }
            set
            {
                _isValueEditable = value;
                RaisePropertyChanged("IsValueEditable");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [value editing].
        /// </summary>
        /// <value><c>true</c> if [value editing]; otherwise, <c>false</c>.</value>
        public bool ValueEditing
        {
            get { return _valueEditing; }
            set
            {
                _valueEditing = value;
                RaisePropertyChanged("ValueEditing");
                // Only the switch to true raises ValueEditingStarted; setting false just notifies
                // the property.
                if (_valueEditing)
                {
                    OnValueEditingStarted();
                }
            }
        }

        /// <summary>
        /// Called when [value changed].
        /// </summary>
        /// <param name="e">The <see cref="ValueHotSpotChangedEventArgs"/> instance containing the event data.</param>
        private void OnValueChanged(ValueHotSpotChangedEventArgs e)
        {
            if (ValueChanged != null)
            {
                ValueChanged.Invoke(this, e);
            }
        }

        /// <summary>
        /// Called when [value editing started].
        /// </summary>
        private void OnValueEditingStarted()
        {
            if (ValueEditingStarted != null)
            {
                ValueEditingStarted.Invoke(this);
            }
        }

        /// <summary>
        /// Unloads this instance.
        /// </summary>
        public override void Unload()
        {
            // Events are detached before the action is reset, so clearing it reaches only
            // PropertyChanged subscribers and invokes nothing.
            base.Unload();
            this.ValueChanged = null;
            this.ValueEditingStarted = null;
            this.UpdateAction = null;
        }
    }
}
