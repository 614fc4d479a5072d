using System;
using CYVIVEX.WinX.HotSpotting.Common;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.IO;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class HotSpottingLayer.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.Layer" />
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.IHotSpottingLayer" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.Layer" />
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.IHotSpottingLayer" />
    [DataContract(IsReference = true)]
    [KnownType(typeof(InputSpot))]
    [KnownType(typeof(LinkHotSpot))]
    [KnownType(typeof(SignatureSpot))]
    public class HotSpottingLayer : Layer, IHotSpottingLayer
    {
        /// <summary>
        /// The placeable hot spots
        /// </summary>
        private ObservableCollection<IHotSpot> _placeableHotSpots;
        /// <summary>
        /// The hot spots
        /// </summary>
        private ObservableCollection<IHotSpot> _hotSpots;
        /// <summary>
        /// The placing active
        /// </summary>
        private bool _placingActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="HotSpottingLayer"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        public HotSpottingLayer(IHotSpottingTarget target)
            : base(target)
        {

        }
        /// <summary>
        /// Gets or sets a value indicating whether [placing active].
        /// </summary>
        /// <value><c>true</c> if [placing active]; otherwise, <c>false</c>.</value>
        public bool PlacingActive
        {
            // Stored before EditMode changes, so handlers of the editing events already see the
            // new value; PlacingActive itself is announced last.
            get { return _placingActive; }
            set
            {
                _placingActive = value;
                EditMode = _placingActive;
                RaisePropertyChanged("PlacingActive");
            }
        }

        /// <summary>
        /// Gets or sets the placeable hot spots.
        /// </summary>
        /// <value>The placeable hot spots.</value>
        public ObservableCollection<IHotSpot> PlaceableHotSpots
        {
            // Placeable spots are not serialized and are emptied by Clean; created on first read,
            // so never null.
            get { return _placeableHotSpots ?? (_placeableHotSpots = new ObservableCollection<IHotSpot>()); }
            set { _placeableHotSpots = value; }
        }

        /// <summary>
        /// Gets or sets the hot spots.
        /// </summary>
        /// <value>The hot spots.</value>
        [DataMember]
        public ICollection<IHotSpot> HotSpots
        {
            // Created on first read, so HotSpots is never null.
            get { return _hotSpots ?? (_hotSpots = new ObservableCollection<IHotSpot>()); }
            // The items are copied into a new collection; listeners on the old one are not carried
            // over, and a null value throws.
            set { _hotSpots = new ObservableCollection<IHotSpot>(value); }
        }

        /// <summary>
        /// Adds the hot spot.
        /// </summary>
        /// <param name="hotSpot">The hot spot.</param>
        /// <returns><c>true</c> if the hot spot was added, <c>false</c> if it was already present</returns>
        public bool AddHotSpot(IHotSpot hotSpot)
        {
            // Contains goes through HotSpot.Equals, so a spot whose UID is already present is
            // rejected and keeps its current layer.
            if (!HotSpots.Contains(hotSpot))
            {
                hotSpot.Layer = this;
                // A link without a value defaults to the target's parent ID; this needs Target to
                // be set.
                if (hotSpot is LinkHotSpot && (hotSpot as LinkHotSpot).Value == null)
                {
                    (hotSpot as LinkHotSpot).Value = Target.ParentID;
                }
                HotSpots.Add(hotSpot);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the hot spot.
        /// </summary>
        /// <param name="hotSpot">The hot spot.</param>
        public void RemoveHotSpot(IHotSpot hotSpot)
        {
            if (HotSpots.Contains(hotSpot))
            {
                HotSpots.Remove(hotSpot);
            }
        }

        /// <summary>
        /// Removes all.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        public void RemoveAll<T>()
            where T : IHotSpot
        {
            // Matches are copied to a list first, as removing from the live collection while
            // enumerating it would throw. Subclasses of T match too.
            foreach (var hs in HotSpots.Where(a => typeof(T).GetTypeInfo().IsAssignableFrom(a.GetType().GetTypeInfo())).ToList())
            {
                HotSpots.Remove(hs);
            }
        }

        /// <summary>
        /// Creates the hot spot.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="id">The identifier.</param>
        /// <returns>IHotSpot.</returns>
        public IHotSpot CreateHotSpot<T>(Guid id)
            where T : IHotSpot
        {
            // T needs a public constructor taking the layer, which also sets the spot's Layer. No
            // duplicate check or link default is applied here, unlike AddHotSpot.
            var hs = Activator.CreateInstance(typeof(T), new[] { this }) as IHotSpot;
            if (hs != null)
            {
                hs.ID = id;
                hs.UID = Guid.NewGuid();
                hs.EditMode = this.EditMode;
                HotSpots.Add(hs);
            }
            return hs;
        }
        /// <summary>
        /// Called when [edit mode changed].
        /// </summary>
        /// <param name="editMode">if set to <c>true</c> [edit mode].</param>
        protected override void OnEditModeChanged(bool editMode)
        {
            // The base hook runs first; each spot then copies the layer's mode and raises its own
            // editing events.
            base.OnEditModeChanged(editMode);
            foreach (var hotSpot in HotSpots)
            {
                hotSpot.EditMode = this.EditMode;
            }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public override void Refresh()
        {
            foreach (var hotSpot in HotSpots.ToList())
            {
                hotSpot.Refresh();
            }
        }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns><c>true</c> if the layer was saved, <c>false</c> otherwise</returns>
        public override bool Save()
        {
            // SaveRequested handlers may fill Content; without content nothing is serialized and
            // false is returned.
            base.Save();

            if (Content == null)
                return false;

            DataContractSerializer serializer = new DataContractSerializer(typeof(HotSpottingLayer));
            byte[] content = Content;
            // Content is emptied while writing so the old bytes are not written into the new
            // snapshot; finally stores the new bytes, or the old ones if writing throws.
            Content = null;
            using (var stream = new MemoryStream())
            {
                try
                {
                    serializer.WriteObject(stream, this);
                    content = stream.ToArray();
                }
                finally
                {
                    Content = content;
                }
            }

            return true;
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        /// <returns><c>true</c> if the layer was loaded, <c>false</c> otherwise</returns>
        public override bool Load()
        {
            // LoadRequested handlers run first; whatever Content holds after they return is what
            // gets read.
            base.Load();

            if (Content == null)
                return false;

            DataContractSerializer serializer = new DataContractSerializer(typeof(HotSpottingLayer));
            using (var stream = new MemoryStream(Content))
            {
                // Only the spots are taken from the read layer; its name, position and sizes are
                // ignored. Their Layer member refers to that deserialized object, not this one.
                var layer = serializer.ReadObject(stream) as HotSpottingLayer;
                if (layer != null)
                {
                    // Clean empties the placeable spots; the saved spots then replace the current
                    // ones.
                    Clean();
                    HotSpots.Clear();
                    foreach (var hotSpot in layer.HotSpots)
                        HotSpots.Add(hotSpot);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unloads this instance.
        /// </summary>
        public override void Unload()
        {
            base.Unload();
            // Both loops work on snapshots, and the spots stay in their collections after
            // unloading.
            foreach (var hotSpot in HotSpots.ToList())
            {
                hotSpot.Unload();
            }
            foreach (var placeableHotSpot in PlaceableHotSpots.ToList())
            {
                placeableHotSpot.Unload();
            }
        }

        /// <summary>
        /// Cleans this instance.
        /// </summary>
        public override void Clean()
        {
            base.Clean();
            PlaceableHotSpots.Clear();
        }
    }
}
