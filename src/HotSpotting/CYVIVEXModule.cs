using System;
using System.ComponentModel.Composition;
using CYVIVEX.Data;
using CYVIVEX.Injection;
using CYVIVEX.Kernel;

namespace CYVIVEX.HotSpotting
{
    /// <summary>
    /// Class HotSpottingModule.
    /// Implements the <see cref="CYVIVEX.Injection.ICyvivexModule" />
    /// Implements the <see cref="CYVIVEX.Injection.ICyvivexPlugin" />
    /// </summary>
    /// <seealso cref="CYVIVEX.Injection.ICyvivexModule" />
    /// <seealso cref="CYVIVEX.Injection.ICyvivexPlugin" />
    [Export(typeof(ICyvivexPlugin))]
    [ExportMetadata("ID", "70CEE406-1B36-4253-AA0F-A2C0CCCF8586")]
    [ExportMetadata("Type", typeof(HotSpottingModule))]
    [ExportMetadata("Name", "CYVIVEX HotSpotting")]
    [ExportMetadata("Description", "CYVIVEX HotSpotting Module")]
    [ExportMetadata("Version", 1)]
    [ExportMetadata("Company", "Fentalin GmbH")]
    [ExportMetadata("MinimumKernelVersion", "4.0.0.0")]
    public class HotSpottingModule : ICyvivexModule
    {

        /// <summary>
        /// The identifier
        /// </summary>
        public static Guid ID = Guid.Parse("70CEE406-1B36-4253-AA0F-A2C0CCCF8586");

        /// <summary>
        /// Gets the environment.
        /// </summary>
        /// <value>The environment.</value>
        public CYVIVEXEnvironment Environment
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the system definitions provider.
        /// </summary>
        /// <value>The system definitions provider.</value>
        public ISystemDefinitionProvider SystemDefinitionsProvider
        {
            // Always hands out the shared provider, so every module instance reports the same
            // definitions.
            get { return HotSpottingSystemDefinitionsProvider.Instance; }
        }

        /// <summary>
        /// Initializes the specified environment.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <exception cref="System.ArgumentNullException">Environment must not be null!</exception>
        public virtual void Initialize(CYVIVEXEnvironment environment)
        {
            // Null is rejected before anything else runs, so Initialized keeps returning false
            // after a failed call.
            if (environment == null)
            {
                throw new ArgumentNullException("Environment must not be null!");
            }
            // The component license is registered before the environment is stored; if this
            // throws, the module stays uninitialized.
            Syncfusion.Licensing.SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            this.Environment = environment;
        }

        /// <summary>
        /// Terminates this instance.
        /// </summary>
        public virtual void Terminate()
        {
            // Clearing the environment is what makes Initialized report false; nothing else is
            // released here.
            this.Environment = null;
        }

        /// <summary>
        /// Determines whether this instance is initialized.
        /// </summary>
        /// <returns><c>true</c> if an environment is set, <c>false</c> otherwise</returns>
        public bool Initialized()
        {
            return (Environment != null);
        }
    }
}
