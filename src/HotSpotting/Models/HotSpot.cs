using CYVIVEX.WinX.HotSpotting.Common;
using System;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class HotSpot.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.ModelBase" />
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.IHotSpot" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.ModelBase" />
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.IHotSpot" />
    [DataContract(IsReference = true)]
    [KnownType(typeof(InputSpot))]
    [KnownType(typeof(LinkHotSpot))]
    [KnownType(typeof(SignatureSpot))]
    [KnownType(typeof(ObjectHotSpot))]
    [KnownType(typeof(MediaSpot))]
    public class HotSpot : ModelBase, IHotSpot
    {
        /// <summary>
        /// The uid
        /// </summary>
        private Guid _uid;
        /// <summary>
        /// The identifier
        /// </summary>
        private Guid _id;
        /// <summary>
        /// The x
        /// </summary>
        private double _x;
        /// <summary>
        /// The y
        /// </summary>
        private double _y;
        /// <summary>
        /// The width
        /// </summary>
        private double _width;
        /// <summary>
        /// The height
        /// </summary>
        private double _height;
        /// <summary>
        /// The is selected
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// The layer
        /// </summary>
        private IHotSpottingLayer _layer;
        /// <summary>
        /// The shape
        /// </summary>
        private HotSpotShape _shape;
        /// <summary>
        /// The thumbnail
        /// </summary>
        private byte[] _thumbnail;
        /// <summary>
        /// The edit mode
        /// </summary>
        private bool _editMode;
        /// <summary>
        /// The label
        /// </summary>
        private string _label;
        /// <summary>
        /// The is locked
        /// </summary>
        private bool _isLocked;

        /// <summary>
        /// Occurs when [editing started].
        /// </summary>
        public event EditableEventHandler EditingStarted;
        /// <summary>
        /// Occurs when [editing finished].
        /// </summary>
        public event EditableEventHandler EditingFinished;

        /// <summary>
        /// Initializes a new instance of the <see cref="HotSpot"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public HotSpot(IHotSpottingLayer layer)
        {
            // The layer may be null, as for the service's templates. Every spot starts at 200 by
            // 200; subclass constructors set their shape after this runs.
            _layer = layer;
            Width = 200;
            Height = 200;
        }

        /// <summary>
        /// Gets or sets the uid.
        /// </summary>
        /// <value>The uid.</value>
        [DataMember]
        public Guid UID
        {
            // UID raises no change notice. It alone decides Equals and GetHashCode, so changing it
            // while the spot sits in a hashed collection or a layer breaks lookups there.
            get { return _uid; }
            set { _uid = value; }
        }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        /// <value>The identifier.</value>
        [DataMember]
        public Guid ID
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("ID");
            }
        }

        /// <summary>
        /// Gets or sets the x.
        /// </summary>
        /// <value>The x.</value>
        [DataMember]
        public double X
        {
            get { return _x; }
            set
            {
                _x = value;
                RaisePropertyChanged("X");
            }
        }

        /// <summary>
        /// Gets or sets the y.
        /// </summary>
        /// <value>The y.</value>
        [DataMember]
        public double Y
        {
            get { return _y; }
            set
            {
                _y = value;
                RaisePropertyChanged("Y");
            }
        }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        [DataMember]
        public double Width
        {
            get { return _width; }
            set
            {
                _width = value;
                RaisePropertyChanged("Width");
            }
        }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        [DataMember]
        public double Height
        {
            get { return _height; }
            set
            {
                _height = value;
                RaisePropertyChanged("Height");
            }
        }

        /// <summary>
        /// Gets the self.
        /// </summary>
        /// <value>The self.</value>
        public HotSpot Self
        {
            get { return this; }
        }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        [DataMember]
        public object Tag { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            // Selection carries no DataMember, so it is never saved and a loaded spot starts
            // unselected.
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is locked.
        /// </summary>
        /// <value><c>true</c> if this instance is locked; otherwise, <c>false</c>.</value>
        [DataMember]
        public bool IsLocked
        {
            get { return _isLocked; }
            set
            {
                _isLocked = value;
                RaisePropertyChanged("IsLocked");
            }
        }
        /// <summary>
        /// Gets or sets the shape.
        /// </summary>
        /// <value>The shape.</value>
        [DataMember]
        public HotSpotShape Shape
        {
            get { return _shape; }
            set
            {
                _shape = value;
                RaisePropertyChanged("Shape");
            }
        }

        /// <summary>
        /// Gets or sets the layer.
        /// </summary>
        /// <value>The layer.</value>
        [DataMember]
        public IHotSpottingLayer Layer
        {
            // Layer is serialized; with IsReference on the contracts, the back reference to the
            // owning layer is written as a reference rather than a nested copy.
            get { return _layer; }
            set { _layer = value; }
        }

        /// <summary>
        /// Gets or sets the thumbnail.
        /// </summary>
        /// <value>The thumbnail.</value>
        [DataMember]
        public byte[] Thumbnail
        {
            get { return _thumbnail; }
            set
            {
                _thumbnail = value;
                RaisePropertyChanged("Thumbnail");
            }
        }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        /// <value>The label.</value>
        [DataMember]
        public string Label
        {
            get { return _label; }
            set
            {
                _label = value;
                RaisePropertyChanged("Label");
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [edit mode].
        /// </summary>
        /// <value><c>true</c> if [edit mode]; otherwise, <c>false</c>.</value>
        public bool EditMode
        {
            // EditMode is not serialized, and every assignment raises the events, even when the
            // value is unchanged.
            get { return _editMode; }
            set
            {
                _editMode = value;
                RaisePropertyChanged("EditMode");
                // Leaving edit mode clears selection first, so EditingFinished handlers already
                // see the spot unselected.
                if (_editMode)
                {
                    OnEditingStarted();
                }
                else
                {
                    IsSelected = false;
                    OnEditingFinished();
                }
            }
        }

        /// <summary>
        /// Called when [editing started].
        /// </summary>
        private void OnEditingStarted()
        {
            if (EditingStarted != null)
            {
                EditingStarted.Invoke(this);
            }
        }

        /// <summary>
        /// Called when [editing finished].
        /// </summary>
        private void OnEditingFinished()
        {
            if (EditingFinished != null)
            {
                EditingFinished.Invoke(this);
            }
        }
        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public void Refresh()
        {
            // Only the position is re-announced; size, shape and label listeners get no notice.
            RaisePropertyChanged("X");
            RaisePropertyChanged("Y");
        }

        /// <summary>
        /// Unloads this instance.
        /// </summary>
        public virtual void Unload()
        {
            // Drops the edit subscribers only; PropertyChanged subscribers stay attached.
            EditingStarted = null;
            EditingFinished = null;
        }

        /// <summary>
        /// Determines whether the specified <see cref="object" /> is equal to this instance.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns><c>true</c> if the specified <see cref="object" /> is equal to this instance; otherwise, <c>false</c>.</returns>
        public override bool Equals(object obj)
        {
            // Equality rests on UID alone: two spots with the same UID are equal whatever their
            // type, position or ID. Null or a non-IHotSpot gives false.
            if (obj is IHotSpot)
            {
                return this.UID.Equals((obj as IHotSpot).UID);
            }

            return false;
        }

        /// <summary>
        /// Returns a hash code for this instance, taken from the uid that <see cref="Equals(object)" /> compares.
        /// </summary>
        /// <returns>A hash code for this instance.</returns>
        public override int GetHashCode()
        {
            return UID.GetHashCode();
        }

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>IHotSpot.</returns>
        public IHotSpot Clone()
        {
            // MemberwiseClone copies fields shallowly, so the clone shares the Thumbnail array and
            // Tag with the original and starts with its PropertyChanged subscribers.
            HotSpot clone = this.MemberwiseClone() as HotSpot;
            // The clone belongs to no layer and has no edit subscribers until it is added
            // somewhere.
            clone.Layer = null;
            clone.EditingStarted = null;
            clone.EditingFinished = null;
            // A fresh UID makes the clone unequal to its source; ID is kept unless it was empty.
            clone.UID = Guid.NewGuid();
            if (clone.ID == Guid.Empty)
                clone.ID = Guid.NewGuid();
            return clone;
        }
    }
}
