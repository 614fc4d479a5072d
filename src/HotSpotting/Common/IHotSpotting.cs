/*
 * Declares the contracts of a hot-spotting model. A document hands out targets as pages, a target
 * holds layers, a hot-spotting layer holds hot spots, and a value hot spot carries an editable
 * value with change events. Documents, targets, layers and hot spots all extend IRefreshable, and
 * targets, layers and hot spots also extend IEditable and IBounds. Refresh, Unload, edit mode and
 * bounds are therefore available at each of those levels. Events use delegates whose sender is
 * typed as the raising interface.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CYVIVEX.WinX.HotSpotting.Common
{
    /// <summary>
    /// The values are explicit and not contiguous, so the stored numbers are 0, 1 and 10; Round is
    /// the default.
    /// </summary>
    public enum HotSpotShape
    {
        Round = 0,
        Angular = 1,
        Polygon = 10
    }

    /// <summary>
    /// Each delegate passes its sender as an interface type. The argument types are interfaces as
    /// well, not EventArgs subclasses.
    /// </summary>
    public delegate void HotSpottingTargetEventHandler(IHotSpottingTarget sender, IHotSpottingTargetEventArgs e);
    public delegate void LayerLoadSaveEventHandler(ILayer sender, ILayerLoadSaveEventArgs e);
    public delegate void EditableEventHandler(IEditable sender);
    public delegate void ValueHotSpotEventHandler(IValueHotSpot sender);
    public delegate void ValueHotSpotChangedEventHandler(IValueHotSpot sender, IValueHotSpotChangedEventArgs e);

    #region IHotSpottingDocument

    public interface IHotSpottingDocument: IRefreshable
    {
        Guid UID { get; }

        IHotSpottingTarget GetCurrentPage();
        IHotSpottingTarget GetPage(int index);

        List<IHotSpottingTarget> GetAllPages();

        void HighlightHotSpots();
    }

    #endregion

    #region IPositionable

    /// <summary>
    /// Has the same four members as IBounds; the interfaces in this file extend IBounds, not this
    /// one.
    /// </summary>
    public interface IPositionable
    {
        double Height { get; set; }

        double Width { get; set; }

        double X { get; set; }

        double Y { get; set; }
    }

    #endregion

    #region IBounds

    public interface IBounds
    {
        double Height { get; set; }

        double Width { get; set; }

        double X { get; set; }

        double Y { get; set; }
    }

    #endregion

    #region IEditable

    public interface IEditable: IRefreshable
    {
        event EditableEventHandler EditingStarted;

        event EditableEventHandler EditingFinished;

        bool EditMode { get; set; }
    }

    #endregion

    #region IHotSpot

    public interface IHotSpot: IEditable, IRefreshable, IBounds
    {
        Guid UID { get; set; }
        Guid ID { get; set; }

        bool IsSelected { get; set; }


        bool IsLocked { get; set; }

        HotSpotShape Shape { get; set; }

        IHotSpottingLayer Layer { get; set; }

        string Label { get; set; }

        Byte[] Thumbnail { get; set; }

        Object Tag { get; set; }

        IHotSpot Clone();
    }

    #endregion

    #region IHotSpotting Interface

    public interface ILayer : IEditable, IRefreshable, IBounds
    {
        event LayerLoadSaveEventHandler LoadRequested;
        event LayerLoadSaveEventHandler SaveRequested;

        Byte[] Content { get; set; }

        bool Load();
        bool Save();

        String Name { get; set; }
        /// <summary>
        /// Page has only a getter in this contract, unlike Name and Content.
        /// </summary>
        Int32 Page { get; }

        void Clean();

    }

    public interface IHotSpottingLayer : ILayer, IEditable, IRefreshable, IBounds
    {
        Boolean PlacingActive { get; set; }

        /// <summary>
        /// The interface offers AddHotSpot, RemoveHotSpot and RemoveAll&lt;T&gt; for changes;
        /// AddHotSpot reports its outcome as a bool.
        /// </summary>
        ICollection<IHotSpot> HotSpots { get; }

        bool AddHotSpot(IHotSpot hotSpot);

        void RemoveHotSpot(IHotSpot hotSpot);

        /// <summary>
        /// T must implement IHotSpot, so removal and creation are selected by hot-spot type.
        /// </summary>
        void RemoveAll<T>() where T : IHotSpot;

        IHotSpot CreateHotSpot<T>(Guid id) where T : IHotSpot;

        IHotSpottingTarget Target { get; set; }

        ObservableCollection<IHotSpot> PlaceableHotSpots { get; }
    }

    public interface IHotSpottingTarget : IEditable, IRefreshable, IBounds
    {
        event HotSpottingTargetEventHandler HotSpotManipulated;
        event HotSpottingTargetEventHandler HotSpotSelected;
        event HotSpottingTargetEventHandler HotSpotTapped;

        Guid ParentID { get; }

        void AddLayer(ILayer layer);
        void RemoveLayer(ILayer layer);

        ICollection<ILayer> Layers { get; }

        /// <summary>
        /// T is limited to ILayer, so both IHotSpottingLayer and IInkingLayer types qualify.
        /// </summary>
        T CreateLayer<T>() where T : ILayer;

        void HighlightHotSpots();

        ILayer CurrentLayer { get; set; }

        /// <summary>
        /// The id is nullable, so callers may pass null; the bool reports the outcome.
        /// </summary>
        bool NavigateToHotSpot(Guid? id);

        Boolean IsDirty { get; set; }

        Int32 PageNumber { get; set; }

        void Clean();
    }

    public interface IHotSpottingTargetEventArgs
    {
        IHotSpot HotSpot { get; set; }
    }

    public interface ILayerLoadSaveEventArgs{
        Byte[] Data { get; set; }
    }

    public interface IValueHotSpot : IHotSpot, IEditable, IRefreshable, IBounds
    {
        event ValueHotSpotEventHandler ValueEditingStarted;

        event ValueHotSpotChangedEventHandler ValueChanged;

        Boolean IsValueEditable { get; set; }

        Boolean ValueEditing { get; set; }

        Boolean EditValueExternal { get; set; }

        Object Value { get; set; }

        System.Action UpdateAction { get; set; }

    }

    /// <summary>
    /// The inking counterpart of IHotSpottingLayer: it adds only an InkingActive switch to ILayer.
    /// </summary>
    public interface IInkingLayer : ILayer, IEditable, IRefreshable, IBounds{
        Boolean InkingActive { get; set; }
    }


    public interface IValueHotSpotChangedEventArgs
    {
        object NewValue { get; set; }
        object OldValue { get; set; }
    }


    #endregion

    #region Page

    public interface IPage
    {
        Byte[] ImageData { get; }

        Int32 Number { get; }

        Boolean IsLoaded { get; }
    }

    #endregion

    public interface IRefreshable
    {
        void Refresh();

        void Unload();
    }
}
