using CYVIVEX.WinX.HotSpotting.Common;
using System;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class Layer.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.ModelBase" />
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.ILayer" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.ModelBase" />
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.ILayer" />
    [DataContract(IsReference=true)]
    public abstract class Layer : ModelBase, ILayer
    {
        /// <summary>
        /// The name
        /// </summary>
        private string _name;
        /// <summary>
        /// The edit mode
        /// </summary>
        private bool _editMode;
        /// <summary>
        /// The target
        /// </summary>
        private IHotSpottingTarget _target;

        /// <summary>
        /// Occurs when [editing started].
        /// </summary>
        public event EditableEventHandler EditingStarted;
        /// <summary>
        /// Occurs when [editing finished].
        /// </summary>
        public event EditableEventHandler EditingFinished;
        /// <summary>
        /// Occurs when [load requested].
        /// </summary>
        public event LayerLoadSaveEventHandler LoadRequested;
        /// <summary>
        /// Occurs when [save requested].
        /// </summary>
        public event LayerLoadSaveEventHandler SaveRequested;

        /// <summary>
        /// Initializes a new instance of the <see cref="Layer"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        public Layer(IHotSpottingTarget target)
        {
            // A null target is allowed; the layer then starts on page 1 with a target size of
            // zero.
            _target = target;

            if (target != null)
            {
                // Page and target size are copied once here; later changes on the target are not
                // followed.
                Page = _target.PageNumber;
                TargetWidth = _target.Width;
                TargetHeight = _target.Height;
            }
            else
            { Page = 1; }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        [DataMember]
        public String Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>The content.</value>
        [DataMember]
        public byte[] Content { get; set; }
        
        /// <summary>
        /// Gets or sets the page.
        /// </summary>
        /// <value>The page.</value>
        [DataMember]
        public int Page { get; set; }
        
        /// <summary>
        /// Gets or sets the x.
        /// </summary>
        /// <value>The x.</value>
        [DataMember]
        public double X { get; set; }
        
        /// <summary>
        /// Gets or sets the y.
        /// </summary>
        /// <value>The y.</value>
        [DataMember]
        public double Y { get; set; }
        
        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>The width.</value>
        [DataMember]
        public double Width { get; set; }
        
        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>The height.</value>
        [DataMember]
        public double Height { get; set; }

        /// <summary>
        /// Gets or sets the width of the target.
        /// </summary>
        /// <value>The width of the target.</value>
        [DataMember]
        public double TargetWidth { get; set; }
        
        /// <summary>
        /// Gets or sets the height of the target.
        /// </summary>
        /// <value>The height of the target.</value>
        [DataMember]
        public double TargetHeight { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [edit mode].
        /// </summary>
        /// <value><c>true</c> if [edit mode]; otherwise, <c>false</c>.</value>
        public bool EditMode
        {
            get
            {
                return _editMode;
            }
            set
            {
                // Subclasses propagate the mode in OnEditModeChanged before PropertyChanged and
                // the editing events fire, so handlers see children already updated. Events fire
                // even when the value is unchanged.
                _editMode = value;
                OnEditModeChanged(_editMode);
                RaisePropertyChanged("EditMode");
                if (_editMode)
                    OnEditingStarted();
                else
                    OnEditingFinished();
            }
        }
        
        /// <summary>
        /// Called when [edit mode changed].
        /// </summary>
        /// <param name="editMode">if set to <c>true</c> [edit mode].</param>
        protected virtual void OnEditModeChanged(bool editMode)
        { }

        /// <summary>
        /// Saves this instance.
        /// </summary>
        /// <returns><c>true</c> if content is available, <c>false</c> otherwise</returns>
        public virtual bool Save()
        {
            // Handlers report their bytes by setting Content; the result only says whether Content
            // is non-null afterwards.
            LayerLoadSaveEventArgs arg = new LayerLoadSaveEventArgs();
            OnSaveRequested(arg);
            if (Content == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Loads this instance.
        /// </summary>
        /// <returns>Always <c>true</c>.</returns>
        public virtual bool Load()
        {
            // Handlers get the current Content as Data; true is returned whether or not anyone
            // handled it.
            OnLoadRequested(new LayerLoadSaveEventArgs() { Data = Content });
            return true;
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
        /// Called when [load requested].
        /// </summary>
        /// <param name="e">The <see cref="ILayerLoadSaveEventArgs"/> instance containing the event data.</param>
        private void OnLoadRequested(ILayerLoadSaveEventArgs e)
        {
            if (LoadRequested != null)
            {
                LoadRequested.Invoke(this, e);
            }
        }

        /// <summary>
        /// Called when [save requested].
        /// </summary>
        /// <param name="e">The <see cref="ILayerLoadSaveEventArgs"/> instance containing the event data.</param>
        private void OnSaveRequested(ILayerLoadSaveEventArgs e)
        {
            if (SaveRequested != null)
            {
                SaveRequested.Invoke(this, e);
            }
        }


        /// <summary>
        /// Gets or sets the target.
        /// </summary>
        /// <value>The target.</value>
        public IHotSpottingTarget Target
        {
            // Replacing the target leaves Page and the target size as they were.
            get { return _target; }
            set { _target = value; }
        }

        /// <summary>
        /// Refreshes this instance.
        /// </summary>
        public virtual void Refresh()
        {
            
        }

        /// <summary>
        /// Unloads this instance.
        /// </summary>
        public virtual void Unload()
        {
            // Detaches all four layer events; PropertyChanged subscribers remain.
            EditingStarted = null;
            EditingFinished = null;
            LoadRequested = null;
            SaveRequested = null;
        }

        /// <summary>
        /// Cleans this instance.
        /// </summary>
        public virtual void Clean()
        { }
    }
}
