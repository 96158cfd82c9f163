namespace LicenseWizard.Model.Adapter
{
    /// <summary>
    /// Denotes the ability to work with the encryption algorithm characteristics.
    /// </summary>
    internal interface IAlgorithmContainedOption
    {
        /// <summary>
        /// Provides a string that encryption algorithm is affected from.
        /// </summary>
        string AlgorithmDeterminant { get; }
    }
}
