using CYVIVEX.WinX.HotSpotting.Common;
using System.Runtime.Serialization;

namespace CYVIVEX.WinX.HotSpotting.Models
{
    /// <summary>
    /// Class InkingLayer.
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Models.Layer" />
    /// Implements the <see cref="CYVIVEX.WinX.HotSpotting.Common.IInkingLayer" />
    /// </summary>
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Models.Layer" />
    /// <seealso cref="CYVIVEX.WinX.HotSpotting.Common.IInkingLayer" />
    [DataContract(IsReference = true)]
    public class InkingLayer : Layer, IInkingLayer
    {
        /// <summary>
        /// The inking active
        /// </summary>
        private bool _inkingActive;
        /// <summary>
        /// Initializes a new instance of the <see cref="InkingLayer"/> class.
        /// </summary>
        /// <param name="target">The target.</param>
        public InkingLayer(IHotSpottingTarget target)
            : base(target)
        {
        }
        /// <summary>
        /// Gets or sets a value indicating whether [inking active].
        /// </summary>
        /// <value><c>true</c> if [inking active]; otherwise, <c>false</c>.</value>
        public bool InkingActive
        {
            get { return _inkingActive; }
            set
            {
                // Stored before EditMode changes, so handlers of the editing events already see
                // the new InkingActive.
                _inkingActive = value;
                // Inking drives edit mode; the editing events fire before InkingActive itself is
                // announced.
                EditMode = _inkingActive;
                RaisePropertyChanged("InkingActive");
            }
        }

        /// <summary>
        /// Cleans this instance.
        /// </summary>
        public override void Clean()
        {
            
        }
    }
}
