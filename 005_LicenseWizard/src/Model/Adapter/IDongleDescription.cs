namespace LicenseWizard.Model.Adapter
{
    /// <summary>
    /// Provides the info about a particular Torlavik Dongle model.
    /// </summary>
    public interface IDongleDescription
    {
        /// <summary>
        /// Provides the GdAdapter.EDongleModel dongle type description.
        /// </summary>
        EDongleModel DongleModelType { get; }

        /// <summary>
        /// Provides the numeric ID of the dongle.
        /// </summary>
        uint DongleNumericID { get; }
    }
}
