/*
 * Declares an internal class whose only member is an empty constructor.
 */
namespace LicenseWizard.Model.Option
{
    internal class ServiceRoutes
    {
        public ServiceRoutes() { }
    }
}
