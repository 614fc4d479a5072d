using System;
using System.Collections.ObjectModel;
using System.Linq;
using CYVIVEX.WinX.HotSpotting.Common;
using CYVIVEX.WinX.HotSpotting.Models;

namespace CYVIVEX.WinX.HotSpotting.Services
{
    /// <summary>
    /// Class HotSpottingService.
    /// </summary>
    public class HotSpottingService
    {

        /// <summary>
        /// The instance
        /// </summary>
        private static readonly HotSpottingService _instance = new HotSpottingService();

        /// <summary>
        /// The creatable hot spots
        /// </summary>
        private ObservableCollection<IHotSpot> _createableHotSpots = new ObservableCollection<IHotSpot>();
        /// <summary>
        /// Prevents a default instance of the <see cref="HotSpottingService"/> class from being created.
        /// </summary>
        private HotSpottingService()
        {
            CreateableHotSpots.Clear();
            // Templates have no layer and an empty ID; distinct UIDs keep them apart under Equals,
            // and Clone gives copies a fresh UID and ID.
            LinkHotSpot linkAngular = new LinkHotSpot(null);
            linkAngular.Label = "New Angular Link";
            linkAngular.Shape = HotSpotShape.Angular;
            linkAngular.UID = Guid.NewGuid();

            LinkHotSpot linkRound = new LinkHotSpot(null);
            linkRound.Label = "New Round Link";
            linkRound.Shape = HotSpotShape.Round;
            linkRound.UID = Guid.NewGuid();

            CreateableHotSpots.Add(linkAngular);
            CreateableHotSpots.Add(linkRound);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static HotSpottingService Instance
        {
            // Built eagerly by the static initializer, so both templates exist before first use.
            get { return _instance; }
        }
        /// <summary>
        /// Gets the creatable hot spots.
        /// </summary>
        /// <value>The creatable hot spots.</value>
        public ObservableCollection<IHotSpot> CreateableHotSpots
        {
            get { return _createableHotSpots; }
        }
    }
}
