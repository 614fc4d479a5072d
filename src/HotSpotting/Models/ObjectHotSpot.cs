using CYVIVEX.WinX.HotSpotting.Common;
using System;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class ObjectHotSpot.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.ValueHotSpot" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.ValueHotSpot" />
    [DataContract(IsReference = true)]
    public class ObjectHotSpot : ValueHotSpot
    {

        /// <summary>
        /// The object
        /// </summary>
        private object _object;
        /// <summary>
        /// Initializes a new instance of the <see cref="ObjectHotSpot"/> class.
        /// </summary>
        /// <param name="layer">The layer.</param>
        public ObjectHotSpot(IHotSpottingLayer layer) : base(layer)
        { }

        /// <summary>
        /// Gets or sets the object.
        /// </summary>
        /// <value>The object.</value>
        public object Object
        {
            // Object carries no DataMember, so it is lost when the layer is saved and loaded.
            get { return _object; }
            set
            {
                _object = value;
                RaisePropertyChanged("Object");
            }
        }

        /// <summary>
        /// Unloads this instance.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            // Cleared after the base unload; its change notice still reaches PropertyChanged
            // subscribers, which the base unload leaves attached.
            this.Object = null;
        }
    }
}
