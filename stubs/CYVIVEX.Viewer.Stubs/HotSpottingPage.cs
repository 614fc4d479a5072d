// Stand-in for a page of the CYVIVEX viewer, the host's IHotSpottingTarget, which the viewer hands to every
// layer it makes. It keeps the page's layers and finds hotspots; drawing is the viewer's and is left out.
using System;
using System.Collections.Generic;
using System.Linq;
using CYVIVEX.WinX.HotSpotting.Common;

namespace CYVIVEX.WinX.HotSpotting
{
    public class HotSpottingPage : IHotSpottingTarget
    {
        public HotSpottingPage(Guid parentId, int pageNumber, double width, double height)
        {
            ParentID = parentId;
            PageNumber = pageNumber;
            Width = width;
            Height = height;
        }

        public event HotSpottingTargetEventHandler HotSpotManipulated;
        public event HotSpottingTargetEventHandler HotSpotSelected;
        public event HotSpottingTargetEventHandler HotSpotTapped;
        public event EditableEventHandler EditingStarted;
        public event EditableEventHandler EditingFinished;

        /// <summary>The ID of the page's document.</summary>
        public Guid ParentID { get; }

        public ICollection<ILayer> Layers { get; } = new List<ILayer>();

        public ILayer CurrentLayer { get; set; }

        public bool IsDirty { get; set; }

        public int PageNumber { get; set; }

        public bool EditMode { get; set; }

        public double Height { get; set; }

        public double Width { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public void AddLayer(ILayer layer)
        {
            Layers.Add(layer);
        }

        public void RemoveLayer(ILayer layer)
        {
            Layers.Remove(layer);
        }

        /// <summary>Makes a layer for this page and adds it.</summary>
        public T CreateLayer<T>() where T : ILayer
        {
            var layer = (T)Activator.CreateInstance(typeof(T), this);
            AddLayer(layer);
            return layer;
        }

        /// <summary>Selects the hotspot with that ID; false where there is none.</summary>
        public bool NavigateToHotSpot(Guid? id)
        {
            var hotSpot = Layers.OfType<IHotSpottingLayer>().SelectMany(l => l.HotSpots).FirstOrDefault(h => h.ID == id);
            if (hotSpot == null)
            {
                return false;
            }
            hotSpot.IsSelected = true;
            HotSpotSelected?.Invoke(this, new HotSpottingTargetEventArgs { HotSpot = hotSpot });
            return true;
        }

        public void HighlightHotSpots()
        {
        }

        public void Refresh()
        {
        }

        public void Unload()
        {
        }

        public void Clean()
        {
            Layers.Clear();
        }
    }
}
